/*
 * Finishes a password reset with one message and two handlers: RxHandler shows a success
 * notification as a side effect, and Handler updates AppState so its navigation messages ask for
 * removal of the PasswordRecoveryViewModel popup.
 */
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System;
using System.Reactive.Linq;


namespace eBill.ViewModels.PasswordRecovery
{
    public static class FinishPasswordReset
    {
        public class Msg : IMsg
        {
        }


        public class RxHandler : IRxHandler<AppState>
        {
            public RxHandler(IDisplayMessages alerter)
            {
                Alerter = alerter;
            }


            private IDisplayMessages Alerter { get; }


            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs
                    .OfType<Msg>()
                    .Select(msg =>
                    {
                        Alerter.Notify("Password reset.", NotificationState.Success, 6f);
                        // Returning an empty observable, flattened by Switch, makes the
                        // notification the only effect, so no follow-up message is emitted.
                        return Observable.Empty<IMsg>();
                    })
                    .Switch();
        }

        public class Handler :
            IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// NavMsgs is replaced by a one-item list, not appended to.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) =>
                current.With(
                    i => i.NavMsgs,
                    Prelude.List<IS.Redux.Navigation.Navigation.INavMsg>(
                        new RemovePopupMsg(typeof(PasswordRecoveryViewModel))
                    )
                );
        }
    }
}
