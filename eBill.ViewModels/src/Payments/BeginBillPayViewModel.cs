/*
 * Exposes the bill-pay screen as reactive properties projected from the store's payment state, and
 * turns user actions into store messages. Payment options are built from the allowed bank accounts
 * and unexpired credit cards, then validated. The typed amount is validated and cut to two decimal
 * places. PayBillCommand chooses the amount from the selected configuration and sends a
 * BeginBillpaySession message with the method ID in the bank or card slot. Every command is
 * disabled while data is loading or a payment session is starting. Message subscriptions reload
 * the payment overview after account info loads, a payment succeeds, or payment methods change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using eBill.Models;
using eBill.Models.Alerts;
using eBill.ViewModels.Alerts;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using static IS.Redux.Navigation.ReduxVmExtensions;


namespace eBill.ViewModels.Payments
{
    public class BeginBillPayViewModel : BaseReduxVM
    {
		
		
		public ReadOnlyReactiveProperty<decimal> AmountDue { get; }
		
		public ReadOnlyReactiveProperty<bool> LoadingPaymentData { get; }
		
		public ReactiveCommand LoadPaymentDataCommand { get; }
		
		public ReactiveCommand ManagePaymentMethodsCommand { get; }
		
		public ReadOnlyReactiveProperty<decimal> PastDueAmount { get; }
		
		public ReactiveCommand PayBillCommand { get; }
		
		public ReactiveProperty<string> PaymentAmount { get; }
		
		public ReactiveProperty<PayAmountType> PaymentConfiguration { get; }
		
		public ReadOnlyReactiveProperty<DateTime> PaymentDate { get; }
		
		public PickerProperty<PaymentWrapper> PaymentOptions { get; }
		
		public ReadOnlyReactiveProperty<decimal> PendingPayments { get; }
		
		public ReadOnlyReactiveProperty<decimal> RemainingDue { get; }
		
		public ReactiveCommand SetupAutopayCommand { get; }
		
		public ReadOnlyReactiveProperty<bool> StartingPaymentSession { get; }
		
		
		public BeginBillPayViewModel(
			IDisplayMessages alerter,
			IStore<AppState> store
		) : base(
			store,
			new[] { CustomMessageLocation.BillPay }
		) {
			// Wraps each payment-state alert as an AlertWrapper and appends the custom messages.
			// CombineLatest emits nothing until both sources have produced a value, then re-emits
			// when either changes.
			Messages = Store
				.Project(i => i.PaymentState.Messages)
					.CombineLatest(_CustomMessages, (alerts, customMessages) => alerts
						.Select(a => new AlertWrapper(a))
						.AddRange(customMessages)
					)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			AmountDue = Store
				.Project(i => i.PaymentState.AmountDue)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			RemainingDue = Store
				.Project(i => i.PaymentState.RemainingDue)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			PaymentDate = Store
				.Project(i => i.PaymentState.PaymentDueDate)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			PendingPayments = Store
				.Project(i => i.PaymentState.PendingPayments)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			PastDueAmount = Store
				.Project(i => i.PaymentState.PastDue)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);

			
			// A null methods object gives an empty list. Otherwise bank accounts come first, then
			// cards that are not expired, each group only if its allow flag is set. For example,
			// with AllowCreditCards false only bank accounts appear.
			PaymentOptions =
                    Store.Project(i => i.PaymentState.PaymentMethods)
                        .Select(m => {
                            if(m == null)
                                return Lst<PaymentWrapper>.Empty;

                            var wrappers = new List<PaymentWrapper>();

							if(m.AllowBankAccounts)
								wrappers.AddRange(m.BankAccounts.Select(ba => new PaymentWrapper(ba)));

							if(m.AllowCreditCards)
								wrappers.AddRange(m.CreditCards.Where(cc => !cc.ExpireDate.IsExpired()).Select(cc => new PaymentWrapper(cc)));
							
                            return wrappers.Freeze();
                        })
                    .From()
                    .SetValidateNotifyError(
                        (item, options) => {
                            // Checks run in order: an empty source is reported before a missing
                            // selection, and the expiry check runs only once an item is selected.
                            if(!options.Any())
                                return "No payment options available.";

                            if(item == null)
                                return "Must select a payment method.";

                            if(item.ExpirationDate.IsExpired())
                                return "Card is expired. Select another payment method.";

                            return null;
                        })
                    .AssureItemInSource((wrapper, other) => wrapper.ID == other.ID)
                    .AddTo(Disposables);

			
			// True if either source is loading. For example, an overview flag of false with an
			// account load state of Loading still gives true.
			LoadingPaymentData = Store
				.Project(i => i.PaymentState.IsLoadingPaymentOverview)
				.CombineLatest(
					Store.Project(i => i.UserInfoState.AccountDataLoadState),
					(isLoadingPaymentOverview, accountDataLoadState) => isLoadingPaymentOverview || accountDataLoadState == LoadState.Loading
				)
				.ToReadOnlyReactiveProperty()
				.AddTo(Disposables);
			
			StartingPaymentSession = Store
				.Project(i => i.PaymentState.StartingPaymentSession)
					.ToReadOnlyReactiveProperty()
					.AddTo(Disposables);
			
			// Starts at Full and then follows RemainingDue: a positive amount gives Full, and zero
			// or less gives SpecifyAmount. As a ReactiveProperty it can still be changed by the
			// user.
			PaymentConfiguration = RemainingDue
				.Select(amount => amount > 0M ? PayAmountType.Full : PayAmountType.SpecifyAmount)
					.ToReactiveProperty(PayAmountType.Full)
					.AddTo(Disposables);
			
			// Seeds the field with RemainingDue as text. Because CombineLatest re-emits on every
			// configuration change, switching configuration resets the text to the remaining due.
			PaymentAmount = RemainingDue
				.Select(a => a.ToString())
					.CombineLatest(PaymentConfiguration, (amt, config) => amt)
					.ToReactiveProperty()
					.SetValidateNotifyError(amount => {
						// Amount errors only matter when the user specifies the amount; Full and
						// Overdue ignore the field.
						if(PaymentConfiguration.Value != PayAmountType.SpecifyAmount)
							return null;

						var payment = GetPaymentAmount(amount);

						// A null result covers empty or unparsable text, so "0", "-5" and "" all
						// give this error.
						if(!payment.HasValue || payment <= 0)
							return "Payment must be a positive number.";

                        return null;
                    })
					.AddTo(Disposables);
					
			// True only when neither loading nor a session start is in progress.
			var whenInactive = LoadingPaymentData
				.CombineLatest(StartingPaymentSession, (loading, starting) => loading || starting)
					.Inverse();
			
			// Can execute only when the selected method has no error, the screen is inactive, and,
			// for SpecifyAmount, the amount field has no error.
			PayBillCommand = this.CreateCommand(
				() => {
					// Unparsable text becomes 0 here. This only matters for SpecifyAmount, which
					// can-execute already blocks in that case, since Full and Overdue overwrite
					// the amount.
					var amount = GetPaymentAmount(PaymentAmount.Value).GetValueOrDefault();

					if(PaymentConfiguration.Value == PayAmountType.Full)
						amount = RemainingDue.Value;

					if(PaymentConfiguration.Value == PayAmountType.Overdue)
						amount = PastDueAmount.Value;

					//decide if the paymentmethod is to bankaccount or creditcard and create the message with the correct id
					return PaymentOptions.SelectedItem.Value.Type.IsBankEnum()
						? new BeginBillpaySession.Msg(amount, PaymentOptions.SelectedItem.Value.ID, "")
						: new BeginBillpaySession.Msg(amount, "", PaymentOptions.SelectedItem.Value.ID);						
				},
				PaymentConfiguration.CombineLatest(
					whenInactive, 
					PaymentAmount.ObserveHasErrors, 
					PaymentOptions.SelectedItem.ObserveHasErrors,
					(config, isInactive, payAmtError, payOptionError) => 
						!payOptionError && isInactive && (config != PayAmountType.SpecifyAmount || !payAmtError)
				)
			);
			
			LoadPaymentDataCommand = this.CreateCommand(
				() => new LoadPaymentOverview.Msg(),
				whenInactive
			);
			
			SetupAutopayCommand = this.CreateCommand(
				() => {
					// Dispatches navigation to the autopay detail first, then the request to load
					// its data.
					Store.Dispatch(new SetDetail.Msg(typeof(AutoPay.ManageAutoPayViewModel)));
					Store.Dispatch(new AutoPay.LoadAutoPayInfo.Msg());
				},
				whenInactive
			);
			
			ManagePaymentMethodsCommand = this.CreateCommand(
				() => {
					// Requests a reload of payment methods before showing the management screen.
					Store.Dispatch(new LoadPaymentMethods.Msg());
					Store.Dispatch(new ShowPayMethodManagement.Msg());
				},
				whenInactive
			);
			
			// Truncates an entered payment amount to two decimal places.
			PaymentAmount
                .Subscribe(amt => {
					// Writing the cut value back re-enters this subscription. The value now equals
					// its truncation, so the loop stops after one pass.
					var payment = GetPaymentAmount(amt);

					if(!payment.HasValue)
						return;
						
					var truncated = payment.Value.Truncate(2);

					if(payment != truncated)
						PaymentAmount.Value = truncated.ToString();
				})
				.AddTo(Disposables);

			// Account information is displayed on this page. The payment section
			// needs to reflect what is displayed on the account screen so that a
			// user will be able to make payments immediately after logging in.
			Store.Msgs
				.OfType<AccountOverview.RetrieveAccountInfo.Succeeded.Msg>()
				.Subscribe(msg => Store.Dispatch(new LoadPaymentOverview.Msg()))
				.AddTo(Disposables);

			// After a payment submission succeeds, shows a success notice and reloads the overview
			// so the amounts reflect the payment.
			Store.Msgs
				.OfType<SubmitPayment.Succeeded.Msg>()
				.ForRoot(Store, typeof(BeginBillPayViewModel))
				.Subscribe(_ => {
					alerter.Notify("Payment submitted.", NotificationState.Success, 6);
					Store.Dispatch(new LoadPaymentOverview.Msg());
				})
				.AddTo(Disposables);

			// Removing, adding or updating a payment method reloads the overview, which rebuilds
			// PaymentOptions from the new method list.
			Store
				.MsgsOfTypes(
					typeof(RemovePaymentMethod.Succeeded.Msg),
					typeof(EndAddPaymentMethod.Msg),
					typeof(UpdateCreditCard.Msg)
				)
				.ForRoot(Store, typeof(BeginBillPayViewModel))
				.Subscribe(_ => Store.Dispatch(new LoadPaymentOverview.Msg()))
				.AddTo(Disposables);
		}



		/// <summary>
		/// Returns null for null or empty text without parsing. Any other text is converted by
		/// CurrencyStringToDecimal.
		/// </summary>
		private decimal? GetPaymentAmount(string payString)
		{

			if (string.IsNullOrEmpty(payString))

				return null;


			else
				return  payString.CurrencyStringToDecimal();




		}




	}

}
