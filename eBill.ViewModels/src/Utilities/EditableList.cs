/*
 * Keeps an immutable list of error-reporting items behind a reactive property and derives two live
 * flags from it. Add and Remove swap in a whole new list, which reruns both flag pipelines and
 * raises a Reset collection event. Disposing the list tears down its subscriptions and then
 * disposes each item still in it.
 */
using RaltaTix.Functional;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace eBill.ViewModels.Utilities
{
    public class EditableList<T> : IDisposable, INotifyCollectionChanged, IEnumerable<T> where T : IErrorItem
    {
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// Baseline for HasChanges: the current list is compared against it with !=.
        /// </summary>
        private Lst<T> _InitialItems { get; }
        public Lst<T> Items => _Items.Value;

        // Default toggles
        public IReadOnlyReactiveProperty<bool> HasErrors { get; }
        public IReadOnlyReactiveProperty<bool> HasChanges { get; }

        private ReactiveProperty<Lst<T>> _Items { get; }

        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public EditableList(IEnumerable<T> items)
        {
            _InitialItems = items.Freeze();

            _Items = Observable
                .Return(_InitialItems)
                .ToReactiveProperty()
                .AddTo(Disposables);

            // For each new list value, folds every item's HasErrors stream into one OR'd stream
            // seeded with Return(false), so an empty list reports false. Switch drops the previous
            // list's combined stream once a new list arrives.
            HasErrors = _Items
                .Select(
                    i =>
                         i.Select(
                            x => from item in x.HasErrors select item
                            ) // IObs<bool>
                            .Aggregate(
                                Observable.Return(false),
                                (item, errorItem) => item.CombineLatest(errorItem, (b, b1) => b || b1)
                                ) // IObs<bool>
                )
                .Switch()
                .DisposePreviousValue()
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Uses the same fold as HasErrors over each item's HasChanges, then ORs the result
            // with whether the current list compares unequal to _InitialItems, so adding or
            // removing an item counts as a change even when no item reports one.
            HasChanges = _Items
                .Select(
                    i => i.Select(
                        x => from item in x.HasChanges select item // IObs<bool>
                        )
                        .Aggregate(
                            Observable.Return(false),
                            (item, next) => item.CombineLatest(next, (b, b1) => b || b1)
                        )
                )
                .Switch()
                .DisposePreviousValue()
                .CombineLatest(
                    from i in _Items
                    select i != _InitialItems,
                    (itemsHaveChanges, isAmendedList) => itemsHaveChanges || isAmendedList
                )
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }


        public void Remove(T wrapper)
        {
            // The list is replaced rather than mutated, so _Items emits a new value and both flags
            // are recomputed. Reset is raised because no index or item detail is tracked.
            _Items.Value = Items.Remove(wrapper);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Add(T wrapper)
        {
            _Items.Value = Items.Add(wrapper);

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Dispose()
        {
            Disposables.Dispose();
            // Only items in the list at this point are disposed; an item taken out earlier with
            // Remove is not disposed here.
            foreach (var item in Items) item.Dispose();
        }
    }
}
