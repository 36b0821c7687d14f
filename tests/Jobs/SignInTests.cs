/*
 * These tests cover the sign-in jobs end to end: finding the company by zip code or by a
 * configured ID, login, saved logins across restarts, reauthentication after the server forgets
 * its tokens, starts with the server down, and switching or linking accounts. Each test drives a
 * TestPhone against a CompanyServer, and tests that stop the server use their own so the class's
 * shared one keeps running. Restart stops a server and starts a new one on the same address, so
 * the phone's saved API address still reaches it. The checks read the screen text, the server's
 * request log or the app's Redux store state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using eBill.Forms;
using eBill.Forms.AccountRegistration;
using eBill.Forms.Dashboard;
using eBill.Forms.Initialization;
using eBill.Forms.LocateCompany;
using eBill.Forms.Login;
using eBill.Forms.Splash;
using eBill.Tests.Support;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>
    /// Tests in this collection run one at a time, because they share Xamarin.Forms' static state
    /// and its single UI thread.
    /// </summary>
    [Collection("Xamarin.Forms")]
    public class SignInTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public SignInTests(CompanyServer server) => _server = server;

        [Fact]
        public void A_customer_finds_the_company_by_zip_code_and_signs_in_to_the_dashboard()
        {
            // A new TestPhone with no saved login starts on the company search.
            using var phone = new TestPhone(_server);
            phone.Type("Service Address Zip Code", "12345");
            phone.Tap("[Search]");
            // LineOf returns line indexes, so the "<" checks the order of the search results.
            Assert.True(phone.LineOf("Acme Telephone Cooperative") < phone.LineOf("Valley Communications"));

            phone.Tap("Acme Telephone Cooperative");
            phone.WaitFor<LoginPage>();

            phone.SignIn();
            // After sign-in the root page is the flyout page; it is read on the UI thread that
            // owns it.
            Assert.IsType<MainFlyoutPage>(phone.Phone.OnUi(() => Application.Current.MainPage));
            phone.LineOf("Current payment: $84.50");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_saved_login_opens_the_dashboard_after_a_restart_and_sign_out_returns_to_login_before_the_company_search()
        {
            using var phone = TestPhone.SignedIn(_server, "john.doe", "Password2");
            Assert.Contains("\"ApiUrl\": \"" + _server.Url + "acme\"", File.ReadAllText(Path.Combine(phone.DataDir, "secure-storage.json")));

            phone.Restart();
            phone.WaitFor<DashboardPage>();
            phone.Open("Sign Out");
            phone.WaitFor<LoginPage>();
            // Going back from login reaches the company search, which shows that login was pushed
            // on top of it.
            phone.Run("back");
            phone.WaitFor<LocateCompanyPage>();
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void After_the_server_rejects_the_token_the_password_signs_the_user_back_in()
        {
            using var server = CompanyServer.With();
            using var phone = TestPhone.SignedIn(server, "john.doe", "Password2");
            // The restart uses no TokenKey option, so the new server does not accept the token the
            // phone saved, and the next refresh is rejected.
            using var restarted = Restart(server);

            phone.Tap("[Refresh]");
            phone.WaitFor<ReauthenticationPage>();
            phone.Run("answer OK");
            phone.Type("Password", "Password2");
            phone.Tap("[Confirm]");
            phone.WaitFor<DashboardPage>();
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void After_a_start_with_the_server_down_Reload_goes_on_to_the_dashboard_and_Reset_to_the_company_search()
        {
            // Both starts of this server use the same TokenKey, so the saved login stays valid
            // after the server comes back.
            using var server = CompanyServer.With("--TokenKey", "J0");
            using var phone = TestPhone.SignedIn(server);
            server.Dispose();

            phone.Restart();
            phone.WaitFor<SplashPage>();
            Assert.Contains("Server unavailable", phone.Run("show"));
            phone.Run("answer OK");
            // The server runs only inside this block. When the block ends it is stopped, so the
            // restart that follows finds it down again and shows the alert.
            using (Restart(server, "--TokenKey", "J0"))
            {
                phone.Tap("[Reload Data]");
                phone.WaitFor<DashboardPage>();
            }

            phone.Restart();
            phone.Run("answer OK");
            // Sign Out from the splash page goes to the company search rather than to login.
            phone.Tap("[Sign Out]");
            phone.WaitFor<LocateCompanyPage>();
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void The_account_picker_switches_accounts_and_Add_Account_links_another()
        {
            using var phone = TestPhone.SignedIn(_server);
            phone.Open("Jane Doe");
            phone.Tap("Jane Doe - Prepaid Wireless");
            phone.LineOf("Jane Doe - Prepaid Wireless >");
            phone.Run("menu");
            phone.LineOf("[Manage payments]");
            // FirstAsync().Wait() returns the store's current state at once, because State replays
            // its latest value, as StoreTests also relies on.
            Assert.Equal(1002, App.Store.State.FirstAsync().Wait().UserInfoState.CurrentAccountId);

            // Links another account by its zip code and an amount that must match that account's,
            // as the mismatch test below shows.
            phone.AddAccount("Jane Doe - Prepaid Wireless >", "50301", "42.17");
            phone.WaitFor<DashboardPage>();
            phone.Run("menu");
            // Tap returns the screen text after the tap, so splitting it into lines lets the test
            // check that the new account's holder is listed exactly once.
            var accounts = phone.Tap("Jane Doe - Prepaid Wireless >");
            Assert.Single(accounts.Split('\n'), line => line.Contains("Pat Lee"));
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void With_a_configured_company_ID_the_company_is_found_by_its_branding_token_and_login_is_the_root()
        {
            // A configured ID makes the app look up its company by ID, so there is no search page
            // and login is the root page.
            using var phone = new TestPhone(_server, configure: config => config.ID = Guid.Parse("5f0c8a2e7b3d4e6f9a1b2c3d4e5f6a7b"));
            phone.WaitFor<LoginPage>();
            Assert.StartsWith("== LoginPage ==", phone.Run("show"));
            phone.SignIn();
            // The ID appears in the query as 32 hex digits without hyphens, the same form
            // Guid.Parse read above.
            Assert.Contains(_server.Log, line => line.Contains("lookup?BrandingToken=5f0c8a2e7b3d4e6f9a1b2c3d4e5f6a7b -> 200"));
            Assert.Empty(phone.Phone.Crashes);
        }

        // Rules and error paths of these jobs.

        [Fact]
        public void A_zip_code_of_other_than_five_digits_cannot_be_searched_and_one_with_no_companies_shows_an_alert()
        {
            using var phone = new TestPhone(_server);
            phone.Type("Service Address Zip Code", "1234");
            // Four digits leave Search disabled; a five-digit code that matches no company gets as
            // far as the server and comes back as an alert.
            Assert.Contains("[Search] (disabled)", phone.Run("show"));
            phone.Type("Service Address Zip Code", "99999");
            Assert.Contains("alert: Lookup Failed.: No companies in the searched area.", phone.Tap("[Search]"));
        }

        [Fact]
        public void A_wrong_password_shows_an_alert_and_stays_on_the_login_page()
        {
            using var phone = new TestPhone(_server);
            phone.ChooseAcme();
            phone.Type("Username", "jane.doe");
            phone.Type("Password", "Password9");
            Assert.Contains("alert: Request Failed: The username or password is incorrect.", phone.Tap("[Login]"));
            phone.Run("answer OK");
            // After the alert is dismissed, the phone is still on the login page.
            Assert.IsType<LoginPage>(phone.Phone.CurrentPage);
        }

        [Fact]
        public void On_the_reauthentication_page_a_wrong_password_shows_an_alert_and_Sign_Out_returns_to_login()
        {
            using var server = CompanyServer.With();
            using var phone = TestPhone.SignedIn(server);
            using var restarted = Restart(server);
            phone.Tap("[Refresh]");
            phone.WaitFor<ReauthenticationPage>();
            phone.Run("answer OK");

            phone.Type("Password", "Password9");
            Assert.Contains("The username or password is incorrect.", phone.Tap("[Confirm]"));
            phone.Run("answer OK");
            // On the reauthentication page, Sign Out returns to login.
            phone.Tap("Sign Out");
            phone.WaitFor<LoginPage>();
        }

        [Fact]
        public void Add_Account_with_an_amount_that_does_not_match_shows_an_alert_and_links_nothing()
        {
            using var phone = TestPhone.SignedIn(_server, "john.doe", "Password2");
            // The amount differs from the account's, so the app shows an alert and stays on the
            // registration page.
            Assert.Contains("don't match an account", phone.AddAccount("Jane Doe", "50301", "42.00"));
            phone.Run("answer OK");
            Assert.IsType<RegisterAccountPage>(phone.Phone.CurrentPage);
        }

        [Fact]
        public void A_configured_company_ID_the_gateway_does_not_know_leaves_the_splash_with_Reload()
        {
            // A new random ID is one the gateway cannot know, so loading the company fails and the
            // splash page offers Reload.
            using var phone = new TestPhone(_server, configure: config => config.ID = Guid.NewGuid());
            phone.WaitFor<SplashPage>();
            Assert.Contains("Failed to load company information.", phone.Run("show"));
            phone.Run("answer OK");
            phone.LineOf("[Reload Data]");
        }

        /// <summary>The server stopped and started again on its address: it keeps the logins it gave only with the same --TokenKey.</summary>
        static CompanyServer Restart(CompanyServer server, params string[] options)
        {
            // Disposing the server first frees its port, and its Url can still be read afterwards.
            server.Dispose();
            return CompanyServer.With(options.Concat(new[] { "--urls", server.Url.GetLeftPart(UriPartial.Authority) }).ToArray());
        }
    }
}
