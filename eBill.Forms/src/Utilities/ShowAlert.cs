/*
 * Shows an alert through the running App for each ShowAlert message and reports completion with a
 * Completed message. The Completed handler returns the state unchanged, so the message only
 * signals, to anything watching the message stream, that the Alert call finished.
 */
using System;
using System.Reactive.Linq;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using ShowAlertVM = eBill.ViewModels.Utilities.ShowAlert;

namespace eBill.Forms.Utilities
{
    public static class ShowAlert
    {
        public class Handler : IRxHandler<AppState>
        {
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return
                    msgs
                        .OfType<ShowAlertVM.Msg>()
                        .Select(msg =>
                        {
                            return Observable.FromAsync(async (ct) =>
                            {
                                await ((App)Xamarin.Forms.Application.Current).Alert(msg.Message, msg.Title);

                                return new Completed.Msg();
                            });
                        })
                        .Switch();
            }

            public static class Completed
            {
                public class Msg : IMsg
                {
                    public Msg() { }
                }

                public class Handler : IMsgHandler<Msg, AppState>
                {
                    public AppState Handle(AppState current, Msg msg)
                    {
                        return current;
                    }
                }
            }
        }
    }
}
