/*
 * Turns the platform's connectivity-changed events into a read-only reactive boolean that holds
 * the latest state. The constructor builds the pipeline once, and Dispose tears it down and
 * detaches the event handler.
 */
using System;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Xamarin.Essentials;
using static RaltaTix.Functional.Prelude;
using static System.Reactive.Linq.Observable;
using static Xamarin.Essentials.Connectivity;
using eBill.ViewModels.Utilities;
using System.Reactive.Disposables;

namespace eBill.Forms.Utilities
{
    public class ReactiveConnectivity :
        IReactiveConnectivity,
        IDisposable
    {
        readonly IReadOnlyReactiveProperty<bool>
        _WhenConnectionChanges;

        public IObservable<bool>
        WhenConnectionChanges =>
        _WhenConnectionChanges;

        public CompositeDisposable Disposables { get; }


        public ReactiveConnectivity()
        {
            Disposables = new CompositeDisposable();
            // The current state is seeded before DistinctUntilChanged, so repeated events with the
            // same state are dropped. Inverse then flips the value, so true means no internet
            // access before CombineLatestValuesAreAllTrue combines it.
            _WhenConnectionChanges =
            List(
                FromEventPattern<ConnectivityChangedEventArgs>(
                    i => ConnectivityChanged += i,
                    i => ConnectivityChanged -= i
                )
                .Select(i =>
                i.EventArgs.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet
                ).StartWith(CurrentIsConnected())
                .Select(i => i)
                .DistinctUntilChanged()
                .Inverse()
            )
            .CombineLatestValuesAreAllTrue()
            .ToReadOnlyReactivePropertySlim()
            .AddTo(Disposables);
        }

        /// <summary>
        /// Unsubscribes the property, which removes the ConnectivityChanged handler.
        /// </summary>
        public void Dispose() =>
        Disposables?.Dispose();

        /// <summary>
        /// Read synchronously, so subscribers get a value before any change event arrives.
        /// </summary>
        static bool CurrentIsConnected() =>
        Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
    }
}
