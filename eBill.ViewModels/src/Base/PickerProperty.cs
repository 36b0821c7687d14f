/*
 * Wraps a picker as a reactive list Source plus a SelectedItem, with extension methods that chain
 * extra selection and validation rules onto it. The constructor copies the source observable into
 * Source, selects the only item when a list has exactly one entry, and derives HasItems. Each
 * extension subscribes to Source or SelectedItem, puts the subscription in the picker's
 * Disposables and returns the same picker for chaining. Several rules write SelectedItem from
 * separate subscriptions, so when they are combined the value left is whichever write runs last.
 */
using RaltaTix.Functional;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace eBill.ViewModels.Base {
    public static class PickerProperty {
        public static PickerProperty<T> From<T>(
            this IObservable<Lst<T>> source) {
            // Without a visibility stream the picker is always visible.
            return new PickerProperty<T>(
                source: source,
                isVisible: Observable.Return(true));
        }

        public static PickerProperty<T> From<T>(
            this IObservable<Lst<T>> source,
            IObservable<bool> isVisible) {
            return new PickerProperty<T>(
                source: source,
                isVisible: isVisible);
        }

        public static PickerProperty<T> SetValidateNotifyError<T>(
            this PickerProperty<T> pickerProperty,
            Func<T, Lst<T>, string> sourceAwareValidator) {
            // Validation reruns when either the selection or the list changes, so an error can
            // appear or clear just because the list was reloaded.
            pickerProperty.SelectedItem.SetValidateNotifyError(selected => Observable.CombineLatest(
                first: selected,
                second: pickerProperty.Source,
                resultSelector: sourceAwareValidator));

            return pickerProperty;
        }

        public static PickerProperty<T> SetValidateNotifyError<T>(
           this PickerProperty<T> pickerProperty,
           Func<IObservable<T>, IObservable<IEnumerable>> validator) {
            pickerProperty.SelectedItem.SetValidateNotifyError(validator);

            return pickerProperty;
        }

        public static PickerProperty<T> AssureItemInSource<T>(
            this PickerProperty<T> pickerProperty,
            Func<T, T, bool> comparer = null) {
            // Matching relies on Equals by default; a custom comparer lets items match by a key
            // when a reload brings new instances.
            comparer = comparer ?? ((item1, item2) => item1.Equals(item2));
            pickerProperty.Source.ObserveOnUIDispatcher()
                .Subscribe(s => {
                    // On each new list the selection is swapped for the matching item of that
                    // list, so it points at the new instance; if nothing matches, FirstOrDefault
                    // yields default and the selection is cleared.
                    if (pickerProperty.SelectedItem.Value != null) {
                        var res = s.FirstOrDefault(sourceItem => comparer(sourceItem, pickerProperty.SelectedItem.Value));
                        pickerProperty.SelectedItem.Value = res;
                    } else
                        pickerProperty.SelectedItem.Value = default(T);
                })
                .AddTo(pickerProperty.Disposables);

            return pickerProperty;
        }

        public static PickerProperty<T> AlwaysHasSelectedItem<T>(
            this PickerProperty<T> pickerProperty,
            Func<IEnumerable<T>, T> selectItem = null) {
            // This subscription refills the selection whenever it becomes null, the one below
            // whenever a list arrives while nothing is selected; both use the first item, or
            // selectItem when given, and an empty list leaves it null.
            pickerProperty.SelectedItem.ObserveOnUIDispatcher()
                .Subscribe(s => {
                    if (pickerProperty.SelectedItem.Value == null)
                        pickerProperty.SelectedItem.Value = selectItem == null 
                            ? pickerProperty.Source.Value.FirstOrDefault() 
                            : selectItem(pickerProperty.Source.Value);
                })
                .AddTo(pickerProperty.Disposables);

            pickerProperty.Source
                .Subscribe(source => {
                    if (pickerProperty.SelectedItem.Value == null)
                        pickerProperty.SelectedItem.Value = selectItem == null
                            ? pickerProperty.Source.Value.FirstOrDefault()
                            : selectItem(pickerProperty.Source.Value);
                })
                .AddTo(pickerProperty.Disposables);
            return pickerProperty;
        }

        public static PickerProperty<T> WithInitialSelection<T>(
            this PickerProperty<T> pickerProperty,
            Func<IEnumerable<T>, T> selectItem,
            bool updateSelectionOnNew = true) {

            pickerProperty.Source
                .Subscribe(source => {
                    // An empty list leaves the selection untouched. With updateSelectionOnNew
                    // true, every non-empty list reruns selectItem and overwrites the user's
                    // choice; with false it only fills an empty selection.
                    if(source.Any()) {
                        if (updateSelectionOnNew || pickerProperty.SelectedItem.Value == null) {

                            pickerProperty.SelectedItem.Value = selectItem(pickerProperty.Source.Value);
                        }
                    }
                })
                .AddTo(pickerProperty.Disposables);

            return pickerProperty;
        }

    }

    public class PickerProperty<T> : IDisposable {
        public IReadOnlyReactiveProperty<bool> IsVisible { get; }

        public IReadOnlyReactiveProperty<bool> HasItems { get; }

        private readonly CompositeDisposable _Disposables = new CompositeDisposable();
        public IReactiveProperty<Lst<T>> Source { get; }

        public ReactiveProperty<T> SelectedItem { get; }
        public CompositeDisposable Disposables => _Disposables;

        public PickerProperty(
            IObservable<Lst<T>> source,
            IObservable<bool> isVisible) {
            // Visibility reads false until isVisible first emits.
            IsVisible = isVisible.ToReadOnlyReactivePropertySlim(false)
                .AddTo(_Disposables);

            Source = source.ToReactiveProperty()
                .AddTo(_Disposables);

            SelectedItem = new ReactiveProperty<T>()
                .AddTo(_Disposables);

            Source.ObserveOnUIDispatcher()
                .Subscribe(
                    sourceList => {
                        // A list with exactly one entry is selected automatically; empty or longer
                        // lists leave the selection as it was. This runs on the UI dispatcher, so
                        // it can land after other subscribers to Source have already set
                        // SelectedItem.
                        if (sourceList.Count == 1)
                            SelectedItem.Value = sourceList.FirstOrDefault();
                    })
                .AddTo(_Disposables);

            // HasItems turns false as soon as an empty list arrives.
            HasItems = Source.Select(i => i.Any())
                             .ToReadOnlyReactiveProperty()
                             .AddTo(_Disposables);
        }

        public void Dispose() {
            _Disposables.Dispose();
        }
    }
}
