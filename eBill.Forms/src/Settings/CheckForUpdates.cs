/*
 * Handles check-for-update messages by opening the app's store page for the current platform.
 * Handle filters the message stream down to the settings CheckForUpdates message and moves to the
 * UI dispatcher. For each such message, SelectMany runs the store launch in
 * DispatchCheckForUpdatesCommand and yields its result. That result is always an empty observable,
 * which Switch subscribes to in turn, so the handler never emits a message of its own.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Reactive.Bindings.Extensions;
using eBill.ViewModels.ReduxStates;
using System;
using System.Reactive.Linq;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;

namespace eBill.Forms.Settings
{
    public static class CheckForUpdates
    {
        public class Handler : IRxHandler<AppState>
        {
            IDisplayMessages Alert { get; }
            /// <summary>
            /// Supplies the per-platform store addresses.
            /// </summary>
            IApplicationConfig AppConfig { get; }

            public Handler(
                IDisplayMessages alert,
                IApplicationConfig appConfig)
            {
                Alert = alert;
                AppConfig = appConfig;
            }

            /// <summary>
            /// Because the subscription to the async work happens after ObserveOnUIDispatcher, the
            /// store launch starts from the UI thread.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                =>
                (from msg in msgs.OfType<eBill.ViewModels.Settings.CheckForUpdates.Msg>().ObserveOnUIDispatcher()
                 from cmd in DispatchCheckForUpdatesCommand()
                 select cmd)
                .Switch();

            IObservable<IObservable<IMsg>> DispatchCheckForUpdatesCommand() =>
                Observable
                .FromAsync(async () =>
                {
                    // Every case of the switch either assigns this or returns, so the Uri below is
                    // only built from an address taken from AppConfig.
                    var storeAddress = default(string);
                    switch (Device.RuntimePlatform)
                    {
                        case Device.Android:
                            // Use the address for the Play Store
                            storeAddress = AppConfig.AndroidStoreAddress;
                            break;
                        case Device.iOS:
                            // Use the address for the Apple Store
                            storeAddress = AppConfig.AppleStoreAddress;
                            break;
                        // Any platform other than Android or iOS returns here without opening
                        // anything.
                        default:
                            // Unrecognized store type - return nothing to do
                            return Observable.Empty<IMsg>();
                    }
                    // Launch the store page to allow the user to update their version
                    await Launcher.OpenAsync(new Uri(storeAddress));
                    // Close the application so they can update
                    if (Device.RuntimePlatform == Device.UWP)
                    {
                        Application.Current.Quit();
                    }
                    // The handler completes without producing a follow-up message.
                    return Observable.Empty<IMsg>();
                });
        }
    }
}
