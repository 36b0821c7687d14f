/*
 * Opens the device's map app for the address in each LaunchMap message, using an Apple Maps URL on
 * iOS and a geo: URI on Android. On any other platform nothing is launched, and the handler never
 * emits messages.
 */
using System;
using System.Reactive.Linq;
using System.Web;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using Xamarin.Essentials;
using Xamarin.Forms;
using LaunchMapVM = eBill.ViewModels.Utilities.LaunchMap;

namespace eBill.Forms.Utilities
{
    public static class LaunchMap
    {
        public class Handler : IRxHandler<AppState>
        {
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return
                    msgs
                        .OfType<LaunchMapVM.Msg>()
                        .SelectMany(msg =>
                        {
                            return Observable.FromAsync(async () =>
                            {
                                // URL-encodes the address, so "1 Main St" becomes "1+Main+St" in
                                // the query.
                                var address = HttpUtility.UrlEncode(msg.Address);

                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    await Launcher.OpenAsync($"http://maps.apple.com/?q={address}");
                                }
                                else if (Device.RuntimePlatform == Device.Android)
                                {
                                    await Launcher.OpenAsync($"geo:0,0?q={address}");
                                }

                                return Observable.Empty<IMsg>();
                            });
                        })
                        .Switch();
            }
        }
    }
}
