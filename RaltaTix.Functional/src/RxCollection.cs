/*
 * Keeps an observable collection in step with a stream of target lists, and exposes that stream
 * for replay. A caller-supplied selector diffs each list from the source against the collection's
 * current contents, and the resulting actions run in order on the collection. RxCollection shows
 * the collection read-only, while MutableRxCollection is the collection itself and also replays
 * its own contents after any change. Both keep their subscriptions in a CompositeDisposable that
 * Dispose releases.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace RaltaTix.Functional {
    public class RxCollection<T> : ReadOnlyObservableCollection<T>, IDisposable {
        readonly CompositeDisposable _Disposables;

        public IObservable<Lst<T>> Source { get; }

        public IScheduler Scheduler { get; }

        public RxCollection(FastObservableCollection<T> observableCollection,
                            IObservable<Lst<T>> source,
                            Func<System.Collections.Generic.IReadOnlyCollection<T>, Lst<T>, Lst<Action<FastObservableCollection<T>>>> changeSelector,
                            IScheduler scheduler)
            : base(observableCollection) {
            _Disposables = new CompositeDisposable();

            // Publish shares one subscription to source between the diff pipeline and the replay.
            var connectableSource = source.Publish();
            // Replay(1) hands late subscribers to Source the most recent list.
            var replaySource = connectableSource.Replay(1);
            Source = replaySource;

            // Scheduler keeps the argument as given, which may be null; the pipeline below falls
            // back to RxCollection.UIScheduler.
            Scheduler = scheduler;
            // The diff and its application both run on the scheduler, one list at a time, so each
            // diff sees the contents left by the previous batch.
            connectableSource.ObserveOn(scheduler ?? RxCollection.UIScheduler)
                             .Select(endingList => {
                                 return changeSelector.Invoke(observableCollection, endingList);
                             })
                             .Subscribe(actions => {
                                 foreach (var action in actions) {
                                     action(observableCollection);
                                 }
                             })
                             .AddTo(_Disposables);

            // The replay is connected before the source, so it is already listening when the first
            // list arrives.
            replaySource.Connect()
                        .AddTo(_Disposables);
            connectableSource.Connect()
                             .AddTo(_Disposables);
        }

        public void Dispose() { _Disposables?.Dispose(); }
    }

    /// <summary>
    ///     A easier version of RxCollection that allows you to update the underlying
    ///     observeable collection as needed
    /// </summary>
    public class MutableRxCollection<T> : FastObservableCollection<T>, IDisposable {
        readonly CompositeDisposable _Disposables;

        public IObservable<Lst<T>> Source { get; }

        public IScheduler Scheduler { get; }

        public MutableRxCollection(IObservable<Lst<T>> source,
                                   Func<System.Collections.Generic.IReadOnlyCollection<T>,
                                        Lst<T>,
                                        Lst<Action<FastObservableCollection<T>>>>
                                       changeSelector,
                                   IScheduler scheduler) {
            _Disposables = new CompositeDisposable();
            Scheduler = scheduler ?? RxCollection.UIScheduler;

            var connectableSource = source.Publish();
            // Each CollectionChanged event, from a direct edit or from an applied action, becomes
            // a snapshot of the current items.
            var collectionChangedObservable =
                Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                              i => CollectionChanged += i,
                              i => CollectionChanged -= i)
                          .Select(_ => Items.Freeze());

            // Source carries both the target lists and these snapshots, but only source lists
            // drive the diff below, so a direct edit triggers no diff.
            var replaySource = connectableSource.Merge(collectionChangedObservable)
                                                .Select(i => i)
                                                .Replay(1);
            Source = replaySource;

            connectableSource.ObserveOn(Scheduler)
                             .Select(endingList => {
                                 return changeSelector.Invoke(this, endingList);
                             })
                             .Subscribe(actions => {
                                 foreach (var action in actions) {
                                     action(this);
                                 }
                             })
                             .AddTo(_Disposables);

            // Connecting the replay also attaches the CollectionChanged handler.
            replaySource.Connect()
                        .AddTo(_Disposables);
            connectableSource.Connect()
                             .AddTo(_Disposables);
        }

        public void Dispose() { _Disposables?.Dispose(); }
    }
}
