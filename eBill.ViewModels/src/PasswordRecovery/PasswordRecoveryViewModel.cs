/*
 * Runs a multi-step password recovery form as a state machine over RecoveryStatus, held in
 * RecoveryProgressSubject. The steps are email lookup, choosing how to receive a code, entering
 * the code, an optional security answer and a new password. SetupCommand builds each step's
 * command, which is enabled only at its own step with valid inputs, sends a request through
 * Mediator with the session token from the lookup, stores server data in the read-only subjects
 * and moves to the next status. ClearForm is subscribed to RecoveryProgress and reacts to each
 * status by blanking fields or the session token. The lookup must succeed first, since every later
 * request carries its token.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using eBill.Models;
using eBill.Models.PasswordRecovery;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.PasswordRecovery
{
    public class PasswordRecoveryViewModel : UnauthorizedVM
    {
        private IMediator Mediator { get; }

        #region Reactive Properties

        public ReactiveProperty<string> Email { get; }

        public ReactiveProperty<PasswordRecoveryCodeMethod?> SelectedContactOption { get; }

        public ReactiveProperty<string> RecoveryCode { get; }

        public ReactiveProperty<string> SecurityAnswer { get; }

        public ReactiveProperty<string> Password { get; }

        public ReactiveProperty<string> ConfirmPassword { get; }

        /// <summary>
        /// Public mirror of RecoveryProgressSubject. Commands read and write the subject, and
        /// ClearForm copies any value set directly on this property back into it.
        /// </summary>
        public ReactiveProperty<RecoveryStatus> RecoveryProgress { get; }

        /// <summary>
        /// Holds the current step. Each command tests it to decide whether it can run, and pushes
        /// its in-flight and result statuses into it.
        /// </summary>
        private BehaviorSubject<RecoveryStatus> RecoveryProgressSubject { get; }
        private BehaviorSubject<Lst<PasswordRecoveryContactOption>> ContactOptionsSubject { get; }
        private BehaviorSubject<string> SecurityQuestionSubject { get; }
        private BehaviorSubject<string> PasswordRequirementsSubject { get; }
        /// <summary>
        /// Starts as ".", which matches any string with one non-newline character. Until the server
        /// sends requirements, any non-blank password passes the regex check.
        /// </summary>
        private BehaviorSubject<string> PasswordRegexSubject { get; }

        public ReadOnlyReactiveProperty<Lst<PasswordRecoveryContactOption>> ContactOptions { get; }
        public ReadOnlyReactiveProperty<string> SecurityQuestion { get; }
        public ReadOnlyReactiveProperty<string> PasswordRequirements { get; }
        public ReadOnlyReactiveProperty<string> PasswordRegex { get; }

        #endregion

        #region Commands

        public ReactiveCommand LookupCommand { get; }
        public ReactiveCommand SendCodeCommand { get; }
        public ReactiveCommand ValidateCodeCommand { get; }
        public ReactiveCommand ValidateRecoveryQuestionCommand { get; }
        public ReactiveCommand SetPasswordCommand { get; }

        #endregion

        /// <summary>
        /// Set from the lookup response and sent with every later request. ClearForm resets it to
        /// Guid.Empty whenever the status becomes EnteringEmail, including once during
        /// construction.
        /// </summary>
        private Guid SessionToken { get; set; }

        public PasswordRecoveryViewModel(
            IMediator mediator,
            IStore<AppState> store
        ) : base(store, CustomMessageLocation.PasswordRecovery)
        {
            Mediator = mediator;

            #region Create Observables/Properties/Commands that don't depend on others

            #region Subjects

            // The subjects come first because the read-only properties, validators and commands
            // below all read them.
            RecoveryProgressSubject = new BehaviorSubject<RecoveryStatus>(RecoveryStatus.EnteringEmail)
                .AddTo(Disposables);

            ContactOptionsSubject = new BehaviorSubject<Lst<PasswordRecoveryContactOption>>(Lst<PasswordRecoveryContactOption>.Empty)
                .AddTo(Disposables);

            SecurityQuestionSubject = new BehaviorSubject<string>(string.Empty)
                .AddTo(Disposables);

            PasswordRequirementsSubject = new BehaviorSubject<string>(string.Empty)
                .AddTo(Disposables);

            PasswordRegexSubject = new BehaviorSubject<string>(".")
                .AddTo(Disposables);

            #endregion

            #region Observables

            ContactOptions = ContactOptionsSubject.ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            SecurityQuestion = SecurityQuestionSubject.ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PasswordRequirements = PasswordRequirementsSubject.ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PasswordRegex = PasswordRegexSubject.ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            #endregion

            #region Properties

            // With RaiseLatestValueOnSubscribe, the ClearForm subscription at the end of the
            // constructor runs at once with EnteringEmail.
            RecoveryProgress = RecoveryProgressSubject.ToReactiveProperty(RecoveryStatus.EnteringEmail, ReactivePropertyMode.RaiseLatestValueOnSubscribe)
                .AddTo(Disposables);

            #endregion

            #region User Input

            Email = new ReactiveProperty<string>()
                .SetValidateNotifyError(value =>
                {
                    if (!value.IsValidEmailAddress()) return "Must have a valid email address";
                    return null;
                })
                .AddTo(Disposables);

            SelectedContactOption = new ReactiveProperty<PasswordRecoveryCodeMethod?>()
                .SetValidateNotifyError(option =>
                {
                    if (option.HasValue) return null;
                    return "Must select a recovery method.";
                })
                .AddTo(Disposables);

            // Null or empty fails first, then every character must be a digit. For example, "12a4"
            // gets the numeric error while "0042" passes.
            RecoveryCode = new ReactiveProperty<string>()
                .SetValidateNotifyError(code =>
                {
                    if (string.IsNullOrEmpty(code)) return "Must have a recovery code";
                    if (!code.All(char.IsDigit)) return "Must be a numeric code.";
                    return null;
                })
                .AddTo(Disposables);

            // Only null or empty fails, so a whitespace-only answer passes and is sent as is.
            SecurityAnswer = new ReactiveProperty<string>()
                .SetValidateNotifyError(answer =>
                {
                    if (!string.IsNullOrEmpty(answer)) return null;
                    return "Must answer the security question.";
                })
                .AddTo(Disposables);

            Password = new ReactiveProperty<string>()
                .SetValidateNotifyError(pass =>
                {
                    if (string.IsNullOrWhiteSpace(pass)) return "A password is required to complete the reset.";
                    // Reads PasswordRegex.Value each time it validates, so the pattern used is
                    // whichever was pushed last. Regex.IsMatch accepts a match anywhere in the
                    // string unless the pattern anchors itself.
                    if (!Regex.IsMatch(pass, PasswordRegex.Value)) return "Password does not fit requirements.";
                    return null;
                })
                .AddTo(Disposables);

            // Validated against the latest pair of confirm and new values, and reports nothing
            // while Password itself has an error, so only one error shows. Example: new "Abc123"
            // with confirm "" gives "Must confirm password.", and with confirm "Abc12" gives the
            // mismatch message.
            ConfirmPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(pass => pass.CombineLatest(Password,
                    (confirmPass, newPass) =>
                    {
                        if (Password.HasErrors) return null;
                        if (string.IsNullOrWhiteSpace(confirmPass) && !string.IsNullOrWhiteSpace(newPass))
                        {
                            return "Must confirm password.";
                        }
                        if (newPass != confirmPass) return "Passwords do not match.";
                        return null;
                    }))
                .AddTo(Disposables);

            #endregion

            #region Setup Commands

            // Each command names the inputs it checks, the step it runs from, an in-flight status
            // and the step to go to. A successful lookup stores the contact options and token, and
            // reaching ChoosingRecoveryOption blanks Email.
            LookupCommand = this.SetupCommand(
                properties: new[] {Email}.ToList(),
                generateRequest: () => new BeginPasswordRecovery.Request(Email.Value),
                processResponse: ProcessSuccessfulLookup,
                startingStatus: RecoveryStatus.EnteringEmail,
                processStatus: RecoveryStatus.Lookup,
                nextStatus: response => RecoveryStatus.ChoosingRecoveryOption,
                hasErrorsMessage: "Must enter a valid email address",
                processFailedMessage: "Could not begin registration process. Please try again.");

            // The response carries nothing the form keeps, so its handler just accepts it.
            // Reaching EnteringCode then blanks SelectedContactOption.
            SendCodeCommand = this.SetupCommand(
                properties: new[] {SelectedContactOption}.ToList(),
                generateRequest: () => new RequestRecoveryCode.Request(SessionToken, SelectedContactOption.Value ?? PasswordRecoveryCodeMethod.Email),
                processResponse: response => true,
                startingStatus: RecoveryStatus.ChoosingRecoveryOption,
                processStatus: RecoveryStatus.SendCode,
                nextStatus: response => RecoveryStatus.EnteringCode,
                hasErrorsMessage: "Must select a reset method.",
                processFailedMessage: "Could not generate code. Please try again.");

            ValidateCodeCommand = this.SetupCommand(
                properties: new[] {RecoveryCode}.ToList(),
                generateRequest: () => new ValidateRecoveryCode.Request(SessionToken, RecoveryCode.Value),
                processResponse: ProcessValidateCodeResponse,
                startingStatus: RecoveryStatus.EnteringCode,
                processStatus: RecoveryStatus.ValidateCode,
                nextStatus: response =>
                {
                    // Runs after ProcessValidateCodeResponse has stored the question. If a
                    // question is required, the password rules come later with the answer's
                    // response. Otherwise they come from this response and are pushed before the
                    // status changes, so the password step opens with them.
                    if (response.SecurityQuestionRequired)
                    {
                        return RecoveryStatus.EnteringRecoveryAnswer;
                    }
                    PasswordRequirementsSubject.OnNext(response.PasswordRequirement.PasswordRequirementText);
                    PasswordRegexSubject.OnNext(response.PasswordRequirement.RegexPattern);
                    return RecoveryStatus.EnteringNewPassword;
                },
                hasErrorsMessage: "Must enter a recovery code.",
                processFailedMessage: "Could not validate the recovery code. Please try again.");

            ValidateRecoveryQuestionCommand = this.SetupCommand(
                properties: new[] {SecurityAnswer}.ToList(),
                generateRequest: () => new ValidateSecurityQuestion.Request(SessionToken, SecurityAnswer.Value),
                processResponse: ProcessValidateSecurityResponse,
                startingStatus: RecoveryStatus.EnteringRecoveryAnswer,
                processStatus: RecoveryStatus.ValidateRecoveryQuestion,
                nextStatus: response => RecoveryStatus.EnteringNewPassword,
                hasErrorsMessage: "Must answer the security question.",
                processFailedMessage: "Could not validate the security question response. Please try again.");

            // Both password fields must be free of errors, but only Password is sent, so
            // ConfirmPassword is a check on this side only.
            SetPasswordCommand = this.SetupCommand(
                properties: new[] {Password, ConfirmPassword}.ToList(),
                generateRequest: () => new ResetPassword.Request(SessionToken, Password.Value),
                processResponse: ProcessPasswordSet,
                startingStatus: RecoveryStatus.EnteringNewPassword,
                processStatus: RecoveryStatus.SetPassword,
                nextStatus: response => RecoveryStatus.Complete,
                hasErrorsMessage: "Must enter matching passwords that fit the security requirements.",
                processFailedMessage: "Could not finish password reset. Please try again.");

            #endregion

            #endregion

            #region Side Effects

            // Runs ClearForm for each status RecoveryProgress emits, whether it came from the
            // subject or was set on the property directly.
            RecoveryProgress.Subscribe(ClearForm)
                .AddTo(Disposables);

            // Re-validates the confirmation whenever the new password changes, skipped while the
            // confirmation is still empty.
            Password.Subscribe(pass=>
            {
                if (string.IsNullOrEmpty(ConfirmPassword.Value)) return;
                ConfirmPassword.ForceValidate();
            }).AddTo(Disposables);

            #endregion
        }

        /// <summary>
        /// Builds one step's command for a request whose response type is T. processResponse stores
        /// what the step needs and returns whether to advance; if it returns true, nextStatus picks
        /// the following step, and if false the flow stays at startingStatus. Every handler in this
        /// class returns true, so the flow stays put only after a failed request.
        /// </summary>
        public ReactiveCommand SetupCommand<T>(
            System.Collections.IList properties,
            Func<IRequest<T>> generateRequest,
            Func<T, bool> processResponse,
            RecoveryStatus startingStatus,
            RecoveryStatus processStatus,
            Func<T, RecoveryStatus> nextStatus,
            string hasErrorsMessage,
            string processFailedMessage
        )
        {
            // Can run only when none of the listed properties has errors and the status equals
            // startingStatus. Pushing processStatus disables the command, so a second click during
            // the request does nothing.
            return properties.Cast<IHasErrors>().ToArray().CombineErrors()
                .CombineLatest(RecoveryProgressSubject, (hasError, status) => !hasError && status == startingStatus)
                .ToReactiveCommand()
                .WithSubscribe(async () =>
                {
                    // The body repeats both checks. A run from any other step does nothing, and
                    // invalid inputs raise a Form Error alert instead of sending a request.
                    if (RecoveryProgressSubject.Value != startingStatus) return;
                    if (properties.Cast<INotifyDataErrorInfo>().Any(p => p.HasErrors))
                    {
                        Store.Dispatch(new ShowAlert.Msg(hasErrorsMessage, "Form Error"));
                        return;
                    }

                    // The in-flight status has no case in ClearForm, so no input is cleared while
                    // the request runs.
                    RecoveryProgressSubject.OnNext(processStatus);

                    // On success the response goes through processResponse and then nextStatus. On
                    // failure the error is dispatched with processFailedMessage and the flow
                    // returns to startingStatus. Example: a failed code check returns to
                    // EnteringCode, whose ClearForm case blanks SelectedContactOption while the
                    // typed code stays.
                    var status = await Mediator.Try(generateRequest())
                        .MapT(result => processResponse(result) ? nextStatus(result) : startingStatus)
                        .IfErrorT(exception =>
                        {
                            Store.Dispatch(new RequestErrored.Msg(exception, processFailedMessage, "Registration Failed"));
                            return startingStatus;
                        });

                    // Pushing the status runs ClearForm through RecoveryProgress, which wipes the
                    // input of the step just left. The last step closes the popup, whose view model
                    // may be disposed by the time the request returns here.
                    if (!RecoveryProgressSubject.IsDisposed)
                        RecoveryProgressSubject.OnNext(status);
                });
        }

        #region Handling Server Responses

        /// <summary>
        /// Stores the offered contact options, frozen into the list type the subject holds, and the
        /// session token every later request needs.
        /// </summary>
        private bool ProcessSuccessfulLookup(PasswordRecoveryLookupResponse response)
        {
            ContactOptionsSubject.OnNext(response.ContactOptions.Freeze());
            SessionToken = response.SessionID;
            return true;
        }

        /// <summary>
        /// Stores the question even when none is required, because ValidateCode's nextStatus
        /// decides whether it is asked.
        /// </summary>
        private bool ProcessValidateCodeResponse(ValidateRecoveryCodeResponse response)
        {
            SecurityQuestionSubject.OnNext(response.SecurityQuestion);
            return true;
        }

        /// <summary>
        /// Supplies the password rules on the path that asked the security question.
        /// </summary>
        private bool ProcessValidateSecurityResponse(PasswordRecoveryValidateSecurityQuestionResponse response)
        {
            PasswordRequirementsSubject.OnNext(response.PasswordRequirementText);
            PasswordRegexSubject.OnNext(response.RegexPattern);
            return true;
        }

        /// <summary>
        /// The reset response carries no data. Dispatching FinishPasswordReset to the store ends
        /// the flow outside this view model.
        /// </summary>
        private bool ProcessPasswordSet(Unit arg)
        {
            Store.Dispatch(new FinishPasswordReset.Msg());
            return true;
        }
        #endregion

        /// <summary>
        /// Blanks the inputs of the step before the given status, then keeps the subject in step
        /// with the property.
        /// </summary>
        private void ClearForm(RecoveryStatus status)
        {
            switch (status)
            {
                // Returning to the first step drops the token, so a new lookup is needed before
                // any later request.
                case RecoveryStatus.EnteringEmail:
                    SessionToken = Guid.Empty;
                    break;
                case RecoveryStatus.ChoosingRecoveryOption:
                    Email.Value = string.Empty;
                    break;
                case RecoveryStatus.EnteringCode:
                    SelectedContactOption.Value = default(PasswordRecoveryCodeMethod?);
                    break;
                // Besides the code, both password fields are blanked, so the password step that
                // follows starts empty.
                case RecoveryStatus.EnteringRecoveryAnswer:
                    RecoveryCode.Value = string.Empty;
                    Password.Value = string.Empty;
                    ConfirmPassword.Value = string.Empty;
                    break;
                case RecoveryStatus.EnteringNewPassword:
                    SecurityAnswer.Value = string.Empty;
                    break;
            }
            // A value set directly on RecoveryProgress is copied back into the subject the
            // commands read. Values that came from the subject already match and are not pushed
            // again.
            if (RecoveryProgressSubject.Value != status)
            {
                RecoveryProgressSubject.OnNext(status);
            }
        }
    }
}
