/*
 * Backs the update screen with two commands. Opening the store page produces a CheckForUpdates
 * message, the same one the settings screen uses, and signing out produces Logout.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using System.Reactive.Linq;

namespace eBill.ViewModels.Settings
{
    public class UpdateAppViewModel : BaseReduxVM
    {
        public ReactiveCommand OpenStorePageCommand { get; }
        public ReactiveCommand SignOutCommand { get; }

        public UpdateAppViewModel(IStore<AppState> store) : base(store)
        {
            OpenStorePageCommand = this.CreateCommand(() => new CheckForUpdates.Msg());
            SignOutCommand = this.CreateCommand(() => new Logout.Msg());
        }
    }
}
