/*
 * Handles OpenWebsite messages by normalising the address, asking the user to confirm through
 * IDisplayMessages, and then opening the page in the system browser. When the address cannot be
 * made into an absolute URI, an error notification is shown instead. No follow-up messages are
 * emitted, and each message's async work runs on its own even if it overlaps others.
 */
using System;
using System.Reactive.Linq;
using Xamarin.Essentials;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using OpenWebsiteVM = eBill.ViewModels.Utilities.OpenWebsite;

namespace eBill.Forms.Utilities
{
    public static class OpenWebsite
    {
        public class Handler : IRxHandler<AppState>
        {
            private IDisplayMessages Alerter { get; }

            public Handler(IDisplayMessages alerter)
            {
                Alerter = alerter;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return
                    msgs
                        .OfType<OpenWebsiteVM.Msg>()
                        .SelectMany(msg =>
                        {
                            return Observable.FromAsync(async () =>
                            {
                                // A null or empty address does nothing.
                                if (!string.IsNullOrEmpty(msg.Website))
                                {
                                    var website = msg.Website;

                                    if (!Uri.IsWellFormedUriString(website, UriKind.Absolute))
                                    {
                                        website = "https://" + website;
                                    }

                                    if (Uri.IsWellFormedUriString(website, UriKind.Absolute))
                                    {
                                        var launch = await Alerter.Query(
                                            $"Would you like to leave the app and go the webpage {website}?",
                                            "Open URL",
                                            "Open",
                                            "Stay");

                                        // Only a true answer from the query opens the page;
                                        // otherwise the user stays in the app.
                                        if (launch)
                                        {
                                            await Launcher.OpenAsync(website);
                                        }
                                    }
                                    else
                                    {
                                        Alerter.Notify("This link is broken. Please contact customer service.", NotificationState.Error, 6);
                                    }
                                }

                                return Observable.Empty<IMsg>();
                            });
                        })
                        .SelectMany(i => i);
            }
        }
    }
}
