/*
 * View model for registering a billing account from an invoice number and the amount due. It
 * projects store state into read-only properties, validates the two text inputs, and enables
 * BeginRegistrationCommand only while both are valid and no account lookup is running. The command
 * sends AddAccount when a token exists, or BeginRegistration otherwise. A subscription on
 * AmountDue rewrites the entered amount whenever Truncate(2) changes its value. Every property and
 * subscription is added to Disposables so they are released together.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive.Linq;

namespace eBill.ViewModels.AccountRegistration
{
    public class RegisterAccountViewModel : UnauthorizedVM
    {
        /// <summary>
        /// True when the stored token is non-blank; it starts false and decides which message the
        /// command sends.
        /// </summary>
        ReadOnlyReactivePropertySlim<bool> HasToken { get; }

        /// <summary>
        /// Mirrors LoginState.FindingBillingAccount, and the command stays disabled while it is
        /// true.
        /// </summary>
        public ReadOnlyReactiveProperty<bool> Registering { get; } //registration in progress
        public ReadOnlyReactivePropertySlim<string> InvoiceSampleUrl { get; } //sample invoice image string

        public ReactiveProperty<string> InvoiceNumber { get; } = new ReactiveProperty<string>()
            .SetValidateNotifyError(invoice =>
            {
                // The blank check runs first, so Trim and IsNumeric never see null. Returning null
                // means the input is valid.
                if (string.IsNullOrWhiteSpace(invoice)) { return "Must have numeric invoice number."; }
                // Input such as " 123" is rejected here with the spacing message before the
                // numeric check runs.
                if (invoice.Trim() != invoice) { return "Please remove leading or trailing spaces."; }
                if (!invoice.IsNumeric()) { return "Must have numeric invoice number."; }
                return null;
            });

        public ReactiveProperty<string> AmountDue { get; } = new ReactiveProperty<string>()
            .SetValidateNotifyError(amount =>
            {
                if (string.IsNullOrWhiteSpace(amount)) { return "Must enter an amount due."; }
                // A lone minus sign, which the subscription below leaves in the box while typing,
                // still counts as missing. " - " also gets this message because it is checked
                // before the spacing rule.
                if (amount.Trim() == "-") { return "Must enter an amount due."; }
                if (amount.Trim() != amount) { return "Please remove leading or trailing spaces."; }
                if (!amount.IsDouble()) { return "Must enter an amount due."; }
                return null;
            });

        /// Resolves registration from homepage/accounts list
        public ReactiveCommand BeginRegistrationCommand { get; }


        public RegisterAccountViewModel(IStore<AppState> store) : base(store, Models.CustomMessageLocation.Registration)
        {
            HasToken = Store.Project(i => i.UserInfoState.Token)
                .Select(token => !string.IsNullOrWhiteSpace(token))
                .ToReadOnlyReactivePropertySlim(false)
                .AddTo(Disposables);

            Registering = Store.Project(i => i.LoginState.FindingBillingAccount)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            InvoiceSampleUrl = Store.Project(i => i.LoginState.InvoiceSampleUrl)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            InvoiceNumber.AddTo(Disposables);
            AmountDue.AddTo(Disposables);

            //resolves registration from homepage/accounts list 
            BeginRegistrationCommand = this.CreateCommand(() =>
            {
                // The parses rely on validation, because the command can execute only when both
                // inputs are error-free. The two paths convert differently: AddAccount gets a long
                // and a decimal, and BeginRegistration keeps the invoice as a string and parses
                // the amount as a double.
                if (HasToken.Value)
                { return new AddAccount.Msg(long.Parse(InvoiceNumber.Value), decimal.Parse(AmountDue.Value)) as IMsg; }
                return new BeginRegistration.Msg(InvoiceNumber.Value, double.Parse(AmountDue.Value)) as IMsg;
            }, InvoiceNumber.CombineErrors(AmountDue) //validation
                .CombineLatest(Registering, (errors, registering) => !errors && !registering))
                .AddTo(Disposables);

            // Runs on each change to AmountDue. When it assigns a new value, that value passes
            // through this subscription again.
            AmountDue.Subscribe(amt =>
            {
                if (!string.IsNullOrWhiteSpace(amt) && amt.IsDouble()) //negatives okay
                {
                    // A lone minus sign is left untouched so a negative amount can still be typed.
                    if (amt == "-") { return; }
                    var parsed = amt.ParseDouble(false);
                    // If ParseDouble yields nothing usable, the box is cleared.
                    if (string.IsNullOrWhiteSpace(parsed)) { AmountDue.Value = string.Empty; return; }
                    var dd = Convert.ToDecimal(parsed);
                    var truncated = dd.Truncate(2);
                    // The text is replaced only when truncation actually changed the value, so an
                    // already short amount keeps its original formatting.
                    if (truncated != dd) { AmountDue.Value = truncated.ToString(); }
                }
            }).AddTo(Disposables);
        }
    }
}
