/*
 * Runs each add-bank-account message through TryRx.TryWithRetry and maps the outcome to a
 * Succeeded or Failed message for the store.
 */
using System;
using System.Reactive.Linq;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using eBill.ViewModels.Utilities;
using static RaltaTix.Functional.GenExt;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Payments
{
	public static partial class AddBankAccount
	{
		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }
			public Handler(ITryRx tryRx) => TryRx = tryRx;
			/// <summary>
			/// Switch drops a pending attempt's result when a newer add message arrives, so only
			/// the latest request reports back.
			/// </summary>
			public IObservable<IMsg> Handle(
				IObservable<IMsg> msgs,
				IObservable<AppState> states) =>
				msgs.OfType<Msg>()
					.Select(msg => 
						TryRx.TryWithRetry(msg)
							.MapT(_ => (IMsg) new Succeeded.Msg())
							.IfErrorT(exception => new Failed.Msg(exception) as IMsg)).Switch();
		}
	}
}
