using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Redux;

namespace eBill.ViewModels.Extensions
{
    public static class ObservableExtensions
    {
        /// <summary>
        /// Holds the items while the last flag was true (and before any flag), then passes the
        /// held items on one by one, in order, when it turns false.
        /// </summary>
        public static IObservable<T> BufferWhen<T>(this IObservable<T> source, IObservable<bool> isBuffering) =>
            Observable.Create<T>(observer =>
            {
                var gate = new object();
                var held = new Queue<T>();
                var buffering = true;

                var flags = isBuffering.Subscribe(flag =>
                {
                    List<T> release;
                    lock (gate)
                    {
                        buffering = flag;
                        if (flag) return;
                        release = held.ToList();
                        held.Clear();
                    }
                    foreach (var item in release) observer.OnNext(item);
                }, observer.OnError);

                var items = source.Subscribe(item =>
                {
                    lock (gate)
                    {
                        if (buffering)
                        {
                            held.Enqueue(item);
                            return;
                        }
                    }
                    observer.OnNext(item);
                }, observer.OnError, observer.OnCompleted);

                return new CompositeDisposable(flags, items);
            });

        /// <summary>
        /// Resubscribes to the source after an error, up to retryCount more times, waiting
        /// strategy(n) before the n-th retry (n squared seconds unless given). An error for which
        /// retryOnError is false is passed on at once.
        /// </summary>
        public static IObservable<T> RetryWithBackoffStrategy<T>(this IObservable<T> source, int retryCount = 3,
            Func<int, TimeSpan> strategy = null, Func<Exception, bool> retryOnError = null, IScheduler scheduler = null)
        {
            strategy = strategy ?? (n => TimeSpan.FromSeconds(n * n));
            retryOnError = retryOnError ?? (_ => true);
            scheduler = scheduler ?? DefaultScheduler.Instance;

            var attempt = 0;
            return Observable
                .Defer(() => (++attempt == 1 ? source : source.DelaySubscription(strategy(attempt - 1), scheduler))
                    .Select(item => (ok: true, item, error: (Exception)null))
                    .Catch<(bool ok, T item, Exception error), Exception>(e => retryOnError(e)
                        ? Observable.Throw<(bool ok, T item, Exception error)>(e)
                        : Observable.Return((ok: false, item: default(T), error: e))))
                .Retry(retryCount + 1)
                .SelectMany(i => i.ok ? Observable.Return(i.item) : Observable.Throw<T>(i.error));
        }

        /// <summary> Passes items only while the given view model is the app's root. </summary>
        public static IObservable<T> ForRoot<T>(this IObservable<T> source, IStore<AppState> store, Type root) =>
            source
                .WithLatestFrom(store.Project(i => i.AppConfigurationState.AppRoot), (item, appRoot) => (item, appRoot))
                .Where(i => i.appRoot == root)
                .Select(i => i.item);
    }
}
