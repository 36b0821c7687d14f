/*
 * An ObservableCollection that loads many items with one set of notifications. AddRange writes to
 * the underlying Items list, which raises no per-item events, then raises Count, Item[] and one
 * Reset change. SetTo clears the same way and reuses AddRange, so a full replacement also ends in
 * a single reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RaltaTix.Functional {
    public class FastObservableCollection<T> : ObservableCollection<T> {
        public FastObservableCollection(IEnumerable<T> collection) { AddRange(collection); }
        public FastObservableCollection() {}

        public void AddRange(IEnumerable<T> range) {
            foreach (var item in range) {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void SetTo(IEnumerable<T> newItems) {
            Items.Clear();
            AddRange(newItems);
        }
    }
}
