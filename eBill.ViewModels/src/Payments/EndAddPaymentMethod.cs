/*
 * Signals that adding a payment method has finished. The reducer sets the pending navigation
 * messages to a single request that closes the AddPaymentMethodViewModel popup. For each such
 * message, the reactive handler shows a success notification and emits LoadPaymentMethods so the
 * method list is fetched again.
 */
using RaltaTix.Redux;
using RaltaTix.Functional;
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using RaltaTix.Functional.Parsing;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Base;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using static RaltaTix.Functional.Prelude;
using eBill.ViewModels.Utilities;

namespace eBill.ViewModels.Payments
{
	public static class EndAddPaymentMethod
	{
		public class Msg : IMsg
		{

		}

		public class Handler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				// Replaces NavMsgs with a one-item list instead of appending to it.
				return current.With(
					i => i.NavMsgs,

					List<INavMsg>(
						new RemovePopupMsg(typeof(AddPaymentMethodViewModel))
					)
				);
			}
		}

		public class RxHandler : IRxHandler<AppState>
		{
			IDisplayMessages Alerter { get; }

			public RxHandler(
				IDisplayMessages alerter
			)
			{
				Alerter = alerter;
			}

			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
			{
				return msgs
					.OfType<Msg>()
					.Select(
						msg => {
							Alerter.Notify("Payment method added.", NotificationState.Success, 6);
							return new LoadPaymentMethods.Msg();
						}
					)
					;
			}
		}
	}
}
