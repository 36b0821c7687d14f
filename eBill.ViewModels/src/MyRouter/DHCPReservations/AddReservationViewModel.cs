/*
 * Backs the screen for entering one new DHCP reservation. It wraps an empty reservation and
 * exposes the wrapper's MAC and IP properties for binding. It also offers an add command that
 * builds an AddNewReservation.Msg from the wrapper's current values.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.DHCPReservations
{
    public class AddReservationViewModel : BaseReduxVM
    {
        public Utilities.TracerProperty<string> MACAddress { get; }
        public Utilities.TracerProperty<string> IPAddress { get; }

        public ReactiveCommand AddCommand { get; }

        private DHCPReservationWrapper Wrapper { get; }

        public AddReservationViewModel(
            IStore<AppState> store
        ) : base(store)
        {
            Wrapper = new DHCPReservationWrapper(new DHCPReservation());

            MACAddress = Wrapper.MACAddress;
            IPAddress = Wrapper.IPAddress;

            // The command is enabled only while the wrapper reports no validation errors.
            AddCommand = this.CreateCommand(() => new AddNewReservation.Msg(Wrapper.ToReservation()), Wrapper.HasErrors.Inverse());
        }
    }
}
