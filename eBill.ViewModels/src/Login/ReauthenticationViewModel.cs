/*
 * Asks an already known user for only their password. It reuses AttemptLogin with the stored
 * primary email as the username and shows LoginState.SigningIn as Authenticating. A sign-out
 * command dispatches Logout instead.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Linq;
using System.Security.Authentication;
using static IS.Redux.Navigation.ReduxVmExtensions;
using eBill.Models;
using RaltaTix.Redux;
using IS.Essentials;
using IS.Redux.Navigation;

namespace eBill.ViewModels.Login
{
    public class ReauthenticationViewModel : BaseReduxVM
    {
        public ISecureStorage Storage { get; }

        public ReadOnlyReactiveProperty<bool> Authenticating { get; }

        public ReactiveProperty<string> Password { get; }

        public ReactiveCommand SignOutCommand { get; }

        public ReactiveCommand AuthenticateCommand { get; }

        public ReauthenticationViewModel(ISecureStorage storage, IStore<AppState> store) : base(store)
        {
            this.Storage = storage;

            this.Authenticating = Store.Project(i => i.LoginState.SigningIn)
                                        .ToReadOnlyReactiveProperty(false)
                                        .AddTo(Disposables);

            this.Password = new ReactiveProperty<string>()
                                .SetValidateNotifyError(p => string.IsNullOrWhiteSpace(p) ? "Please enter a password." : null)
                                .AddTo(Disposables);

            // The email is kept in a projected property so the command takes its current value
            // when it runs.
            var userName = Store.Project(i => i.UserInfoState.PrimaryEmail)
                                 .ToReadOnlyReactivePropertySlim()
                                 .AddTo(Disposables);

            SignOutCommand = this.CreateCommand(() => new Logout.Msg());
            // Enabled only while the password has no validation error; unlike the login screen,
            // this does not depend on Authenticating.
            AuthenticateCommand = this.CreateCommand(() => new AttemptLogin.Msg(userName.Value, Password.Value), 
                                                     Password.ObserveHasErrors.Inverse());
        }
    }
}
