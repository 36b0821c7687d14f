/*
 * Exposes store state and form fields for a screen that adds a payment method. Credit cards are
 * added through a hosted web form, so the view model builds the form's address from the company
 * URL and current theme, plus a bearer-token header for loading it. Bank accounts are entered
 * through four validated properties. The submit command turns those values into an AddBankAccount
 * message and is enabled only when the fields pass validation, no save is running and new bank
 * accounts are allowed. Each projected property and form field is registered in Disposables.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using eBill.Models;
using RaltaTix.Functional;
using IS.Redux.Navigation;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using static eBill.ViewModels.Utilities.FormattingAndValidation;
using IS.Redux.Navigation.Navigation.Msgs;

namespace eBill.ViewModels.Payments
{
    public class AddPaymentMethodViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<bool> AllowCreditCards { get; }
        public ReadOnlyReactiveProperty<string> AddCreditCardUrl { get; }
        public ReadOnlyReactiveProperty<Dictionary<string, string>> AuthToken { get; }

        public ReactiveCommand FinishSubmitCommand { get; }
        public ReactiveCommand<EBillError> ErrorCommand { get; }

        public ReadOnlyReactiveProperty<bool> AllowBankAccounts { get; }
        public ReadOnlyReactiveProperty<Lst<BankAccountType>> BankAccountTypes { get; }
        public ReadOnlyReactiveProperty<bool> SavingPaymentMethod { get; }
        
        public ReactiveProperty<string> NameOnBankAccount { get; }
        public ReactiveProperty<string> BankAccountNumber { get; }
        public ReactiveProperty<string> BankRoutingNumber { get; }
        public ReactiveProperty<BankAccountType?> SelectedBankAccountType { get; }

        public ReactiveCommand SubmitBankAccountCommand { get; }

        public AddPaymentMethodViewModel(IStore<AppState> store) : base(store)
        {
            AllowCreditCards = Store.Project(i => i.PaymentMethodsState.AllowsCreditCards).ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // The form path is joined to the company URL, and then the theme query is joined onto
            // that result. CombineLatest emits nothing until both the URL and the theme have
            // produced a value. For a company URL U and theme T, on a platform whose separator is
            // '/', the result is U/api/v2/payment/card/form/?Theme=T.
            AddCreditCardUrl = Store
                .Project(i => i.CompanyInfoState.CompanyUrl)
                .Select(url => Path.Combine(url, "api/v2/payment/card/form"))
                .CombineLatest(Store.Project(i => i.AppConfigurationState.CurrentTheme), (url, theme) => Path.Combine(url, $"?Theme={theme}"))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // The dictionary is rebuilt whenever the token changes. It holds a single
            // Authorization header, for example "Bearer abc" for the token abc.
            AuthToken = Store.Project(i => i.UserInfoState.Token)
                .Select(token => new Dictionary<string, string> { { "Authorization", $"Bearer {token}" }})
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            FinishSubmitCommand = this.CreateCommand(() => new EndAddPaymentMethod.Msg());

            ErrorCommand = this.CreateCommand<EBillError>(error =>
            {
                Store.Dispatch(new Utilities.ShowAlert.Msg(error.UserMessage, "Error"));
            });

            // New bank accounts are offered only when both store flags are true. A change to
            // either flag re-evaluates the result.
            AllowBankAccounts = Store.Project(i => i.PaymentMethodsState.AllowsBankAccounts)
                .CombineLatest(Store.Project(i => i.PaymentMethodsState.AllowsNewBankAccounts), (allowed, newAccounts) => allowed && newAccounts)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // The enum values are emitted once, as a frozen list, so the list of choices never
            // changes after construction.
            BankAccountTypes = Observable.Return(Enum.GetValues(typeof(BankAccountType)).Cast<BankAccountType>().Freeze())
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            SavingPaymentMethod = Store.Project(i => i.PaymentMethodsState.AddingPaymentMethod).ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            NameOnBankAccount = new ReactiveProperty<string>()
                .SetValidateNotifyError(name => string.IsNullOrWhiteSpace(name) ? "Must supply name on the account." : null)
                .AddTo(Disposables);

            BankRoutingNumber = new ReactiveProperty<string>()
                .SetValidateNotifyError(routing =>
                {
                    // The length check runs before the digit check, so an empty or eight-character
                    // value gets the nine-digit message. A value such as "12345678a" passes the
                    // length check and gets the digit message.
                    if (string.IsNullOrWhiteSpace(routing) || routing.Length != 9)
                        return "Must have a nine digit routing number.";
                    if (!routing.IsNumeric())
                        return "Not all characters are numbers.";

                    return null;
                }).AddTo(Disposables);

            BankAccountNumber = new ReactiveProperty<string>()
                .SetValidateNotifyError(account =>
                {
                    // Account numbers have no length rule; any non-blank value made only of digits
                    // is accepted.
                    if (string.IsNullOrWhiteSpace(account)) return "Must have an account number.";
                    if (!account.IsNumeric()) return "Not all characters are numbers.";
                    
                    return null;
                }).AddTo(Disposables);

            // The property is nullable so that "nothing chosen yet" can be represented and
            // reported as an error.
            SelectedBankAccountType = new ReactiveProperty<BankAccountType?>()
                .SetValidateNotifyError(type => type.HasValue ? null : "Must select account type.")
                .AddTo(Disposables);

            // Reading SelectedBankAccountType.Value.Value throws when no type is chosen, so the
            // can-execute stream matters. That stream combines the error signal from the four
            // fields with the saving flag and the bank-account permission. If a save is in
            // progress, submission is blocked even when every field is valid.
            SubmitBankAccountCommand = this.CreateCommand(() => new AddBankAccount.Msg(NameOnBankAccount.Value, BankRoutingNumber.Value, 
                BankAccountNumber.Value, SelectedBankAccountType.Value.Value),
                    SelectedBankAccountType.CombineErrors(NameOnBankAccount, BankRoutingNumber, BankAccountNumber)
                        .CombineLatest(SavingPaymentMethod, AllowBankAccounts, (hasError, saving, bankAllowed) => !hasError && !saving && bankAllowed));
        }
    }
}
