/*
 * Tests the Redux-driven navigation that Container.WithRedux sets up on a Xamarin.Forms
 * application. NavState is nothing but a list of navigation messages, and Navigate replaces that
 * list through NavigateReducer. The tests then check the resulting NavigationPage stack and popup
 * stack. Start must run first in each test. It makes the Application, builds the container, and
 * starts the store on the UI thread, so each test begins with NavHomePage as root.
 */
using System.Linq;
using System.Threading.Tasks;
using eBill.Tests.Support;
using IS.Redux.Forms;
using IS.Redux.Forms.Navigation;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SimpleInjector;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Forms
{
    /// <summary>
    /// The whole app state is the navigation list, so each new list handed to the store is the
    /// navigation the app follows.
    /// </summary>
    public class NavState : IAppState
    {
        public NavState(Lst<INavMsg> navMsgs) => NavMsgs = navMsgs;
        public Lst<INavMsg> NavMsgs { get; }
    }

    public class NavInitialState : IInitialStateProducer<NavState>
    {
        /// <summary>
        /// Sets NavHomeViewModel as app root, which is why Main.RootPage is a NavHomePage right
        /// after Start.
        /// </summary>
        public NavState Get() => new NavState(Lst<INavMsg>.Empty.Add(new SetAppRootMsg(typeof(NavHomeViewModel))));
    }

    public class Navigate : IMsg
    {
        public Navigate(params INavMsg[] msgs) => Msgs = msgs.Freeze();
        public Lst<INavMsg> Msgs { get; }
    }

    public class NavigateReducer : IMsgHandler<Navigate, NavState>
    {
        /// <summary>
        /// Drops the previous list and keeps the message's list whole; nothing is merged.
        /// </summary>
        public NavState Handle(NavState current, Navigate msg) => new NavState(msg.Msgs);
    }

    /// <summary>
    /// Pairs for the name patterns given in Start: NavHomeViewModel gives NavHomePage and
    /// NavChoiceViewModel gives NavChoicePopup. NavCustomViewModel is sent to NavSpecialScreen by
    /// the custom mapping, and NavOrphanViewModel has no page.
    /// </summary>
    public class NavHomeViewModel { }
    public class NavHomePage : ContentPage { }
    public class NavDetailViewModel : System.IDisposable { public void Dispose() { } }
    public class NavDetailPage : ContentPage { }
    public class NavExtraViewModel { }
    public class NavExtraPage : ContentPage { }
    public class NavOtherViewModel { }
    public class NavOtherPage : ContentPage { }
    public class NavChoiceViewModel { }
    public class NavChoicePopup : PopupPage { }
    public class NavCustomViewModel { }
    public class NavCustomPage : ContentPage { }
    public class NavSpecialScreen : ContentPage { }
    public class NavOrphanViewModel { }

    [Collection("Xamarin.Forms")]
    public class NavigationTests
    {
        static IStore<NavState> Start(out IFormsReduxNavigator navigator)
        {
            FormsPlatform.Init();
            // Constructing the Application makes it Application.Current, which Main reads; its
            // placeholder page is replaced once the initial SetAppRootMsg runs.
            new Application { MainPage = new ContentPage() };
            var assembly = typeof(NavigationTests).Assembly;
            // The mapping gives a page only for NavCustomViewModel and null for every other type,
            // leaving those to the "{0}Page" and "{0}Popup" patterns.
            var container = new Container().WithRedux<NavState>(assembly, assembly, null,
                vm => vm == typeof(NavCustomViewModel) ? typeof(NavSpecialScreen) : null,
                null, new[] { "{0}Page", "{0}Popup" });
            var store = container.GetInstance<IStore<NavState>>();
            navigator = container.GetInstance<IFormsReduxNavigator>();
            // The navigator works on the UI thread, as the store that drives it; each step is checked once it is done.
            FormsPlatform.OnUi(store.Start);
            FormsPlatform.WaitIdle();
            return store;
        }

        static NavigationPage Main => (NavigationPage)Application.Current.MainPage;

        [Fact]
        public async Task WithRedux_maps_a_view_model_by_custom_mapping_first_then_the_name_patterns()
        {
            Start(out var navigator);

            navigator.SetAppRoot(typeof(NavCustomViewModel));
            FormsPlatform.WaitIdle();
            Assert.IsType<NavSpecialScreen>(Main.RootPage);
            Assert.IsType<NavCustomViewModel>(Main.RootPage.BindingContext);

            // The first argument names the view model at the root of the stack to push on, here
            // the custom root just set.
            await navigator.PushAsync(typeof(NavCustomViewModel), typeof(NavDetailViewModel));
            Assert.IsType<NavDetailPage>(Main.CurrentPage);

            // With PushPopupMsg in the first place the page goes to the popup stack, and the
            // pattern "{0}Popup" picks NavChoicePopup.
            await navigator.PushAsync(typeof(PushPopupMsg), typeof(NavChoiceViewModel));
            Assert.IsType<NavChoicePopup>(PopupNavigation.Instance.PopupStack.Single());
            // Clears the popup so that the following steps work on the main stack again.
            await PopupNavigation.Instance.PopAllAsync();

            // A view model with no page is registered, but navigating to it fails.
            await Assert.ThrowsAnyAsync<System.Exception>(() => navigator.PushAsync(typeof(NavCustomViewModel), typeof(NavOrphanViewModel)));
            // The failed push leaves the stack as it was, with the detail page still on top.
            Assert.IsType<NavDetailPage>(Main.CurrentPage);
        }

        [Fact]
        public async Task A_disposed_root_navigation_page_is_no_longer_found_by_its_root()
        {
            Start(out var navigator);
            var home = Main;

            // Disposing runs on the UI thread like the navigator itself; the push addressed to
            // NavHomeViewModel afterwards no longer reaches this page.
            FormsPlatform.OnUi(() => ((FormsReduxNavigator)navigator).RecursivelyDisposePage(home));
            await navigator.PushAsync(typeof(NavHomeViewModel), typeof(NavDetailViewModel));
            FormsPlatform.WaitIdle();

            Assert.Single(home.Navigation.NavigationStack);
        }

        [Fact]
        public void The_driver_runs_the_initial_and_each_new_nav_list_in_order()
        {
            var store = Start(out _);
            Assert.IsType<NavHomePage>(Main.RootPage);

            var home = typeof(NavHomeViewModel);
            // Traced in order: the pushes give Home, Detail, Other; the insert gives Home, Detail,
            // Extra, Other; the removal gives Home, Extra, Other; then the choice popup opens.
            FormsPlatform.OnUi(() => store.Dispatch(new Navigate(
                new PushMsg(home, typeof(NavDetailViewModel)),
                new PushMsg(home, typeof(NavOtherViewModel)),
                new InsertBeforeMsg(home, typeof(NavOtherViewModel), typeof(NavExtraViewModel)),
                new RemoveMsg(home, typeof(NavDetailViewModel)),
                new PushPopupMsg(typeof(NavChoiceViewModel)))));
            FormsPlatform.WaitIdle();

            Assert.Equal(new[] { typeof(NavHomePage), typeof(NavExtraPage), typeof(NavOtherPage) },
                         Main.Navigation.NavigationStack.Select(page => page.GetType()));
            Assert.IsType<NavChoicePopup>(PopupNavigation.Instance.PopupStack.Single());

            // The popup closes and the top page, Other, is popped, leaving Home and Extra.
            FormsPlatform.OnUi(() => store.Dispatch(new Navigate(new PopPopupMsg(), new PopMsg(home))));
            FormsPlatform.WaitIdle();

            Assert.Equal(new[] { typeof(NavHomePage), typeof(NavExtraPage) },
                         Main.Navigation.NavigationStack.Select(page => page.GetType()));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }
    }
}
