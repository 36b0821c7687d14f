/*
 * Backs the sign-in screen by projecting store state into read-only properties and validating the
 * username and password locally. Valid credentials are dispatched as AttemptLogin.Msg.
 * LoginState.SigningIn, which the AttemptLogin reducers toggle, keeps LoginCommand disabled while
 * an attempt is in flight. Every subscription is added to Disposables, so disposing the view model
 * releases them all.
 */
using eBill.Models;
using eBill.ViewModels;
using eBill.ViewModels.AccountRegistration;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.PasswordRecovery;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using IS.Essentials;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using static IS.Redux.Navigation.ReduxVmExtensions;

namespace eBill.ViewModels.Login
{
    public class LoginViewModel : UnauthorizedVM
    {
        public ISecureStorage Storage { get; }

        public ReadOnlyReactiveProperty<bool> LoadingCompanyInfo { get; }

        public ReadOnlyReactiveProperty<bool> SigningIn { get; }

        public ReadOnlyReactiveProperty<string> CompanyHomepage { get; }

        public ReactiveProperty<string> Username { get; }

        public ReactiveProperty<string> Password { get; }

        public ReactiveCommand LoginCommand { get; }

        public ReactiveCommand RecoverPasswordCommand { get; }

        public ReactiveCommand RegisterAccountCommand { get; }

        public ReactiveCommand OpenHomepageCommand { get; }

        public LoginViewModel(ISecureStorage storage, IStore<AppState> store) : base (store, CustomMessageLocation.Login)
        {
            this.Storage = storage;

            // True only while the site settings load state is Loading; it starts as false before
            // the store emits.
            LoadingCompanyInfo = Store.Project(i => i.CompanyInfoState.SiteSettingsLoadState)
                                      .Select(i => i == LoadState.Loading)
                                      .ToReadOnlyReactiveProperty(false)
                                      .AddTo(Disposables);

            CompanyHomepage = Store.Project(i => i.CompanyInfoState.CompanyHomePage)
                                   .ToReadOnlyReactiveProperty()
                                   .AddTo(Disposables);


            // Mirrors the flag that AttemptLogin sets and clears; LoginCommand's enabled state
            // depends on it.
            this.SigningIn = Store.Project(i => i.LoginState.SigningIn)
                                  .ToReadOnlyReactiveProperty(false)
                                  .AddTo(Disposables);


            // Null, empty or whitespace-only input produces the error message; any other text
            // clears it.
            this.Username = new ReactiveProperty<string>()
                                .SetValidateNotifyError(u => string.IsNullOrWhiteSpace(u) ? "Please enter a username." : null)
                                .AddTo(Disposables);

            this.Password = new ReactiveProperty<string>()
                                .SetValidateNotifyError(p => string.IsNullOrWhiteSpace(p) ? "Please enter a password." : null)
                                .AddTo(Disposables);

            // The command can execute only when neither field has an error and no sign-in is in
            // progress. For example, a valid username with a blank password, or both valid while
            // signing in, leaves it disabled.
            this.LoginCommand = Username.CombineErrors(Password)
                                        .CombineLatest(SigningIn, (errored, signing) => !errored && !signing)
                                        .ToReactiveCommand()
                                        .WithSubscribe(() =>
                                        {
                                            // Errors are checked again at execution time, and a
                                            // failure shows an alert instead of dispatching the
                                            // sign-in.
                                            if (Username.CombineHasErrors(Password))
                                            {
                                                Store.Dispatch(new Utilities.ShowAlert.Msg("Please fill out the required information.", "Sign In Failed"));
                                                return;
                                            }

                                            // This dispatch starts AttemptLogin: the
                                            // StartedHandler reducer sets SigningIn, which
                                            // disables this command, and the Rx handler performs
                                            // the request.
                                            Store.Dispatch(new AttemptLogin.Msg(Username.Value, Password.Value));
                                        })
                                        .AddTo(Disposables);

            this.RecoverPasswordCommand = this.CreateCommand(() => new ShowPasswordRecovery.Msg());
            this.RegisterAccountCommand = this.CreateCommand(() => new ShowAccountRegistration.Msg());

            // CompanyHomepage is read when the command runs, so the latest projected value is
            // opened.
            this.OpenHomepageCommand = this.CreateCommand(() => new OpenWebsite.Msg(CompanyHomepage.Value));
        }
    }
}
