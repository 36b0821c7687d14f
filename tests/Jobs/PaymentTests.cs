/*
 * Drives the payment pages on a signed-in phone: one-time payments, adding, updating and deleting
 * payment methods, AutoPay, prepaid auto renew, payment history and deposits. Every test builds
 * its own CompanyServer, most with the default data and one through StrictCompany, which edits the
 * seed data the server is built from. Many steps find a row by its masked number with LineOf and
 * tap a line a fixed offset below it, so the tests depend on the layout of each list entry.
 */
using System.Linq;
using System.Threading;
using eBill.Forms.Payments;
using eBill.Tests.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>Payments, payment methods and AutoPay: each test has its own server, as the jobs change what it keeps.</summary>
    [Collection("Xamarin.Forms")]
    public class PaymentTests
    {
        [Fact]
        public void A_customer_pays_a_typed_amount_after_accepting_the_terms()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Make a Payment");
            phone.LineOf("Past Due: $20.00");
            phone.Tap("Pay another amount");
            phone.Pick("[pick: ]", "Visa **** 1111");
            // An amount of zero must leave the pay button disabled.
            phone.Type("Payment Amount", "0");
            Assert.Contains("[Pay Bill] (disabled)", phone.Phone.ScreenText);
            // The third decimal is cut off: 25.129 is paid as $25.12, and the new balance is 84.50
            // - 25.12 = 59.38.
            phone.Type("Payment Amount", "25.129");
            phone.Tap("[Pay Bill]");

            phone.WaitFor<SubmitPaymentPage>();
            phone.LineOf("Payment Amount: $25.12");
            phone.LineOf("New Balance: $59.38");
            phone.LineOf("By submitting, you authorize Acme Telephone Cooperative");
            // Submitting before the terms box is ticked fails with an alert.
            Assert.Contains("Could not submit payment", phone.Tap("[Submit Payment]"));
            phone.Run("answer OK");
            // "[ ]" is the unticked terms box.
            phone.Tap("[ ]");
            phone.Tap("[Submit Payment]");
            phone.Tap("Payment submitted.");
            // The server's log confirms the one-time payment of 25.12 for account 1001 with the
            // chosen card.
            Assert.Contains(server.Log, line => line.Contains("OneTime accepted for account 1001: 25.12 by Visa ending in 1111 (review snapshot"));

            phone.LineOf("Remaining Due: $59.38");
            phone.Open("Dashboard");
            phone.LineOf("Current payment: $59.38");
            phone.Open("Payment History");
            // In the history, the new payment's amount sits two lines below its pending marker.
            Assert.Equal(phone.LineOf("- Pending") + 2, phone.LineOf("25.12"));
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_customer_adds_a_card_and_a_bank_account_updates_the_card_and_deletes_a_method()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Make a Payment");
            phone.Tap("[Manage Payment Methods]");
            phone.WaitFor<ManagePaymentMethodsPage>();

            phone.Tap("[toolbar Add Payment Method]");
            phone.LineOf("Add a card");
            // These card fields are shared by both submits; only the card number changes.
            const string card = "NameOnCard=\"Jane Doe\" ExpireMonth=08 ExpireYear=2029 CVV=123 StreetAddress=\"1 Main St\" ZipCode=12345";
            // The card form is a web view, so submit posts the fields into the line LineOf finds;
            // the first number is refused by the app's check.
            Assert.Contains("The card number is not valid.", phone.Run($"submit {phone.LineOf("[web ")} CardNumber=4111111111111112 {card}"));
            phone.Run("answer OK");
            // The second number is accepted, and month 08 with year 2029 comes back as the expiry
            // line.
            phone.Run($"submit {phone.LineOf("[web ")} CardNumber=5555555555554444 {card}");
            phone.Tap("Payment method added.");
            phone.LineOf("Expires August 2029");

            phone.Tap("[toolbar Add Payment Method]");
            phone.Tap("[Bank Account]");
            phone.Type("Account Holder", "Jane Doe");
            phone.Type("Account Number", "55501234");
            phone.Type("Routing Number", "02100002");
            phone.Tap("Savings");
            // An eight-digit routing number shows the message and keeps the add button disabled
            // until nine digits are typed.
            phone.LineOf("Must have a nine digit routing number.");
            Assert.Contains("[Add Account] (disabled)", phone.Phone.ScreenText);
            phone.Type("Routing Number", "021000021");
            phone.Tap("[Add Account]");
            phone.Tap("Payment method added.");
            // The bank's name is shown for the accepted routing number.
            phone.LineOf("JPMorgan Chase Bank");

            // The card's edit control sits two lines below its masked number.
            phone.Run($"tap {phone.LineOf("**** **** **** 1111") + 2}");
            phone.WaitFor<UpdateCreditCardPage>();
            phone.Type("Name on Card", "Jane Q Doe");
            phone.Pick("[pick: 12 - Dec]", "06 - Jun");
            phone.Pick("[pick: 2030]", "2031");
            phone.Type("Address", "742 Evergreen Terrace");
            phone.Type("Zip Code", "54321");
            phone.Type("CVV", "987");
            phone.Tap("[Update Card]");
            phone.Tap("Card successfully updated.");
            phone.LineOf("Expires June 2031");
            // Reopening the card shows the saved name, address and zip code.
            phone.Run($"tap {phone.LineOf("**** **** **** 1111") + 2}");
            phone.LineOf("[Jane Q Doe_]");
            phone.LineOf("[742 Evergreen Terrace_]");
            phone.LineOf("[54321_]");
            phone.Run("back");

            // The delete control sits one line below the account's masked number.
            phone.Run($"tap {phone.LineOf("**** **** **** 6789") + 1}");
            phone.Tap("[DELETE]");
            phone.Tap("Payment method removed.");
            phone.LineOf("**** **** **** 1234");
            Assert.DoesNotContain("6789", phone.Phone.ScreenText);
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_customer_moves_autopay_to_the_bank_account_and_turns_it_off()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Auto Pay");
            // The picker shows the current day and its choices; with the card selected, the days
            // run from 1 to 25.
            phone.LineOf("[pick: 15] (1 | 5 | 10 | 15 | 20 | 25)");
            phone.Tap("[Use For Auto Pay]");
            // Resubmitting the method and day already enrolled is refused with a notice.
            phone.LineOf("You are already enrolled in Auto Pay with this information.");
            phone.Tap("[OK]");

            phone.Pick("[pick: Visa **** 1111]", "Checking **** 6789");
            // With the checking account chosen, the day list ends at 20.
            phone.Pick("[pick: 15] (1 | 5 | 10 | 15 | 20)", "20");
            phone.Tap("[Use For Auto Pay]");
            phone.WaitFor<SubmitPaymentPage>();
            // A method change goes through the same submit page, with the terms box to tick.
            phone.LineOf("AutoPay runs on the 20th day of each month.");
            phone.Tap("[ ]");
            phone.Tap("[Submit Payment]");
            phone.Tap("Auto pay enabled.");
            phone.LineOf("[pick: 20]");
            phone.LineOf("[pick: Checking **** 6789]");

            phone.Tap("[Disable Auto Pay]");
            phone.Tap("[TURN OFF]");
            phone.Tap("Auto pay disabled.");
            phone.LineOf("[Use For Auto Pay] (disabled)");
            Assert.DoesNotContain("[Disable Auto Pay]", phone.Phone.ScreenText);
        }

        [Fact]
        public void A_prepaid_customer_changes_the_auto_renew_method()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Jane Doe");
            phone.Tap("Jane Doe - Prepaid Wireless");
            phone.Tap("Prepaid Management");
            // The current method is shown on the line right after its label, both before and after
            // the change.
            Assert.Equal(phone.LineOf("Current Auto Renew Method:") + 1, phone.LineOf("Discover **** 1117"));

            phone.Pick("[pick: Discover **** 1117]", "Savings **** 4321");
            phone.Tap("[Use For Auto Renew]");
            phone.WaitFor<SubmitPaymentPage>();
            phone.LineOf("Account: 100-1002");
            phone.Tap("[ ]");
            phone.Tap("[Submit Payment]");
            phone.Tap("Auto Renew method changed.");
            Assert.Equal(phone.LineOf("Current Auto Renew Method:") + 1, phone.LineOf("Savings **** 4321"));
        }

        [Fact]
        public void Payment_history_lists_past_payments_and_filters_them()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Payment History");
            phone.LineOf("November 14, 2025");
            phone.LineOf("Check");
            phone.Run($"type {phone.LineOf("[Filter...: _]")} visa");
            phone.LineOf("[Filter...: visa_]");
            Assert.Contains("Visa ending in 1111", phone.Phone.ScreenText);
            Assert.DoesNotContain("Check", phone.Phone.ScreenText);
        }

        [Fact]
        public void Deposits_are_listed_and_refreshed()
        {
            using var server = new CompanyServer();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Deposits");
            phone.LineOf("Equipment deposit (router)");
            // The pause lets the page's first load reach the server log before it is counted, so
            // the refresh is measured on its own.
            Thread.Sleep(500);
            var loads = Loads(server);
            phone.Tap("[pull to refresh]");
            // The refresh must add exactly one deposits request within 5 seconds.
            Assert.True(SpinWait.SpinUntil(() => Loads(server) == loads + 1, 5000));
            phone.LineOf("Equipment deposit (router)");
        }

        /// <summary>
        /// Counts the server's logged GET requests for deposits.
        /// </summary>
        static int Loads(CompanyServer server) => server.Log.Count(line => line.Contains("GET /acme/api/v2/deposits"));

        /// <summary> A company that forbids removing the AutoPay method; an expired card is saved. </summary>
        static CompanyServer StrictCompany() => CompanyServer.WithSeed(seed =>
        {
            // Only account 1001 is changed: its methods may no longer drop AutoPay, and a copy of
            // its first card is added with its own ID, last digits 0005, a past expiry date and no
            // AutoPay enrollment.
            var methods = seed["Accounts"].First(a => (int)a["AccountID"] == 1001)["PaymentMethods"];
            methods["AllowAutopayCancellation"] = false;
            var expired = (JObject)methods["CreditCards"][0].DeepClone();
            expired["CreditCardID"] = "cc-old";
            expired["LastFourCardNumber"] = "0005";
            expired["ExpireDate"] = "2020-01-31T00:00:00";
            expired["EnrolledInAutoPay"] = false;
            ((JArray)methods["CreditCards"]).Add(expired);
        });

        [Fact]
        public void Company_rules_keep_expired_cards_out_of_payments_and_the_autopay_method_saved()
        {
            using var server = StrictCompany();
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Make a Payment");
            // The payment picker lists only the two valid methods; the expired card is not
            // offered.
            phone.LineOf("(Checking **** 6789 | Visa **** 1111)");
            Assert.DoesNotContain("0005", phone.Phone.ScreenText);

            phone.Tap("[Manage Payment Methods]");
            phone.LineOf("**** **** **** 0005");
            // Deleting the AutoPay card is refused in the app, and no DELETE request reaches the
            // server.
            phone.Run($"tap {phone.LineOf("**** **** **** 1111") + 1}");
            phone.LineOf("This payment method cannot be removed as it is enrolled in automatic payments.");
            phone.Tap("[OK]");
            Assert.DoesNotContain(server.Log, line => line.Contains("DELETE"));

            // The expired card is renewed; its year is not among the years offered.
            phone.Run($"tap {phone.LineOf("**** **** **** 0005") + 2}");
            phone.WaitFor<UpdateCreditCardPage>();
            phone.Pick("[pick: ]", "2030");
            phone.Pick("[pick: 01 - Jan]", "06 - Jun");
            phone.Type("CVV", "321");
            phone.Tap("[Update Card]");
            phone.Tap("Card successfully updated.");
            // The renewed expiry, month 06 with year 2030, shows on the card's line.
            phone.LineOf("Expires June 2030");

            phone.Open("Auto Pay");
            phone.LineOf("[Use For Auto Pay]");
            Assert.DoesNotContain("[Disable Auto Pay]", phone.Phone.ScreenText);
        }
    }
}
