/*
 * Covers the usage, directory search and trouble ticket pages for Jane Doe at Acme. Each test
 * signs in, opens a flyout item and reads the screen, the page's view model or the server log. The
 * directory and ticket tests use the class-shared server, while the usage test makes its own. An
 * optional TextWriter passed through Open captures what the phone reports opening, such as dialer
 * and map links.
 */
using System.IO;
using System.Linq;
using eBill.Forms.DirectorySearch;
using eBill.Forms.TroubleTickets;
using eBill.Forms.Usage;
using eBill.Tests.Support;
using eBill.ViewModels.DirectorySearch;
using eBill.ViewModels.TroubleTickets;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>Usage, directory search and trouble tickets: Jane Doe (account 1001) at Acme.</summary>
    [Collection("Xamarin.Forms")]
    public class ServiceTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public ServiceTests(CompanyServer server) => _server = server;

        /// <summary>Signs in as Jane Doe and opens the flyout's menu item.</summary>
        TestPhone Open(string menuItem, TextWriter output = null)
        {
            // The writer stays null unless a test wants the phone's output.
            var phone = TestPhone.SignedIn(_server, output: output);
            phone.Open(menuItem);
            return phone;
        }

        [Fact]
        public void The_usage_page_shows_the_accounts_usage_summary_from_the_server_and_follows_an_account_switch()
        {
            // Runs on its own server, disposed at the end, rather than on the class fixture used
            // by the other tests.
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Usage");
            phone.WaitFor<UsagePage>();
            // The page is a web view loading the usage summary from the server's base URL.
            phone.LineOf($"[web {server.Url}acme/api/v2/usage/summary] loaded - Usage summary");
            phone.LineOf("Jane Doe · account 100-1001");
            phone.LineOf("(555) 123-4567 | Long distance minutes | 132 min | 6.60");

            // An account linked and switched to gives a new token: the page loads again with it.
            phone.AddAccount("Jane Doe", "50301", "42.17");
            phone.WaitFor<UsagePage>();
            phone.Open("Jane Doe");
            // Selecting Pat Lee switches the account; going back, the page shows account
            // 100-1003's usage.
            phone.Tap("( ) Pat Lee");
            phone.LineOf("Pat Lee >");
            phone.Run("back");
            phone.LineOf("Pat Lee · account 100-1003");
            phone.LineOf("(555) 333-0101 | Local calls | 48 calls | 0.00");
        }

        [Fact]
        public void A_directory_search_lists_listings_with_their_sub_listings_and_opens_the_dialer_and_the_map()
        {
            // Collects the phone's output so the dialer and map links can be checked.
            var said = new StringWriter();
            using var phone = Open("Directory", said);
            phone.WaitFor<DirectorySearchPage>();
            // The city picker offers All Cities followed by the directory's cities.
            phone.LineOf("(All Cities | Shelbyville | Springfield)");

            phone.Type("Last/Business Name", "Acme");
            phone.Pick("All Categories", "Business");
            phone.Pick("All Cities", "Springfield");
            phone.Tap("[Search]");
            // Sub-listings follow their parent listing on the screen.
            Assert.True(phone.LineOf("Acme Hardware") < phone.LineOf("Paint Department"));
            Assert.True(phone.LineOf("Paint Department") < phone.LineOf("Garden Center"));
            // The request carries the search mode, name and city, with an empty first name.
            Assert.Contains(_server.Log, line => line.Contains("SearchMode=Business&LastName=Acme&FirstName=&City=Springfield"));

            phone.Tap("[\uf095]");
            phone.Tap("[\uf3c5]");
            Assert.Contains("-> opens tel:(555) 300-4000", said.ToString());
            Assert.Contains("-> opens geo:0,0?q=400+MARKET+ST", said.ToString());
        }

        [Fact]
        public void A_directory_search_needs_two_letters_offers_each_category_once_and_is_narrowed_by_first_name_and_filter()
        {
            using var phone = Open("Directory");
            var page = phone.WaitFor<DirectorySearchPage>();
            var vm = phone.Phone.OnUi(() => (DirectorySearchViewModel)page.BindingContext);
            // Read on the UI thread: All Categories comes first, and the four entries have no
            // repeats.
            var categories = phone.Phone.OnUi(() => vm.Category.Source.Value.Select(c => c.FormattedType).ToList());
            Assert.Equal("All Categories", categories[0]);
            Assert.Equal(4, categories.Distinct().Count());
            Assert.Equal(4, categories.Count);

            // One letter shows the two-letter message and leaves the search command unable to run.
            phone.Type("Last/Business Name", "D");
            phone.LineOf("2 letters required in Last/Business Name");
            Assert.False(phone.Phone.OnUi(() => vm.SearchCommand.CanExecute()));

            phone.Type("Last/Business Name", "Doe");
            phone.Tap("[Search]");
            Assert.True(phone.LineOf("Doe, Jane") < phone.LineOf("Doe, John"));
            // The filter narrows the shown results to John; typing nothing into it clears it
            // again.
            phone.Run($"type {phone.LineOf("[Filter...")} john");
            phone.LineOf("Doe, John");
            Assert.DoesNotContain("Doe, Jane", phone.Phone.ScreenText);

            phone.Run($"type {phone.LineOf("[Filter...")} ");
            phone.Tap("[icon]");
            // A first name of 'Ja' narrows the next search so only Jane comes back.
            phone.Type("First Name", "Ja");
            phone.Tap("[Search]");
            phone.LineOf("Doe, Jane");
            Assert.DoesNotContain("Doe, John", phone.Phone.ScreenText);
        }

        [Fact]
        public void A_ticket_for_two_services_is_submitted_and_listed_before_the_earlier_ones()
        {
            using var phone = Open("Trouble Tickets");
            var page = phone.WaitFor<SubmitTroubleTicketPage>();
            phone.LineOf("Fiber Internet 100 Mbps");
            phone.LineOf("[Jane Doe_]");
            // Every service is selected through the page's command on the UI thread, giving a
            // ticket for both services.
            phone.Phone.OnUi(() =>
            {
                foreach (var service in ((SubmitTroubleTicketViewModel)page.BindingContext).Services.Value)
                    page.SelectedTroubleTicketServiceCommand.Execute(service);
            });
            phone.Type("Contact Phone", "5553334444");
            phone.Type("Problem Description", "Line is noisy at night");
            phone.Tap("[Submit Ticket]");
            phone.Tap("Ticket submitted.");

            phone.Tap("Submitted Tickets");
            phone.WaitFor<TroubleTicketListPage>();
            // The new ticket leads the list, ahead of the earlier ones in their order.
            var added = phone.LineOf("(555) 123-4567, Fiber Internet 100 Mbps: Line is noisy at night (contact Jane Doe, (555) 333-4444)");
            Assert.True(added < phone.LineOf("Internet slow in the evening"));
            Assert.True(phone.LineOf("Internet slow in the evening") < phone.LineOf("No dial tone"));
        }

        [Fact]
        public void A_ticket_needs_a_ten_digit_phone_notes_of_at_most_500_characters_and_a_service()
        {
            using var phone = Open("Trouble Tickets");
            phone.WaitFor<SubmitTroubleTicketPage>();
            phone.LineOf("Fiber Internet 100 Mbps");

            phone.Type("Contact Phone", "5551234");
            phone.LineOf("Please provide a number for us to reach you.");
            phone.Type("Contact Phone", "5553334444");
            // 501 characters is one past the 500-character limit.
            phone.Type("Problem Description", new string('x', 501));
            phone.LineOf("Max character length is 500.");
            phone.LineOf("[Submit Ticket] (disabled)");

            phone.Type("Problem Description", "No dial tone");
            phone.Tap("[Submit Ticket]");
            // The server answers 400 to this submit, which the app shows as a failure alert.
            Assert.Contains("-- alert: Request Failed: Failed to submit trouble ticket. Please try again.", phone.Run("show"));
            Assert.Contains(_server.Log, line => line.Contains("POST /acme/api/v2/troubletickets/Submit -> 400"));
        }
    }
}
