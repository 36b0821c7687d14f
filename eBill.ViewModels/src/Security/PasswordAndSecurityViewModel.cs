/*
 * Connects the password-change and security-question screen to the store. Read-only properties
 * project slices of AppState: the required flags come from UserInfoState, the password rules from
 * CompanyInfoState, and the question list and busy flags from SecurityState. Editable properties
 * hold the user's input and report validation errors. Two commands build ChangePassword.Msg or
 * UpdateSecurityQuestion.Msg, and each is enabled only while its inputs have no errors and neither
 * operation is running. Subscriptions to Store.Msgs clear the inputs when the matching Succeeded
 * message arrives, and every subscription is added to Disposables.
 */
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.Security
{
    public class PasswordAndSecurityViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<bool> SecurityQuestionRequired { get; }
        public ReadOnlyReactiveProperty<bool> PasswordResetRequired { get; }
        /// <summary>
        /// These two are private and exist only to feed NewPassword's validator: the regex decides
        /// whether the password is valid, and the explanation text becomes the error.
        /// </summary>
        ReadOnlyReactivePropertySlim<string> PasswordRequirements { get; }
        ReadOnlyReactivePropertySlim<string> PasswordRegex { get; }
        public ReadOnlyReactiveProperty<Lst<SecurityQuestion>> SecurityQuestions { get; }

        public ReadOnlyReactiveProperty<bool> ChangingPassword { get; }
        public ReadOnlyReactiveProperty<bool> UpdatingSecurityQuestion { get; }

        public ReactiveProperty<SecurityQuestion> SelectedSecurityQuestion { get; }
        public ReactiveProperty<string> SecurityAnswer { get; }
        public ReactiveProperty<string> CurrentPassword { get; }
        public ReactiveProperty<string> NewPassword { get; }
        public ReactiveProperty<string> ConfirmPassword { get; }

        public ReactiveCommand ChangePasswordCommand { get; }
        public ReactiveCommand UpdateSecurityCommand { get; }

        public PasswordAndSecurityViewModel(IStore<AppState> store) : base(store,
            CustomMessageLocation.PasswordReset,
            CustomMessageLocation.Security)
        {
            // This starts as false until the projection yields a value, so a command built before
            // state arrives still reads a defined flag.
            PasswordResetRequired = Store.Project(i => i.UserInfoState.PasswordResetRequired).ToReadOnlyReactiveProperty(false).AddTo(Disposables);

            SecurityQuestionRequired = Store.Project(i => i.UserInfoState.SecurityQuestionRequired).ToReadOnlyReactiveProperty(false).AddTo(Disposables);

            PasswordRequirements = Store.Project(i => i.CompanyInfoState.PasswordExplanation).ToReadOnlyReactivePropertySlim().AddTo(Disposables);

            PasswordRegex = Store.Project(i => i.CompanyInfoState.PasswordRegex).ToReadOnlyReactivePropertySlim().AddTo(Disposables);

            SecurityQuestions = Store.Project(i => i.SecurityState.SecurityQuestions).ToReadOnlyReactiveProperty().AddTo(Disposables);

            ChangingPassword = Store.Project(i => i.SecurityState.ChangingPassword).ToReadOnlyReactiveProperty().AddTo(Disposables);

            UpdatingSecurityQuestion = Store.Project(i => i.SecurityState.ChangingSecurityQuestion).ToReadOnlyReactiveProperty().AddTo(Disposables);

            // Seeded from the user's stored question so the picker opens on the current choice;
            // each later value from the projection overwrites whatever the user picked.
            SelectedSecurityQuestion = Store.Project(i => i.UserInfoState.SecurityQuestion)
                .ToReactiveProperty()
                .SetValidateNotifyError(question =>
                {
                    if(question != null)
                        return null;
                    return "Must select a security question.";
                })
                .AddTo(Disposables);

            SecurityAnswer = new ReactiveProperty<string>()
                .SetValidateNotifyError(answer =>
                {
                    if(!string.IsNullOrWhiteSpace(answer))
                        return null;

                    return "Must have an answer.";
                })
                .AddTo(Disposables);

            CurrentPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(pass =>
                {
                    if(!string.IsNullOrWhiteSpace(pass))
                        return null;

                    return "Must enter current password.";
                })
                .AddTo(Disposables);

            NewPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(pass =>
                {
                    // The checks run in order: a blank value gets a fixed message, a match against
                    // the company pattern passes, and anything else returns the company's
                    // explanation text as the error.
                    if (string.IsNullOrWhiteSpace(pass))
                        return "Must enter a new password.";

                    // Regex.IsMatch succeeds on a match anywhere in the input, so whole-password
                    // rules depend on the pattern itself being anchored.
                    if (Regex.IsMatch(pass, PasswordRegex.Value))
                        return null;

                    return PasswordRequirements.Value;
                })
                .AddTo(Disposables);

            ConfirmPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(confirmPasswordObservable =>
                {
                    // This overload validates a stream of values; combining it with NewPassword
                    // re-runs the check when either field changes, so editing the new password
                    // after the confirmation still updates the mismatch error.
                    return confirmPasswordObservable.CombineLatest(NewPassword, (confirmPass, newPass) =>
                    {
                        // With no new password the mismatch is not reported here; NewPassword's
                        // own error already keeps the command disabled.
                        if (string.IsNullOrWhiteSpace(newPass))
                            return null;

                        return confirmPass != newPass
                            ? "Must have matching passwords."
                            : null;
                    });
                })
                .AddTo(Disposables);

            // The result is true only when no operation is running: if changing is false and
            // updating is true, then false | true gives true, and Inverse turns that into false,
            // so both commands stay disabled.
            var notActive = ChangingPassword.CombineLatest(UpdatingSecurityQuestion, (changing, updating) => changing | updating)
                .Inverse();

            //Password
            ChangePasswordCommand = this.CreateCommand(() =>
                new ChangePassword.Msg(CurrentPassword.Value, NewPassword.Value, PasswordResetRequired.Value),
                canExecuteSource: CurrentPassword
                    .CombineErrors(NewPassword, ConfirmPassword)
                    .CombineLatest(notActive, (errored, idle) => errored is false & idle is true));

            //SecurityQuestion
            UpdateSecurityCommand = this.CreateCommand(() =>
                new UpdateSecurityQuestion.Msg(SelectedSecurityQuestion.Value.QuestionId, SecurityAnswer.Value, SecurityQuestionRequired.Value),
                canExecuteSource: SelectedSecurityQuestion
                   .CombineErrors(SecurityAnswer)
                   .CombineLatest(notActive, (errored, idle) => errored is false & idle is true));

            //Password reset
            Store.Msgs.OfType<ChangePassword.Succeeded.Msg>()
                .Subscribe(_ =>
                {
                    // Clearing the fields re-runs their validators, so the emptied fields go back
                    // to their required errors and keep ChangePasswordCommand disabled until the
                    // user types again.
                    CurrentPassword.Value = string.Empty;
                    NewPassword.Value = string.Empty;
                    ConfirmPassword.Value = string.Empty;
                }).AddTo(Disposables);

            //Security question
            Store.Msgs.OfType<UpdateSecurityQuestion.Succeeded.Msg>()
                .Subscribe(_ =>
                {
                    // Only the answer is cleared; the selected question keeps its value.
                    SecurityAnswer.Value = string.Empty;
                }).AddTo(Disposables);
        }
    }
}
