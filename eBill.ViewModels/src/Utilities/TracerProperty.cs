/*
 * Wraps a ReactiveProperty with a HasChanges flag that tells whether the current value differs
 * from a baseline, and exposes the wrapped property's validation errors through IHasErrors. The
 * three constructors differ in where the baseline comes from: a fixed initial value, the source's
 * latest value, or a fixed value while Data follows a source. The static helpers attach validators
 * through Data and fold several properties' HasChanges into one OR'd stream.
 */
using Reactive.Bindings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;
using System.Reactive.Disposables;

namespace eBill.ViewModels.Utilities
{
    public static class TracerProperty
    {
        public static TracerProperty<T> Create<T>(T initialValue)
            => new TracerProperty<T>(initialValue);

        public static TracerProperty<T> ToTracerProperty<T>(this IObservable<T> source, T initialValue)
            => new TracerProperty<T>(source, initialValue);

        public static TracerProperty<T> ToTracerProperty<T>(this IObservable<T> source)
            => new TracerProperty<T>(source);

        /// <summary>
        /// Forwards to Data so errors surface through ObserveHasErrors, and returns the same
        /// instance for chaining. A validator returns null for a valid value.
        /// </summary>
        public static TracerProperty<T> SetValidateNotifyError<T>(this TracerProperty<T> prop, Func<T, string> validator)
        {
            prop.Data.SetValidateNotifyError(validator);
            return prop;
        }

        public static TracerProperty<T> SetValidateNotifyError<T>(this TracerProperty<T> pickerProperty,
            Func<IObservable<T>, IObservable<IEnumerable>> validator)
        {
            pickerProperty.Data.SetValidateNotifyError(validator);
            return pickerProperty;
        }

        /// <summary>
        /// ORs start's HasChanges with each given property's HasChanges; with no extra arguments
        /// the result is start's stream alone.
        /// </summary>
        public static IObservable<bool> CombineChanges(this ITracerProperty start, params ITracerProperty[] errorParams)
        {
            return errorParams.Aggregate(
                                    from i in start.HasChanges select i,
                                    (current, item) =>
                                    current.CombineLatest(item.HasChanges, (b, b1) => b || b1)
                                    );
        }
    }

    public class TracerProperty<T> : IDisposable, IHasErrors, ITracerProperty
    {
        public ReactiveProperty<T> Data { get; }
        public IReadOnlyReactiveProperty<bool> HasChanges { get; }
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public TracerProperty(T initialValue)
        {
            Data = new ReactiveProperty<T>(initialValue)
                .AddTo(Disposables);

            // Baseline is fixed. With initial "a", setting "b" gives true and setting "a" again
            // gives false, using the type's default equality.
            HasChanges = (from i in Data
                          select !EqualityComparer<T>.Default.Equals(i, initialValue))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }

        public TracerProperty(IObservable<T> source)
        {
            Data = source
                .ToReactiveProperty()
                .AddTo(Disposables);

            // Baseline is whatever source last emitted, so each new source value becomes the new
            // reference point for later edits to Data.
            HasChanges = source
                .CombineLatest(Data, (initialValue, current) => !EqualityComparer<T>.Default.Equals(current, initialValue))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }

        public TracerProperty(IObservable<T> source, T initialValue)
        {
            // Data starts at initialValue and then follows source, but the baseline stays at
            // initialValue. A source value that differs from it therefore reads as a change.
            Data = source
                .ToReactiveProperty(initialValue)
                .AddTo(Disposables);

            HasChanges = (from i in Data
                          select !EqualityComparer<T>.Default.Equals(i, initialValue))
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }

        /// <summary>
        /// Disposes Data and the HasChanges property together through the shared
        /// CompositeDisposable.
        /// </summary>
        public void Dispose()
        {
            Disposables.Dispose();
        }

        #region HasErrors
        /// <summary>
        /// Errors come from validators attached to Data with SetValidateNotifyError.
        /// </summary>
        public IObservable<IEnumerable> ObserveErrorChanged => Data.ObserveErrorChanged;
        public IObservable<bool> ObserveHasErrors => Data.ObserveHasErrors;
        #endregion
    }
}
