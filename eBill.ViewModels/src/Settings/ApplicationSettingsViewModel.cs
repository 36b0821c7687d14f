/*
 * Backs the settings screen from the app store. It exposes the app version, the list of theme
 * names, the chosen theme override, and commands built from CheckForUpdates and Logout messages.
 * Choosing a theme dispatches SetCurrentTheme, whose reducer writes OverriddenTheme, and that
 * value flows back into SelectedTheme.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using IS.Essentials;
using RaltaTix.Functional;
using RaltaTix.Redux;
using IS.Redux.Navigation;
using MediatR;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;

namespace eBill.ViewModels.Settings
{
    public class ApplicationSettingsViewModel : BaseReduxVM
    {
        public IAppVersionInfo AppVersionInfo { get; }
        /// <summary>
        /// Read from the assembly that holds this view model and formatted by Version.ToString, for
        /// example 1.2.0.0.
        /// </summary>
        public string AppVersion => new AssemblyName(typeof(ApplicationSettingsViewModel).Assembly.FullName).Version.ToString();
        public ReadOnlyReactiveProperty<Lst<string>> Themes { get; }
        public ReactiveProperty<string> SelectedTheme { get; }
        public ReactiveCommand SignOutCommand { get; }
        public ReactiveCommand CheckForUpdateCommand { get; }

        public ApplicationSettingsViewModel(IAppVersionInfo appVersionInfo, IStore<AppState> store) : base(store)
        {
            AppVersionInfo = appVersionInfo;
            // Theme names from the company info with "System" added last, so Dark and Light become
            // Dark, Light, System.
            Themes = Store.Project(i => i.CompanyInfoState.Themes)
                            .Select(themes => themes.Select(t => t.ThemeName)
                                .Add("System"))
                            .ToReadOnlyReactiveProperty()
                            .AddTo(Disposables);
            SelectedTheme = Store.Project(i => i.AppConfigurationState.OverriddenTheme)
                                .ToReactiveProperty()
                                .AddTo(Disposables);
            CheckForUpdateCommand = this.CreateCommand(() => new CheckForUpdates.Msg());
            SignOutCommand = this.CreateCommand(() => new Logout.Msg());
            SelectedTheme.Subscribe(theme =>
                        {
                            // Null means no override has been chosen, so nothing is dispatched. A
                            // value that arrives from the store projection is dispatched back as
                            // well.
                            if (theme != null)
                                Store.Dispatch(new SetCurrentTheme.Msg(theme));
                        })
                        .AddTo(Disposables);
        }
    }
}
