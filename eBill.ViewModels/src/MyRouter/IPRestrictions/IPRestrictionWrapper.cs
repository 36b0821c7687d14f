/*
 * Wraps an IP access restriction in change-tracked, validated properties for editing, and converts
 * it back to a model. Each field becomes a TracerProperty seeded from the model and registered in
 * one CompositeDisposable. The error state combines the MAC, start and end checks, while the
 * change state combines the fields including the day flags. ToRestriction reads the current values
 * and strips colons from the MAC.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.IPRestrictions
{
    public class IPRestrictionWrapper : IErrorItem, IReduxVM, IDisposable
    {
        /// <summary>
        /// Holds every property and derived subscription made in the constructor; Dispose releases
        /// them together.
        /// </summary>
        public CompositeDisposable Disposables { get; }
        public ReadOnlyReactiveProperty<bool> HasErrors { get; }
        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public TracerProperty<bool> Sunday { get; }
        public TracerProperty<bool> Monday { get; }
        public TracerProperty<bool> Tuesday { get; }
        public TracerProperty<bool> Wednesday { get; }
        public TracerProperty<bool> Thursday { get; }
        public TracerProperty<bool> Friday { get; }
        public TracerProperty<bool> Saturday { get; }

        public TracerProperty<string> MACAddress { get; }
        public TracerProperty<TimeSpan> StartTime { get; }
        public TracerProperty<TimeSpan> EndTime { get; }

        public IPRestrictionWrapper(IPAccessRestriction restriction)
        {
            Disposables = new CompositeDisposable();
            Sunday = TracerProperty.Create(restriction.Sunday).AddTo(Disposables);
            Monday = TracerProperty.Create(restriction.Monday).AddTo(Disposables);
            Tuesday = TracerProperty.Create(restriction.Tuesday).AddTo(Disposables);
            Wednesday = TracerProperty.Create(restriction.Wednesday).AddTo(Disposables);
            Thursday = TracerProperty.Create(restriction.Thursday).AddTo(Disposables);
            Friday = TracerProperty.Create(restriction.Friday).AddTo(Disposables);
            Saturday = TracerProperty.Create(restriction.Saturday).AddTo(Disposables);

            // The MAC is shown formatted and validated, and ToRestriction removes every colon
            // again. For example, AA:BB:CC:DD:EE:FF goes back as AABBCCDDEEFF.
            MACAddress = TracerProperty.Create(restriction.MACAddress.FormatMACAddress()).SetValidateNotifyError(FormattingAndValidation.ValidateMACAddress).AddTo(Disposables);
            StartTime = TracerProperty.Create(restriction.StartTime).AddTo(Disposables);
            // StartTime must exist before this point because the end check reads StartTime.Data.
            // Because the check combines both values, changing either one re-runs it. End must be
            // strictly later than start, so 09:00 to 09:00 fails with the message.
            EndTime = TracerProperty.Create(restriction.EndTime).SetValidateNotifyError(prop =>
            {
                return Observable.CombineLatest(
                    prop, StartTime.Data
                    , (end, start) => start < end
                        ? null
                        : "Start must be before End.");
            }).AddTo(Disposables);

            // The day flags have no validation, so only these three properties feed the error
            // state.
            HasErrors = MACAddress.CombineErrors(
                    StartTime,
                    EndTime)
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            // Change tracking includes the day flags as well as the MAC and times.
            HasChanges = MACAddress.CombineChanges(
                    StartTime, EndTime,
                    Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday)
                    .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);
        }

        public void Dispose()
        {
            Disposables.Dispose();
        }

        /// <summary>
        /// Builds a new model from the current edited values, not from the values the wrapper
        /// started with.
        /// </summary>
        public IPAccessRestriction ToRestriction()
        {
            return new IPAccessRestriction
            {
                EndTime = EndTime.Data.Value,
                StartTime = StartTime.Data.Value,
                MACAddress = MACAddress.Data.Value.Replace(":", string.Empty),

                Sunday = Sunday.Data.Value,
                Monday = Monday.Data.Value,
                Tuesday = Tuesday.Data.Value,
                Wednesday = Wednesday.Data.Value,
                Thursday = Thursday.Data.Value,
                Friday = Friday.Data.Value,
                Saturday = Saturday.Data.Value,
            };
        }
    }

}
