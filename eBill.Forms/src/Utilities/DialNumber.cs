/*
 * Turns each DialNumber view-model message into a tel: URI opened by the platform launcher. The
 * launch task is not awaited, so the handler returns an empty stream at once and emits no
 * follow-up message.
 */
using System;
using System.Reactive.Linq;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using Xamarin.Essentials;
using DialNumberVM = eBill.ViewModels.Utilities.DialNumber;

namespace eBill.Forms.Utilities
{
    public static class DialNumber
    {
        public class Handler : IRxHandler<AppState>
        {
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return 
                    msgs
                        .OfType<DialNumberVM.Msg>()
                        .SelectMany(msg =>
                        {
                            Launcher.OpenAsync(new Uri("tel:" + msg.Number));
                            return Observable.Empty<IMsg>();
                        });
            }
        }
    }
}
