/*
 * These tests drive a simulated phone against a stub company server to check the settings page,
 * theme choice, update and licence links, and the flyout's company links. Each test gets a
 * TestPhone and acts through text commands such as Tap, Pick and Open. Where the app asks to open
 * an address outside itself, the phone writes "-> opens ADDRESS" to its output writer, and the
 * tests read that writer. Most tests share the fixture's server, while tests needing a server
 * option or a stopped server start and dispose their own. Theme checks poll the UI thread's
 * resources, since a chosen theme applies only after its handler runs.
 */
using System;
using System.IO;
using System.Threading;
using eBill.Forms.Dashboard;
using eBill.Forms.Login;
using eBill.Forms.Settings;
using eBill.Tests.Support;
using IS.Licensing;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>The app's settings, theme, updates, licences and the flyout's company links.</summary>
    [Collection("Xamarin.Forms")]
    public class SettingsTests : IClassFixture<CompanyServer>
    {
        // The store address in eBill.Forms' configuration.json; Acme's primary colours in the seed.
        const string StoreAddress = "https://store.example/android/ebill-mobile";
        const string AcmeDarkPrimary = "#4F9BE8", AcmeLightPrimary = "#0055A4";

        /// <summary>
        /// xUnit creates this fixture once for the class and passes the same running server to each
        /// test's constructor.
        /// </summary>
        readonly CompanyServer _server;

        public SettingsTests(CompanyServer server) => _server = server;

        [Fact]
        public void The_settings_page_shows_the_version_and_themes_and_a_chosen_theme_is_applied_and_kept_after_a_restart()
        {
            // SignedIn returns a phone that is already past company search and login; the using
            // disposes it when the test ends.
            using var phone = TestPhone.SignedIn(_server);
            OpenSettings(phone);
            phone.LineOf("Version 1.0.0");
            // Pick takes the picker's shown text and the option to choose.
            phone.Pick("(Light | Dark | System)", "Dark");
            AssertPrimaryColour(phone, AcmeDarkPrimary);

            // The saved login sends the restarted app straight to the dashboard, so the colour
            // check after it proves the theme was stored and not just held in memory.
            phone.Restart();
            phone.WaitFor<DashboardPage>();
            AssertPrimaryColour(phone, AcmeDarkPrimary);
            OpenSettings(phone);
            // The shown page marks a picker's current value with a "[pick: X]" prefix, so this
            // line only matches if the reopened page reads back the stored choice.
            phone.LineOf("[pick: Dark] (Light | Dark | System)");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Check_for_updates_opens_the_store_address()
        {
            // Collects the phone's output, where an address the app opens appears as a "-> opens"
            // line instead of being launched.
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            OpenSettings(phone);
            phone.Tap("[Check for Updates]");
            Assert.Contains("-> opens " + StoreAddress, said.ToString());
        }

        [Fact]
        public void The_licences_page_lists_the_packages_and_opens_a_licence_text()
        {
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            OpenSettings(phone);
            phone.Tap("[Licenses]");
            phone.WaitFor<LicensingPage>();
            phone.LineOf("- Xamarin.Forms");
            phone.Tap("- MediatR");
            Assert.Contains("-> opens https://github.com/jbogard/MediatR", said.ToString());

            // LineOf returns a line index, so this taps by position: the line three below the
            // package's name, which the next assertion expects to open the MIT licence page.
            phone.Run($"tap {phone.LineOf("- Xamarin.Forms") + 3}");
            Assert.Equal("MIT", phone.WaitFor<DisplayLicensePage>().Title);
            phone.LineOf("Permission is hereby granted, free of charge, to any person obtaining a copy");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void When_the_server_wants_a_newer_app_the_update_page_opens_the_store_and_signs_out()
        {
            // This server is the test's own, because MinAppVersion 99.0 makes it reject the app's
            // version, and the shared server must stay usable for the other tests.
            using var server = CompanyServer.With("--MinAppVersion", "99.0");
            var said = new StringWriter();
            using var phone = new TestPhone(server, said);
            phone.Type("Service Address Zip Code", "12345");
            phone.Tap("[Search]");
            phone.Tap("Acme Telephone Cooperative");
            phone.WaitFor<UpdateAppPage>();
            // An alert comes up along with the update page. "show" returns the screen text
            // including it, and "answer OK" dismisses it so that the later taps reach the page.
            Assert.Contains("Failed to load company information.", phone.Run("show"));
            phone.Run("answer OK");

            phone.Tap("[Check For Update]");
            Assert.Contains("-> opens " + StoreAddress, said.ToString());
            phone.Tap("[Sign Out]");
            phone.WaitFor<LoginPage>();
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_company_link_in_the_flyout_opens_after_the_confirm()
        {
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            phone.Open("Outage Map");
            // The flyout entry asks for confirmation before leaving the app; the link's address
            // lies on the test server under the company's path.
            phone.LineOf($"Would you like to leave the app and go the webpage {_server.Url}acme/outages?");
            phone.Tap("[OPEN]");
            Assert.Contains($"-> opens {_server.Url}acme/outages", said.ToString());
        }

        // Rules and error paths of these jobs.

        [Fact]
        public void A_chosen_theme_stays_when_settings_open_again_and_System_follows_the_phones_theme()
        {
            using var phone = TestPhone.SignedIn(_server);
            OpenSettings(phone);
            phone.Pick("(Light | Dark | System)", "Dark");
            // Leaving for the dashboard and opening settings again rebuilds the page, so the
            // selected value must come from the stored setting.
            phone.Open("Dashboard");
            OpenSettings(phone);
            phone.LineOf("[pick: Dark] (Light | Dark | System)");
            AssertPrimaryColour(phone, AcmeDarkPrimary);

            // The phone's own theme is light.
            phone.Pick("(Light | Dark | System)", "System");
            AssertPrimaryColour(phone, AcmeLightPrimary);
            // The choice is written under the phone's data directory, in secure-storage.json, as
            // the ThemeOverride key.
            Assert.Contains("\"ThemeOverride\": \"System\"", File.ReadAllText(Path.Combine(phone.DataDir, "secure-storage.json")));
        }

        [Fact]
        public void A_saved_login_goes_straight_to_the_update_page_once_the_server_wants_a_newer_app()
        {
            // The test uses its own server because it stops that server partway through.
            using var server = CompanyServer.With();
            using var phone = TestPhone.SignedIn(server);
            server.Dispose();
            using var newer = CompanyServer.With("--MinAppVersion", "99.0", "--urls", server.Url.GetLeftPart(UriPartial.Authority));

            phone.Restart();
            phone.WaitFor<UpdateAppPage>();
            // The 426 status (Upgrade Required) on the site-settings request shows that the update
            // page came from the server's version check.
            Assert.Contains(newer.Log, line => line.Contains("/acme/api/v2/sitesettings -> 426"));
        }

        [Fact]
        public void Company_links_are_listed_by_their_order_Stay_opens_nothing_and_a_link_without_a_scheme_opens_over_https()
        {
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            phone.Run("menu");
            // Comparing the line indexes checks the order in which the menu lists the links.
            Assert.True(phone.LineOf("Contact Us") < phone.LineOf("Outage Map"));

            phone.Tap("Contact Us");
            // STAY closes the confirmation without opening anything.
            phone.Tap("[STAY]");
            Assert.DoesNotContain("-> opens", said.ToString());
            phone.Tap("Contact Us");
            phone.Tap("[OPEN]");
            Assert.Contains("-> opens https://acme.example/contact", said.ToString());
        }

        /// <summary>
        /// Opens settings from the flyout and waits until the page is current, so the commands that
        /// follow act on it.
        /// </summary>
        static void OpenSettings(TestPhone phone)
        {
            phone.Open("Application Settings");
            phone.WaitFor<ApplicationSettingsPage>();
        }

        /// <summary>The theme's colours are applied once its handler has run.</summary>
        static void AssertPrimaryColour(TestPhone phone, string hex)
        {
            // Polls every 100 ms for up to 10 seconds, reading the colour on the UI thread that
            // owns the resources. On a timeout, the last colour seen fails Assert.Equal and is
            // shown in the failure.
            var until = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            Color shown;
            while ((shown = phone.Phone.OnUi(() => (Color)Application.Current.Resources["PrimaryColor"])) != Color.FromHex(hex) && DateTime.UtcNow < until)
                Thread.Sleep(100);
            Assert.Equal(Color.FromHex(hex), shown);
        }
    }
}
