/*
 * Backs the screen that finishes registration. It projects loading flags, security questions, the
 * invoice number and the password rules out of the store, and holds the user's entries as
 * validated reactive properties. The register command is enabled only while no field has an error
 * and no account is being created; when run, it dispatches CreateAccount.Msg. Construction
 * dispatches LoadSecurityQuestions so the question list fills in, and each subscription is added
 * to Disposables so it ends with the view model.
 */
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;

namespace eBill.ViewModels.AccountRegistration
{
    public class FinishRegistrationViewModel : UnauthorizedVM
    {
        public ReadOnlyReactiveProperty<bool> LoadingQuestions { get; }

        public ReadOnlyReactiveProperty<bool> CreatingAccount { get; }

        public ReadOnlyReactiveProperty<Lst<SecurityQuestion>> SecurityQuestions { get; }
        
        public ReadOnlyReactivePropertySlim<string> InvoiceNumber { get; }

        public ReadOnlyReactivePropertySlim<string> PasswordRegex { get; }

        public ReadOnlyReactivePropertySlim<string> PasswordExplanation { get; }

        public ReadOnlyReactiveProperty<bool> HasSecurityQuestions { get; }

        public ReactiveProperty<string> EmailAddress { get; }

        public ReactiveProperty<string> Password { get; }

        public ReactiveProperty<string> ConfirmPassword { get; }        

        public ReactiveProperty<string> SecurityAnswer { get; }

        public ReactiveProperty<SecurityQuestion> SelectedSecurityQuestion { get; }

        public ReactiveCommand ReloadSecurityQuestionsCommand { get; }
        
        public ReactiveCommand RegisterCommand { get; }

        public FinishRegistrationViewModel(IStore<AppState> store) : base(store, 
            CustomMessageLocation.FinishRegisterAccount)
        {
            LoadingQuestions = Store.Project(i => i.SecurityState.LoadingSecurityQuestions)
                .ToReadOnlyReactiveProperty(false)
                .AddTo(Disposables);

            CreatingAccount = Store.Project(i => i.LoginState.RegisteringAccount)
                .ToReadOnlyReactiveProperty(false)
                .AddTo(Disposables);

            SecurityQuestions = Store.Project(i => i.SecurityState.SecurityQuestions)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // True once the projected list holds at least one question, false until then.
            HasSecurityQuestions = SecurityQuestions
                .Select(i => i.Any())
                .ToReadOnlyReactiveProperty(false)
                .AddTo(Disposables);

            InvoiceNumber = Store.Project(i => i.LoginState.InvoiceNumber)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            PasswordRegex = Store.Project(i => i.CompanyInfoState.PasswordRegex)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            PasswordExplanation = Store.Project(i => i.CompanyInfoState.PasswordExplanation)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            EmailAddress = new ReactiveProperty<string>()
                .SetValidateNotifyError(value =>
                {
                    if (!value.IsValidEmailAddress())
                        return "Must have a valid email address";
                    return null;
                })
                .AddTo(Disposables);

            // The password is seeded from the password rules: whenever the regex or its
            // explanation changes, the combined stream emits null, so the field is reset and
            // checked against the new rule. A null or non-matching password reports
            // PasswordExplanation as its error.
            Password = PasswordRegex
                .CombineLatest(PasswordExplanation, (r, e) => (string)null)
                .ToReactiveProperty()
                .SetValidateNotifyError(pass =>
                {
                    if (pass == null || !Regex.IsMatch(pass, PasswordRegex.Value))
                        return PasswordExplanation.Value;
                    return null;
                })
                .AddTo(Disposables);

            ConfirmPassword = new ReactiveProperty<string>()
                .SetValidateNotifyError(confirm =>
                {
                    // Compares against the password value at validation time; when the password
                    // changes later, the subscription near the end of the constructor rechecks
                    // this field.
                    if (Password.Value != confirm)
                        return "Passwords do not match.";
                    return null;
                })
                .AddTo(Disposables);

            SecurityAnswer = new ReactiveProperty<string>()
                .SetValidateNotifyError(answer =>
                {
                    if (!string.IsNullOrWhiteSpace(answer))
                        return null;
                    return "Must answer the security question.";
                })
                .AddTo(Disposables);

            SelectedSecurityQuestion = new ReactiveProperty<SecurityQuestion>()
                .SetValidateNotifyError(selected =>
                {
                    if (selected != null)
                        return null;
                    return "Must select a security question.";
                })
                .AddTo(Disposables);

            // Phone number and activation code are not passed, so the Msg holds null for both. The
            // command is enabled only when none of the five properties has an error and
            // CreatingAccount is false, so a second submit can't start while the first is running
            // and the question id is never null here.
            RegisterCommand = this.CreateCommand(() =>
            {
                Store.Dispatch<CreateAccount.Msg>(new CreateAccount.Msg(
                    EmailAddress.Value, Password.Value, 
                    SelectedSecurityQuestion.Value?.QuestionId.ToString(),
                    SecurityAnswer.Value, InvoiceNumber.Value));
            },
                   EmailAddress.CombineErrors(
                       Password,
                       ConfirmPassword, 
                       SecurityAnswer,
                       SelectedSecurityQuestion)
                           .CombineLatest(
                               CreatingAccount, 
                               (errored, active) => !errored && !active));

            // Enabled only while questions are not already loading, so repeated taps don't stack
            // requests.
            ReloadSecurityQuestionsCommand = this.CreateCommand(() =>
            {
                Store.Dispatch(new LoadSecurityQuestions.Msg());
            },
                LoadingQuestions.Inverse());

            // Rechecks the confirmation when the password changes, but only once the confirm field
            // holds text, so an empty confirm field shows no mismatch early.
            Password.Subscribe(pass =>
            {
                if (!string.IsNullOrEmpty(ConfirmPassword.Value))
                    ConfirmPassword.ForceValidate();
            })
                .AddTo(Disposables);

            // Requests the security questions on construction. LoadingQuestions and
            // SecurityQuestions pick up the progress and the result from the store.
            Store.Dispatch(new LoadSecurityQuestions.Msg());
        }
    }
}
