/*
 * Drives the splash screen's retry options from store state. HasErrored turns true once either the
 * site settings load or the account data load reports Errored, and it is handed to both commands.
 * Whether a company ID is configured decides what Reload and Reset send. With an ID set, each
 * successful site-settings load moves on to the login screen.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Reactive.Linq;

namespace eBill.ViewModels.Splash
{
    public class SplashViewModel : BaseReduxVM
    {
        public ReadOnlyReactivePropertySlim<string> Token { get; }
        public ReadOnlyReactiveProperty<bool> HasErrored { get; }
        public ReactiveCommand ReloadCommand { get; }
        public ReactiveCommand ResetAppCommand { get; }

        public SplashViewModel(IApplicationConfig config, IStore<AppState> store) : base(store)
        {
            Token = Store.Project(i => i.UserInfoState.Token).ToReadOnlyReactivePropertySlim().AddTo(Disposables);
            // CombineLatest emits only after both projections have produced a value, and then on
            // every change of either.
            HasErrored = Observable.CombineLatest(
                    Store.Project(i => i.CompanyInfoState.SiteSettingsLoadState),
                    Store.Project(i => i.UserInfoState.AccountDataLoadState),
                    (siteSettingsLoadState, accountDataLoadState) =>
                    {
                        return siteSettingsLoadState == LoadState.Errored || accountDataLoadState == LoadState.Errored;
                    })
                .ToReadOnlyReactiveProperty()
                .AddTo(Disposables);

            ReloadCommand = this.CreateCommand(() =>
                {
                    // With a configured ID, lookup is skipped and that company is reloaded;
                    // otherwise app info is gathered again with the current token.
                    if (config.ID != Guid.Empty)
                    {
                        return new LocateCompany.LocateCompanyByGuid.Msg(config.ID);
                    }

                    return new GatherInitialAppInfo.Msg(Token.Value);
                }, HasErrored)
                .AddTo(Disposables);
            ResetAppCommand = this.CreateCommand(
                    () =>
                    {
                        if (config.ID != Guid.Empty)
                        {
                            return new LocateCompany.LocateCompanyByGuid.Msg(config.ID);
                        }

                        // Without a configured ID, reset goes back to the ShowLocateCompany step
                        // instead of retrying.
                        return new LocateCompany.ShowLocateCompany.Msg();
                    },
                    HasErrored)
                .AddTo(Disposables);

            // This subscription exists only when an ID is configured, and it lasts until the view
            // model's disposables are disposed.
            if (config.ID != Guid.Empty)
                Store.Msgs.OfType<eBill.ViewModels.LocateCompany.LoadSiteSettings.Succeeded.Msg>()
                    .Subscribe(_ =>
                    {
                        Store.Dispatch(new ShowLogin.Msg());
                    })
                    .AddTo(Disposables);
        }
    }
}
