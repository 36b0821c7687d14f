/*
 * Wraps one DHCPReservation for editing. The MAC and IP values become validated tracer properties
 * whose error and change states are merged into HasErrors and HasChanges. ToReservation builds a
 * new model from the edited values. Dispose releases every subscription collected in Disposables.
 */
using eBill.Models;
using eBill.ViewModels;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using IS.Redux.Navigation;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using eBill.ViewModels.Extensions;

namespace eBill.ViewModels.MyRouter.DHCPReservations
{
    public class DHCPReservationWrapper : IErrorItem, IReduxVM, IDisposable
    {
        public CompositeDisposable Disposables { get; }

        public ReadOnlyReactiveProperty<bool> HasErrors { get; }

        public ReadOnlyReactiveProperty<bool> HasChanges { get; }

        public TracerProperty<string> MACAddress { get; }

        public TracerProperty<string> IPAddress { get; }

        public DHCPReservationWrapper(DHCPReservation reservation)
        {
            Disposables = new CompositeDisposable();

            //Intialize MAC Address 
            MACAddress = TracerProperty.Create(reservation.MACAddress.FormatMACAddress())
                                       .SetValidateNotifyError(FormattingAndValidation.ValidateMACAddress)
                                       .AddTo(Disposables);

            // Any value that IsIpAddress rejects shows the format error; a valid value clears it.
            IPAddress = TracerProperty.Create(reservation.IPAddress)
                                       .SetValidateNotifyError(i => i.IsIpAddress() ? null : "Must have an IP Address of the format 123.4.56.789")
                                       .AddTo(Disposables);


            // True when either the MAC or the IP property currently has a validation error.
            HasErrors = MACAddress.CombineErrors(IPAddress)
                                  .ToReadOnlyReactiveProperty(false)
                                  .AddTo(Disposables);

            // Combines the change state of both traced properties into one flag, starting as
            // false.
            HasChanges = MACAddress.CombineChanges(IPAddress)
                                   .ToReadOnlyReactiveProperty(false)
                                   .AddTo(Disposables);
        }

        /// <summary>
        /// The MAC is shown formatted for editing, and colons are removed on export, so "00:1A:2B"
        /// becomes "001A2B".
        /// </summary>
        public DHCPReservation ToReservation()
            => new DHCPReservation
            {
                IPAddress = IPAddress.Data.Value,
                MACAddress = MACAddress.Data.Value.Replace(":", string.Empty)
            };

        /// <summary>
        /// Disposes every property and projection added to Disposables in the constructor.
        /// </summary>
        public void Dispose()
        {
            Disposables.Dispose();
        }
    }
}
