/*
 * Presents the payment-authorization part of the Redux store to a payment submission screen as
 * read-only reactive properties, and turns a captured review image into a SubmitPayment message.
 * The constructor projects each field of PaymentAuthorizationState into its own property and
 * derives flags for the prepaid, autopay and one-time cases. Every subscription goes into
 * Disposables, so disposing the view model ends them all. The terms text is wrapped in an HTML
 * page whose script reports its height to the native host. Submitting is allowed only after the
 * user accepts the terms and while no payment is being submitted.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using RaltaTix.Functional;
using eBill.Models.Account;

namespace eBill.ViewModels.Payments
{
    public class SubmitPaymentViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<bool> IsPrepaidAccount { get; }

        public ReadOnlyReactiveProperty<bool> IsAutopayTransaction { get; }

        public ReadOnlyReactiveProperty<bool> IsOneTimePayment { get; }

        public ReadOnlyReactiveProperty<bool> SubmittingPayment { get; }

        public ReadOnlyReactivePropertySlim<Guid> SessionID { get; }

        public ReadOnlyReactiveProperty<string> CustomerName { get; }

        public ReadOnlyReactiveProperty<string> WebUsername { get; }

        public ReadOnlyReactiveProperty<string> AccountNumber { get; }

        public ReadOnlyReactiveProperty<string> PaymentCompany { get; }

        public ReadOnlyReactiveProperty<int> PaymentSchedule { get; }

        public ReadOnlyReactiveProperty<decimal> PriorBalance { get; }

        public ReadOnlyReactiveProperty<decimal> NewBalance { get; }

        public ReadOnlyReactiveProperty<decimal> PendingPayments { get; }
                
        public ReadOnlyReactiveProperty<decimal> PaymentAmount { get; }

        public ReadOnlyReactiveProperty<DateTime?> PaymentDate { get; }

        public ReadOnlyReactiveProperty<Lst<AutoRenewItem>> AutoRenewItems { get; }

		public ReadOnlyReactiveProperty<string> PaymentType { get; }

		public ReadOnlyReactiveProperty<DateTime?> CardExpirationDate { get; }

		public ReadOnlyReactiveProperty<string> CardZipCode { get; }

		public ReadOnlyReactiveProperty<string> BankRoutingNumber { get; }

		public ReadOnlyReactiveProperty<string> TermsAndConditions { get; }

        public ReactiveProperty<bool> TermsAndConditionsAccepted { get; }

        public ReactiveCommand<byte[]> SubmitPaymentCommand { get; }

        public SubmitPaymentViewModel(IStore<AppState> store) : base(store)
		{
            // An account counts as prepaid as soon as the state holds at least one auto-renew
            // item.
            IsPrepaidAccount = Store
                .Project(i => i.PaymentAuthorizationState.AutoRenewItems.Any())
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Autopay means there is no payment date and the account is not prepaid. For example,
            // a prepaid account with no date gives false here.
            IsAutopayTransaction = Store
                .Project(i => !i.PaymentAuthorizationState.PaymentDate.HasValue)
                .CombineLatest(IsPrepaidAccount, (noDate, isPrepay) => !isPrepay & noDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // This is the complement of IsAutopayTransaction for accounts that are not prepaid.
            // Together the two give at most one true value, and both are false for a prepaid
            // account.
            IsOneTimePayment = Store
                .Project(i => i.PaymentAuthorizationState.PaymentDate.HasValue)
                .CombineLatest(IsPrepaidAccount, (hasDate, isPrepay) => !isPrepay & hasDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            SubmittingPayment = Store
                .Project(i => i.PaymentAuthorizationState.SubmittingPayment)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // The slim variant is enough here because the value is only read synchronously when
            // the command runs.
            SessionID = Store
                .Project(i => i.PaymentAuthorizationState.PaymentSessionID)
                .ToReadOnlyReactivePropertySlim()
                .AddTo(Disposables);

            CustomerName = Store
                .Project(i => i.PaymentAuthorizationState.CustomerName)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            WebUsername = Store
                .Project(i => i.PaymentAuthorizationState.WebUsername)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            AccountNumber = Store
                .Project(i => i.PaymentAuthorizationState.AccountNumber)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PaymentCompany = Store
                .Project(i => i.PaymentAuthorizationState.PaymentCompany)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // The schedule shown to the user is the autopay day taken from the state.
            PaymentSchedule = Store
                .Project(i => i.PaymentAuthorizationState.AutopayDay)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PaymentDate = Store
                .Project(i => i.PaymentAuthorizationState.PaymentDate)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);            

            AutoRenewItems = Store
                .Project(i => i.PaymentAuthorizationState.AutoRenewItems)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PriorBalance = Store
                .Project(i => i.PaymentAuthorizationState.PriorBalance)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            NewBalance = Store
                .Project(i => i.PaymentAuthorizationState.NewBalance)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            PendingPayments = Store
                .Project(i => i.PaymentAuthorizationState.PendingPayments)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
            
            PaymentAmount = Store
                .Project(i => i.PaymentAuthorizationState.PaymentAmount)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

			PaymentType = Store
				.Project(i => i.PaymentAuthorizationState.PaymentType)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			CardExpirationDate = Store
				.Project(i => i.PaymentAuthorizationState.CardExpirationDate)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			CardZipCode = Store
				.Project(i => i.PaymentAuthorizationState.CardZipCode)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			BankRoutingNumber = Store
				.Project(i => i.PaymentAuthorizationState.BankRoutingNumber)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

			// The raw terms are passed through WrapHtml before binding, so the view receives a
			// complete HTML document and not a fragment.
			TermsAndConditions = Store
				.Project(i => i.PaymentAuthorizationState.TermsAndConditions)
				.Select(WrapHtml)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);

            // This value is local to the view model and is not taken from the store. It starts
            // false, so the command stays disabled until the user accepts the terms.
            TermsAndConditionsAccepted = new ReactiveProperty<bool>()
                .AddTo(Disposables);

			// The can-execute stream is true only when the terms are accepted and no submission is
			// in progress. For example, accepted with submitting true disables the command, so the
			// same payment cannot be submitted twice while the state reports a submission.
			SubmitPaymentCommand = this
                .CreateCommand((byte[] bytes) =>
				{
					// A null snapshot makes the call do nothing, and no message is dispatched.
					if (bytes == null) { return; }
					// The session ID is read at the moment of execution, not when the command is
					// built. The terms flag is passed as true because the command can only run
					// after acceptance. The last argument is the image extension, passed by
					// position.
					Store.Dispatch(new SubmitPayment.Msg(
						paymentSessionID: SessionID.Value,
						acceptTerms: true,
					    reviewSnapshotBase64EncodedData: bytes,
					    ".png"));
				},
					TermsAndConditionsAccepted.CombineLatest(SubmittingPayment, (accepted, submitting) => !submitting & accepted))
                .AddTo(Disposables);            
		}

		/// <summary>
		/// Builds a full HTML page with the given markup placed into the body as it stands,
		/// followed by the height-reporting script.
		/// </summary>
		private string WrapHtml(string html)
		{
            // The script sends JSON of the form {method, parameters} to a handler named
            // OnCallback. It uses the webkit message handler, the XAMARIN_WEBVIEW object, or both
            // if both exist. It sends the body's scrollHeight once on load and again on every
            // orientation change, so the host can resize its web view.
            string jsCode = @"
function announceToXamarin(method, arg0) {
    var functionName = 'OnCallback';
    arg0 = JSON.stringify({ method: method, parameters: arg0 || { } });

    if (window.webkit && window.webkit.messageHandlers && window.webkit.messageHandlers[functionName] && window.webkit.messageHandlers[functionName].postMessage)
    {
        window.webkit.messageHandlers[functionName].postMessage(arg0);
    }
    if (window.XAMARIN_WEBVIEW && window.XAMARIN_WEBVIEW[functionName])
    {
        window.XAMARIN_WEBVIEW[functionName](arg0);
    }
}

function findSize() {
    var height = document.body.scrollHeight;
    announceToXamarin('OnHeightChange', {height: height });
}

window.addEventListener('orientationchange', function() {
    findSize();
}, false);

findSize();
";


			// Attributes use single quotes because a double quote inside this verbatim string
			// would have to be doubled. The script sits at the end of the body so that
			// document.body and its content already exist when findSize first runs.
			return $@"
<!DOCTYPE html>
<html style='height: 100 %; '>
    <head>   
        <meta http-equiv='X-UA-Compatible' content='IE=Edge' />        
        <meta charset = 'utf-8' />         
        <meta name='viewport' content='width=device-width, initial-scale=1.0' />
    </head>    
    <body>
        {html}
        <script>
            {jsCode}
        </script>
    </body>
</html>
";
        }
    }
}
