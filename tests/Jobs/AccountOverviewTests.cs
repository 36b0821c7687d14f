/*
 * Covers what a signed-in customer sees of their accounts: the dashboard, the prepaid dashboard
 * and its buttons, the invoice list and its PDFs, invoice delivery preferences and notices. Tests
 * that change server state start their own CompanyServer, and the rest share the class fixture.
 * Call talks to the company's API directly over HTTP to change or read state behind the phone's
 * back. The last test drives NoticeManager on an in-memory SQLite store with no phone at all.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using eBill.Forms.AutoPay;
using eBill.Forms.Invoices;
using eBill.Forms.Notices;
using eBill.Forms.Payments;
using eBill.Forms.Prepaid;
using eBill.Models;
using eBill.Models.Account;
using eBill.Tests.Support;
using eBill.ViewModels.Notices;
using Newtonsoft.Json.Linq;
using SQLite;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>The dashboard, bills, paper or e-mail bills and notices: Jane Doe at Acme (accounts 1001 and 1002).</summary>
    [Collection("Xamarin.Forms")]
    public class AccountOverviewTests : IClassFixture<CompanyServer>
    {
        /// <summary>
        /// Dates on screen are compared in US short form, so the expected due date is formatted
        /// with this culture whatever the machine's culture is.
        /// </summary>
        static readonly CultureInfo US = new CultureInfo("en-US");
        readonly CompanyServer _server;

        public AccountOverviewTests(CompanyServer server) => _server = server;

        /// <summary>The flyout's account list: picks the account, then closes the menu.</summary>
        static void SwitchTo(TestPhone phone, string account)
        {
            // The flyout opens from the account holder's name, a "( )" line is an unselected radio
            // entry, and the "account >" line shows that the switch took place.
            phone.Open("Jane Doe");
            phone.Tap("( ) " + account);
            phone.LineOf(account + " >");
            phone.Run("back");
        }

        /// <summary>A call to the company's server as Jane Doe's own login, outside the phone.</summary>
        static HttpResponseMessage Call(CompanyServer server, HttpMethod method, string path, string json = null)
        {
            // The base address ends in a slash, so relative paths such as v2/security resolve
            // under the company's api path.
            using var http = new HttpClient { BaseAddress = new Uri(server.Url, "acme/api/") };
            // Each call signs in afresh with the fixed credentials and blocks on Result; the
            // AuthKey from the reply becomes the bearer token of the real request.
            var login = http.PostAsync("v2/security", new StringContent("{\"Username\":\"jane.doe\",\"Password\":\"Password1\"}", Encoding.UTF8, "application/json")).Result;
            var token = (string)JObject.Parse(login.Content.ReadAsStringAsync().Result)["AuthKey"];
            // A null json sends no body, as in the GET calls.
            var request = new HttpRequestMessage(method, path) { Content = json == null ? null : new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return http.SendAsync(request).Result;
        }

        [Fact]
        public void The_dashboard_shows_the_account_at_a_glance_and_refresh_follows_the_server()
        {
            // This test uses a private server because it turns AutoPay off on it.
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.LineOf("Your AutoPay payment is drafted on the 15th.");
            phone.LineOf("A past-due balance of $20.00 is on this account.");
            phone.LineOf("Account: Ready");
            phone.LineOf("Current payment: $84.50");
            // The due date is ten days from today, so it is built at run time.
            phone.LineOf("Due: " + DateTime.Today.AddDays(10).ToString("d", US));
            phone.LineOf("Last payment: 11/14/2025");
            phone.LineOf("AutoPay on");
            Assert.DoesNotContain("Paperless invoices", phone.Phone.ScreenText);

            // AutoPay is disabled on the server directly; the dashboard shows the change only
            // after Refresh reloads it.
            Assert.True(Call(server, HttpMethod.Post, "v2/payment/autopay/disable", "\"\"").IsSuccessStatusCode);
            phone.Tap("[Refresh]");
            phone.LineOf("Account: Ready");
            Assert.DoesNotContain("AutoPay on", phone.Phone.ScreenText);
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void The_prepaid_dashboard_lists_its_plans_and_the_dashboard_buttons_reach_their_pages()
        {
            using var phone = TestPhone.SignedIn(_server);
            SwitchTo(phone, "Jane Doe - Prepaid Wireless");
            // Comparing line numbers checks that each plan's renewal or end line comes after the
            // plan itself.
            Assert.True(phone.LineOf("Unlimited talk and text for $35.00/mo") < phone.LineOf("Auto Renews: 02/01/2026"));
            Assert.True(phone.LineOf("5 GB data add-on for $10.00/mo") < phone.LineOf("Ends: 02/01/2026"));
            phone.LineOf("Current payment: $0.00");
            phone.LineOf("Last payment: 12/1/2025");
            phone.LineOf("Paperless invoices");
            Assert.DoesNotContain("AutoPay on", phone.Phone.ScreenText);

            phone.Tap("[Manage payments]");
            phone.WaitFor<PrepaidManagementPage>();
            phone.Open("Dashboard");
            phone.Tap("[Pay bill]");
            phone.WaitFor<BeginBillPayPage>();
            phone.Open("Dashboard");
            phone.Tap("[Set up AutoPay]");
            phone.WaitFor<ManageAutoPayPage>();
            phone.Open("Dashboard");
            phone.Tap("[Invoice preferences]");
            phone.WaitFor<InvoicePreferencesPage>();
            phone.Open("Dashboard");
            phone.Tap("[Notices]");
            phone.WaitFor<NoticesPage>();
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Only_bills_with_an_online_version_are_listed_newest_first_and_one_opens_as_the_servers_pdf()
        {
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            phone.Open("Invoices");
            phone.WaitFor<InvoicesPage>();
            Assert.True(phone.LineOf("December 2025") < phone.LineOf("November 2025"));
            // An older bill without an online version must be left out of the list.
            Assert.DoesNotContain("October 2025", phone.Phone.ScreenText);

            // Each bill opened changes the store from the request's thread; the account list must stay whole.
            phone.Tap("November 2025");
            phone.Tap("December 2025");
            var file = Path.Combine(phone.DataDir, "cache", "Invoices", "50102.pdf");
            Assert.Contains($"-> opens {file} (application/pdf)", said.ToString());
            // The cached file must match, byte for byte, what the invoice endpoint returns for the
            // same bill.
            Assert.Equal(Call(_server, HttpMethod.Get, "v3/account/invoice/50102").Content.ReadAsByteArrayAsync().Result, File.ReadAllBytes(file));

            phone.Open("Jane Doe");
            // Exactly one line may name the prepaid account, so the list was not duplicated.
            Assert.Single(phone.Phone.ScreenText.Split('\n'), line => line.Contains("Jane Doe - Prepaid Wireless"));
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Choosing_paperless_bills_shows_the_toast_and_the_server_and_the_dashboard_follow()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Tap("[Invoice preferences]");
            phone.WaitFor<InvoicePreferencesPage>();
            Assert.True(phone.LineOf("Paper bill only") < phone.LineOf("E-mail only (paperless)"));
            Assert.True(phone.LineOf("E-mail only (paperless)") < phone.LineOf("(o) Paper bill and e-mail"));

            phone.Tap("( ) E-mail only (paperless)");
            phone.Tap("[Save Changes]");
            phone.LineOf("Invoice preference updated.");
            // The account is read back from the server to confirm that the choice was saved there
            // and not only on the phone.
            var account = JObject.Parse(Call(server, HttpMethod.Get, "v3/account").Content.ReadAsStringAsync().Result);
            // Both sides are compared as integers: the enum value against the JSON number.
            Assert.Equal((int)InvoiceDeliveryMethod.WebOnly, (int)account["InvoiceDeliveryMethod"]);

            phone.Open("Dashboard");
            phone.LineOf("Paperless invoices");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_notice_is_downloaded_once_shown_and_marked_read_and_the_dashboard_mark_goes_off()
        {
            var said = new StringWriter();
            using var phone = TestPhone.SignedIn(_server, output: said);
            // The count of earlier notice downloads is taken first, because the shared fixture's
            // log already holds those of other tests.
            var downloads = _server.Log.Count(line => line.Contains("GET /acme/files/notice.pdf"));
            phone.LineOf("New notices");
            phone.Tap("[Notices]");
            phone.WaitFor<NoticesPage>();
            phone.Tap("Rate Notice");
            var file = Directory.GetFiles(Path.Combine(phone.DataDir, "cache", "Notices")).Single();
            // The cached file is named from the notice label followed by its size in bytes.
            Assert.Equal("Rate Notice" + new FileInfo(file).Length + ".pdf", Path.GetFileName(file));
            Assert.Contains($"-> opens {file} (application/pdf)", said.ToString());
            // The read mark is stored in the app's SQLite database under the notice's label.
            using (var db = new SQLiteConnection(Path.Combine(phone.DataDir, "eBillStandardDB.db3")))
                Assert.Equal("Rate Notice", db.Table<NoticeWrapper>().Single().Label);

            phone.Open("Dashboard");
            phone.LineOf("[Notices] (disabled)");
            Assert.DoesNotContain("New notices", phone.Phone.ScreenText);

            phone.Open("Notices");
            phone.Tap("Rate Notice");
            // Splitting on the open message yields one more piece than there are matches, so 2
            // means the file was opened twice.
            Assert.Equal(2, said.ToString().Split($"-> opens {file}").Length - 1);
            // Only one more download overall: the second open reuses the cached file.
            Assert.Equal(downloads + 1, _server.Log.Count(line => line.Contains("GET /acme/files/notice.pdf")));
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Preference_choices_follow_the_company_settings_and_a_refused_change_keeps_the_old_one()
        {
            // Valley sends no preference settings: the three built-in choices.
            using (var valley = new TestPhone(_server))
            {
                valley.Type("Service Address Zip Code", "12345");
                valley.Tap("[Search]");
                valley.Tap("Valley Communications");
                valley.SignIn("sam.smith");
                valley.Tap("[Invoice preferences]");
                Assert.True(valley.LineOf("Paper Bill Only") < valley.LineOf("Email Only"));
                valley.LineOf("Paper Bill and Email");
            }

            // The prepaid account may not change its preference: the server refuses and the app says so.
            using var phone = TestPhone.SignedIn(_server);
            SwitchTo(phone, "Jane Doe - Prepaid Wireless");
            phone.Tap("[Invoice preferences]");
            phone.Tap("( ) Paper bill only");
            phone.Tap("[Save Changes]");
            // The server refuses the change, so the alert must appear, and after it is dismissed
            // the dashboard still shows the old paperless choice.
            Assert.Contains("-- alert: Request Failed: Failed to update invoice preference. Please try again.", phone.Run("show"));
            phone.Run("answer OK");
            phone.Open("Dashboard");
            phone.LineOf("Paperless invoices");
        }

        [Fact]
        public void A_read_mark_holds_for_the_same_label_and_size_and_stored_marks_of_gone_notices_are_dropped()
        {
            // NoticeManager is tested directly on an in-memory database, with no phone or server.
            var db = new SQLiteAsyncConnection(":memory:");
            db.CreateTableAsync<NoticeWrapper>().Wait();
            var notices = new NoticeManager(db);
            var rates = new BillStuffer { Label = "Rates", SizeInBytes = 100 };
            // Marking a notice read stores its label together with its size.
            notices.MarkNoticeRead(new NoticeWrapper(rates, false)).Wait();

            Assert.True(notices.LoadNotices(rates).Result.Single().IsRead);
            // The same label with a different size counts as a new notice, so it loads unread.
            var changed = notices.LoadNotices(new BillStuffer { Label = "Rates", SizeInBytes = 120 }).Result;
            Assert.False(changed.Single().IsRead);
            // That load also dropped the stored mark for the old size, leaving the table empty.
            Assert.Empty(db.Table<NoticeWrapper>().ToListAsync().Result);
        }
    }
}
