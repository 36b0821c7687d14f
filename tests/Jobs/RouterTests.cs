/*
 * Exercises the My Router pages of account 1001 against a class-shared CompanyServer: the device
 * picker and the sections each device allows, reboot, wireless settings, connected devices, LAN
 * settings, time restrictions, DHCP reservations and port forwards. Most tests open the page
 * through OpenRouter, edit through the screen, and call Save to wait until the settings come back
 * from the server before checking the screen or the view model. Effects on the server are checked
 * through its log lines. The last two tests build the wrapper view models directly, without a
 * phone, to pin their validation rules.
 */
using System;
using System.Linq;
using eBill.Forms.MyRouter;
using eBill.Forms.MyRouter.IPRestrictions;
using eBill.Forms.MyRouter.LANSettings;
using eBill.Models;
using eBill.Tests.Support;
using eBill.ViewModels.MyRouter.IPRestrictions;
using eBill.ViewModels.MyRouter.Wireless;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>The home router's settings for account 1001 (routers 7001 and 7002).</summary>
    [Collection("Xamarin.Forms")]
    public class RouterTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public RouterTests(CompanyServer server) => _server = server;

        /// <summary>Jane signs in and opens My Router from the menu.</summary>
        TestPhone OpenRouter()
        {
            // Uses TestPhone's default sign-in; the connected devices link is the sign that the
            // selected device's page has loaded.
            var phone = TestPhone.SignedIn(_server);
            phone.Open("My Router");
            phone.WaitFor<MyRouterPage>();
            phone.LineOf("View Connected Devices");
            return phone;
        }

        /// <summary>Saves the page, dismisses the toast and waits for the settings read back from the server.</summary>
        static void Save(TestPhone phone)
        {
            phone.Tap("[Save Changes]");
            phone.Tap("Successfully saved device.");
            // A disabled save button marks the point where the page holds no unsaved change.
            phone.LineOf("[Save Changes] (disabled)");
        }

        [Fact]
        public void The_router_page_lists_both_devices_with_the_sections_each_allows_and_a_confirmed_reboot_reaches_the_server()
        {
            using var phone = OpenRouter();
            // The living-room router is selected first, and all five management sections are
            // offered for it.
            Assert.Contains("[pick: LivingRoom Router] (LivingRoom Router | Office Extender)", phone.Phone.ScreenText);
            foreach (var section in new[] { "Wireless Settings", "Time of Day Restrictions", "Port Forwarding", "DHCP Reservations", "Local Network Settings" })
                Assert.Contains("Manage " + section, phone.Phone.ScreenText);

            // The extender allows wireless settings and connected devices only; its LAN settings show no field, so they are not offered.
            phone.Pick("[pick: LivingRoom Router]", "Office Extender");
            var screen = phone.Run("show");
            Assert.Contains("Manage Wireless Settings", screen);
            Assert.Contains("View Connected Devices", screen);
            Assert.DoesNotContain("Restrictions", screen);
            Assert.DoesNotContain("Port Forwarding", screen);
            Assert.DoesNotContain("DHCP", screen);
            Assert.DoesNotContain("Local Network", screen);

            // The icon starts the reboot of the selected device, which asks for confirmation
            // first.
            phone.Tap("[icon]");
            phone.LineOf("Are you sure you would like to reboot Office Extender?");
            phone.Tap("[REBOOT]");
            phone.LineOf("View Connected Devices");
            // 7002 is the id in the log for the extender selected above, so the reboot went to the
            // chosen device.
            Assert.Contains(_server.Log, line => line.Contains("Device 7002 rebooting"));
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_network_changed_and_saved_is_read_back_and_a_short_password_is_refused()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage Wireless Settings");
            var page = phone.WaitFor<WirelessSettingsPage>();
            // The seeded channel 6 is selected, with Auto and channels 1, 6 and 11 offered.
            phone.LineOf("[pick: 6] (Auto | 1 | 6 | 11)");

            phone.Type("SSID", "Jane-24");
            // A five-letter password shows the length message and disables save.
            phone.Type("Password", "short");
            phone.LineOf("Passwords must be 8 characters in length.");
            Assert.Contains("[Save Changes] (disabled)", phone.Phone.ScreenText);

            phone.Type("Password", "newpassword9");
            phone.Run($"pick {phone.LineOf("Network Type") + 1} WPA2/WPA3-Personal");
            phone.Run($"pick {phone.LineOf("Wireless Channel") + 1} 11");
            Save(phone);

            // Reads the first network from the view model on the UI thread and converts it back to
            // the model: it must hold the new name and password, mode id 2 and channel 11.
            var network = phone.Phone.OnUi(() => ((WirelessSettingsViewModel)page.BindingContext).Networks.Value.Items[0].ToWirelessNetwork());
            Assert.Equal(("Jane-24", "newpassword9", 2L, 11L), (network.SSID, network.Password, network.Mode, network.Channel));
            Assert.Contains("[pick: WPA2/WPA3-Personal]", phone.Phone.ScreenText);
        }

        [Fact]
        public void The_connected_devices_are_listed_and_refresh()
        {
            using var phone = OpenRouter();
            phone.Tap("View Connected Devices");
            phone.LineOf("janes-laptop");
            phone.LineOf("smart-tv");
            // Counts successful host-list loads for router 7001 in the server log; one refresh
            // must add exactly one.
            Func<int> loads = () => _server.Log.Count(line => line.Contains("GET /acme/api/myrouter/devices/7001/LANHosts -> 200"));
            var before = loads();

            phone.Tap("[toolbar Refresh]");
            phone.LineOf("smart-tv");
            Assert.Equal(before + 1, loads());
        }

        [Fact]
        public void LAN_settings_changed_and_saved_are_read_back_and_an_address_that_is_not_an_IP_is_refused()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage Local Network Settings");
            phone.WaitFor<LANSettingsPage>();

            // 'router' is not an IP address, so the format message shows and save is disabled.
            phone.Type("Router IP", "router");
            phone.LineOf("Must have an IP Address of the format 123.4.56.789");
            Assert.Contains("[Save Changes] (disabled)", phone.Phone.ScreenText);

            // Unchecks the checkbox, which the saved page must then show as '[ ]'.
            phone.Tap("[x]");
            phone.Type("DHCP Start", "10.0.0.100");
            phone.Type("DHCP End", "10.0.0.150");
            phone.Type("Router IP", "10.0.0.1");
            phone.Type("Subnet Mask", "255.255.0.0");
            // The DNS servers are a comma-separated list, read back as typed.
            phone.Type("DNS Server(s)", "9.9.9.9,1.1.1.1");
            Save(phone);

            var screen = phone.Phone.ScreenText;
            foreach (var shown in new[] { "[ ]", "[10.0.0.100_]", "[10.0.0.150_]", "[10.0.0.1_]", "[255.255.0.0_]", "[9.9.9.9,1.1.1.1_]" })
                Assert.Contains(shown, screen);
        }

        [Fact]
        public void A_restriction_added_on_its_page_stays_the_seeded_one_deleted_goes_and_the_list_is_saved()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage Time of Day Restrictions");
            phone.WaitFor<IPRestrictionsPage>();
            phone.Tap("[toolbar Add]");
            phone.WaitFor<AddIPAccessRestrictionPage>();

            // Four hex characters are short of the twelve a MAC address needs.
            phone.Type("MAC Address", "12:34");
            phone.LineOf("Must have a 12 character hexadecimal MAC Address.");
            phone.Type("MAC Address", "aabbccddeeff");
            // Both time pickers start at 00:00: the first becomes 18:00, then the one still at
            // 00:00 becomes 07:00, which puts the end before the start. The one now at 07:00 is
            // then set to 22:00, and the saved list shows this as 06:00 PM to 10:00 PM.
            phone.Run($"type {phone.LineOf("[time 00:00]")} 18:00");
            phone.Run($"type {phone.LineOf("[time 00:00]")} 07:00");
            phone.LineOf("Start must be before End.");
            Assert.Contains("[Add Restriction] (disabled)", phone.Phone.ScreenText);
            phone.Run($"type {phone.LineOf("[time 07:00]")} 22:00");
            phone.Tap("Saturday");
            phone.Tap("[Add Restriction]");

            phone.WaitFor<IPRestrictionsPage>();
            // The typed MAC address is shown with colons between byte pairs.
            phone.LineOf("[aa:bb:cc:dd:ee:ff_]");
            // The icon deletes the seeded restriction, whose address must be gone before saving.
            phone.Tap("[icon]");
            Assert.DoesNotContain("A1:B2:C3:D4:E5:F6", phone.Run("show"));
            Save(phone);

            var screen = phone.Phone.ScreenText;
            Assert.Contains("[aa:bb:cc:dd:ee:ff_]", screen);
            Assert.Contains("[06:00 PM_]", screen);
            Assert.Contains("[10:00 PM_]", screen);
            Assert.DoesNotContain("A1:B2:C3:D4:E5:F6", screen);
        }

        [Fact]
        public void A_reservation_added_on_its_page_stays_the_seeded_one_deleted_goes_and_the_list_is_saved()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage DHCP Reservations");
            phone.Tap("[toolbar Add]");
            // 'G' is not hexadecimal, so this twelve-character value is refused.
            phone.Type("MAC Address", "00112233445G");
            phone.LineOf("Must have a 12 character hexadecimal MAC Address.");
            phone.Type("MAC Address", "001122aabbcc");
            phone.Type("IP Address", "192.168.1.77");
            phone.Tap("[Add]");

            phone.LineOf("[00:11:22:aa:bb:cc_]");
            // Deletes the seeded reservation for 00:11:22:33:44:55 before saving.
            phone.Tap("[icon]");
            Save(phone);

            var screen = phone.Phone.ScreenText;
            Assert.Contains("[00:11:22:aa:bb:cc_]", screen);
            Assert.Contains("[192.168.1.77_]", screen);
            Assert.DoesNotContain("00:11:22:33:44:55", screen);
        }

        [Fact]
        public void A_port_forward_added_on_its_page_stays_the_seeded_one_deleted_goes_and_the_list_is_saved()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage Port Forwarding");
            phone.Tap("[toolbar Add]");
            // Picking Minecraft fills the internal port 25565, and the external port is then set
            // separately.
            phone.Run($"pick {phone.LineOf("Application") + 1} Minecraft");
            phone.LineOf("[25565_]");
            // 70000 is above the allowed 0-65535 range.
            phone.Type("External Port", "70000");
            phone.LineOf("Range: 0-65535");
            Assert.Contains("[Add New Port Forward] (disabled)", phone.Phone.ScreenText);
            phone.Type("External Port", "25566");
            phone.Type("Internal IP Address", "192.168.1.60");
            phone.Tap("UDP");
            phone.Tap("Enabled");
            phone.Tap("[Add New Port Forward]");

            phone.LineOf("[25566_]");
            phone.Tap("[icon]");
            Save(phone);

            var screen = phone.Phone.ScreenText;
            // After saving, the new forward shows as enabled and UDP, with external port 25566,
            // internal port 25565 and its IP; the seeded forward on port 8080 is gone.
            foreach (var shown in new[] { "[x]", "(o) UDP", "[25566_]", "[25565_]", "[192.168.1.60_]" })
                Assert.Contains(shown, screen);
            Assert.DoesNotContain("[8080_]", screen);
        }

        // ---- the rules and error paths these jobs rest on ----

        [Fact]
        public void An_address_the_app_takes_but_the_router_refuses_shows_the_servers_message_and_keeps_the_settings()
        {
            using var phone = OpenRouter();
            phone.Tap("Manage Local Network Settings");
            // The app accepts this address but the server answers 400; its message shows in an
            // alert, and once the alert is dismissed the typed value is still in the field.
            phone.Type("Router IP", "192.168.1.300");
            phone.Tap("[Save Changes]");
            Assert.Contains("-- alert: Request Failed: The LAN settings are not valid.", phone.Run("show"));
            Assert.Contains("[192.168.1.300_]", phone.Run("answer OK"));
            Assert.Contains(_server.Log, line => line.Contains("POST /acme/api/myrouter/devices/7001 -> 400"));
        }

        [Fact]
        public void A_cancelled_reboot_sends_nothing()
        {
            using var phone = OpenRouter();
            // Reboot requests in the log are counted before the tap, so the cancel can be shown to
            // add none.
            var reboots = _server.Log.Count(line => line.Contains("/reboot"));
            phone.Tap("[icon]");
            phone.Tap("[CANCEL]");
            phone.LineOf("View Connected Devices");
            Assert.Equal(reboots, _server.Log.Count(line => line.Contains("/reboot")));
        }

        [Fact]
        public void A_wireless_password_is_needed_only_where_the_mode_asks_for_one_and_channel_0_is_Auto()
        {
            var open = new WirelessProfile { ID = 0, Name = "Open", RequiresSSID = true };
            var wpa = new WirelessProfile { ID = 1, Name = "WPA2", RequiresPassword = true, RequiresSSID = true };
            // Mode 1 selects the WPA2 profile, which needs a password, so the empty password gives
            // exactly one error.
            using var network = new NetworkWrapper(new WirelessNetwork { SSID = "Home", Password = "", Mode = 1, Modes = new() { open, wpa }, AvailableChannels = new() { 0, 6 } });
            Assert.Equal("A password is required.", network.Password.Data.GetErrors(null)?.Cast<string>().Single());

            // The open profile needs no password, so the errors clear; an SSID of a single space
            // still counts as an error.
            network.Mode.Data.Value = open;
            Assert.False(network.HasErrors.Value);
            network.SSID.Data.Value = " ";
            Assert.True(network.HasErrors.Value);
            // Channel 0 is listed as Auto, and the selected channel is one of the listed ones.
            Assert.Equal(new[] { "Auto", "6" }, network.AvailableChannels.Select(c => c.Name));
            Assert.Contains(network.Channel.Data.Value, network.AvailableChannels);
        }

        [Fact]
        public void A_restriction_needs_its_start_strictly_before_its_end_and_goes_to_the_server_without_colons()
        {
            // A start equal to the end, 9:00 to 9:00, is an error; an end of 17:00 clears it.
            using var restriction = new IPRestrictionWrapper(new IPAccessRestriction { MACAddress = "A1B2C3D4E5F6", StartTime = TimeSpan.FromHours(9), EndTime = TimeSpan.FromHours(9) });
            Assert.True(restriction.HasErrors.Value);
            restriction.EndTime.Data.Value = TimeSpan.FromHours(17);
            Assert.False(restriction.HasErrors.Value);
            // The MAC address goes back to the model without colons.
            Assert.Equal("A1B2C3D4E5F6", restriction.ToRestriction().MACAddress);
        }
    }
}
