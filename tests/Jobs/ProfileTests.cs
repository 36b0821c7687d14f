/*
 * Drives the signed-in app through its profile pages against a class-shared CompanyServer:
 * contacts, e-mail addresses and username, password and security question, and the forced password
 * or question change that some logins get before the dashboard. Each test acts on the rendered
 * screen through TestPhone, checks the app's store, the phone's stored files or the resulting
 * screen, and ends by asserting that no crash was recorded. Private helpers sign in and open a
 * menu item, fill an address, run the forced login, read the current token from the store, and
 * poll the screen until text disappears or an alert shows, failing after 30 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using eBill.Forms;
using eBill.Forms.Contacts;
using eBill.Forms.Dashboard;
using eBill.Forms.Initialization;
using eBill.Forms.Login;
using eBill.Forms.Security;
using eBill.Tests.Support;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>Contacts, e-mail addresses, password and security question.</summary>
    [Collection("Xamarin.Forms")]
    public class ProfileTests : IClassFixture<CompanyServer>
    {
        /// <summary>
        /// Given by xUnit's class fixture, so every test in this class runs against the same server
        /// instance; the Xamarin.Forms collection keeps these tests from running in parallel with
        /// the other classes in that collection.
        /// </summary>
        readonly CompanyServer _server;

        public ProfileTests(CompanyServer server) => _server = server;

        [Fact]
        public void A_customer_adds_a_contact_edits_it_and_deletes_it()
        {
            // The three seeded phone lines are checked before the toolbar is tapped.
            using var phone = SignedIn("jane.doe", "Password1", "Contact Information");
            phone.LineOf("Mobile: (555) 123-4567");
            phone.LineOf("Home: (555) 123-4568");
            phone.LineOf("Work: (555) 987-6543");

            phone.Tap("[toolbar Add Contact]");
            phone.Pick("(Authorized User | Billing)", "Authorized User");
            phone.Type("First Name", "Mary");
            phone.Type("Last Name", "Major");
            phone.Type("Primary Phone", "5554443333");
            // A picker sits on the line below its label, so the label's line number plus one
            // addresses it; the same pattern picks Primary Phone Type, Security Question and State
            // later.
            phone.Run($"pick {phone.LineOf("Secondary Phone Type") + 1} Home");
            phone.Type("Secondary Phone", "5554442222");
            phone.Type("Email", "mary@example.com");
            FillAddress(phone, "742 Evergreen Terrace", "12345");
            phone.Tap("Web User Active");
            phone.Type("Web Username", "mary.major");
            phone.Type("Web Password", "Secret123");
            phone.Tap("[Save Contact]");
            // The server corrects the address: the entered one is kept by choice.
            phone.WaitFor<ChooseContactAddressPopup>();
            // Tapping the corrected address and then the entered one leaves the entered one
            // chosen, so the list afterwards shows 'Springfield, IL 12345' as typed.
            phone.Tap("742 EVERGREEN TER");
            phone.Tap("742 Evergreen Terrace");
            phone.Tap("[OK]");
            phone.LineOf("Contact saved.");
            phone.WaitFor<ManageContactInfoPage>();
            phone.LineOf("- Mary Major");
            phone.LineOf("Springfield, IL 12345");
            phone.LineOf("Home: (555) 444-2222");

            phone.Tap("Mary Major");
            phone.WaitFor<UpsertContactPage>();
            // The edit page opens filled from the saved contact, including its web username field.
            phone.LineOf("[mary.major_]");
            // Changing the primary phone type to Work is the edit, checked afterwards by the
            // 'Work: (555) 444-3333' line.
            phone.Run($"pick {phone.LineOf("Primary Phone Type") + 1} Work");
            phone.Tap("[Save Contact]");
            phone.WaitFor<ChooseContactAddressPopup>();
            // This time only the corrected address is chosen, so the saved contact shows the
            // server's uppercase form with a nine-digit ZIP, 'SPRINGFIELD, IL 12345-0742'.
            phone.Tap("742 EVERGREEN TER");
            phone.Tap("[OK]");
            phone.LineOf("Contact saved.");
            phone.LineOf("SPRINGFIELD, IL 12345-0742");
            phone.LineOf("Work: (555) 444-3333");

            phone.Tap("Mary Major");
            phone.Tap("[Delete Contact]");
            phone.Tap("[DELETE]");
            phone.LineOf("Selected contact deleted.");
            phone.WaitFor<ManageContactInfoPage>();
            // Deletion is checked by polling until the name leaves the screen rather than by a
            // single read.
            WaitGone(phone, "Mary Major");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_customer_adds_and_deletes_secondary_emails_and_changes_the_primary_one()
        {
            using var phone = SignedIn("jane.doe", "Password1", "Email and Username");
            // An incomplete address shows the validation message and keeps Add Email disabled
            // before the valid one is typed.
            phone.Type("Email", "jane.home@");
            phone.LineOf("Must have a valid email address");
            phone.LineOf("[Add Email] (disabled)");
            phone.Type("Email", "jane.home@example.com");
            phone.Tap("[Add Email]");
            phone.LineOf("Secondary email added.");
            phone.LineOf("jane.home@example.com");

            // The line just above an address is tapped to start that address's deletion, which
            // then asks for confirmation.
            phone.Run($"tap {phone.LineOf("jane.work@example.com") - 1}");
            phone.LineOf("Are you sure you want to delete jane.work@example.com?");
            phone.Tap("[DELETE]");
            WaitGone(phone, "jane.work@example.com");

            // The Username field edits the primary email: an incomplete value disables the update
            // button, and a full address is accepted and reported as the primary email.
            phone.Type("Username", "jane@");
            phone.LineOf("[Update Username] (disabled)");
            phone.Type("Username", "jane.doe@example.org");
            phone.Tap("[Update Username]");
            phone.LineOf("Primary email updated.");

            // Opened again, the page shows what the server now holds.
            phone.Restart();
            // After the restart the dashboard appears without a new sign-in, and the reopened page
            // must show the new username and the secondary email that was kept.
            phone.WaitFor<DashboardPage>();
            phone.Open("Email and Username");
            phone.LineOf("[jane.doe@example.org_]");
            phone.LineOf("jane.home@example.com");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_customer_changes_the_password_and_the_security_question()
        {
            using var phone = SignedIn("john.doe", "Password2", "Password and Security");
            phone.Type("Current Password", "Password2");
            phone.Type("New Password", "Password22");
            // A mismatching confirmation comes first, to see the message and the disabled button.
            phone.Type("Confirm Password", "Password23");
            phone.LineOf("Must have matching passwords.");
            phone.LineOf("[Update Password] (disabled)");
            phone.Type("Confirm Password", "Password22");
            // The token is read before the update so the test can show that the password change
            // replaced it.
            var oldToken = Token();
            phone.Tap("[Update Password]");
            phone.LineOf("Password changed.");
            Assert.NotEqual(oldToken, Token());
            // The new token must also be the value stored under LoginToken in the phone's
            // secure-storage.json.
            Assert.Equal(Token(), (string)JObject.Parse(File.ReadAllText(Path.Combine(phone.DataDir, "secure-storage.json")))["LoginToken"]);

            phone.Run($"pick {phone.LineOf("Security Question") + 1} What is your favorite book?");
            phone.Type("Security Answer", "Dune");
            phone.Tap("[Change Security Question]");
            phone.LineOf("Security question updated.");

            // Signing out and back in with the old password must fail, showing that the server
            // took the change.
            phone.Open("Sign Out");
            phone.WaitFor<LoginPage>();
            phone.Type("Username", "john.doe");
            phone.Type("Password", "Password2");
            phone.Tap("[Login]");
            Assert.Contains("The username or password is incorrect.", phone.Run("show"));
            // Dismisses the error alert before signing in with the new password.
            phone.Run("answer OK");
            phone.SignIn("john.doe", "Password22");
            // After the new sign-in, the question picked above must be held in the app state with
            // question id 3.
            Assert.Equal(3, App.Store.State.FirstAsync().Wait().UserInfoState.SecurityQuestion.QuestionId);
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_login_the_server_holds_back_changes_its_password_or_question_first_then_gets_the_dashboard()
        {
            using (var phone = new TestPhone(_server))
            {
                Forced(phone, "reset.me", "Temporary1");
                // reset.me gets only the password part of the forced page, so the Security
                // Question label must be absent.
                Assert.Throws<InvalidOperationException>(() => LineOf(phone, "Security Question"));
                phone.Type("Current Password", "Temporary1");
                phone.Type("New Password", "Changed123");
                phone.Type("Confirm Password", "Changed123");
                phone.Tap("[Update Password]");
                // Once the password is changed the app goes on to the dashboard, and the main page
                // is then the flyout instead of the NavigationPage that Forced checked.
                phone.WaitFor<DashboardPage>();
                Assert.IsType<MainFlyoutPage>(phone.Phone.OnUi(() => Application.Current.MainPage));
                Assert.Empty(phone.Phone.Crashes);
            }

            using (var phone = new TestPhone(_server))
            {
                Forced(phone, "question.me", "Password3");
                // question.me is the opposite case: only the question part is shown.
                Assert.Throws<InvalidOperationException>(() => LineOf(phone, "Current Password"));
                phone.Run($"pick {phone.LineOf("Security Question") + 1} In what city were you born?");
                phone.Type("Security Answer", "Paris");
                phone.Tap("[Change Security Question]");
                phone.WaitFor<DashboardPage>();
                Assert.Empty(phone.Phone.Crashes);
            }
        }

        [Fact]
        public void The_contact_form_refuses_short_phones_and_bad_zip_codes_and_offers_web_logins_only_where_allowed()
        {
            using var phone = SignedIn("jane.doe", "Password1", "Contact Information");
            phone.Tap("[toolbar Add Contact]");
            phone.WaitFor<UpsertContactPage>();
            // Web Access is absent before a type is picked and for Billing; only Authorized User
            // shows it.
            Assert.Throws<InvalidOperationException>(() => LineOf(phone, "Web Access"));
            phone.Pick("(Authorized User | Billing)", "Billing");
            Assert.Throws<InvalidOperationException>(() => LineOf(phone, "Web Access"));
            phone.Pick("(Authorized User | Billing)", "Authorized User");
            phone.LineOf("Web Access");

            // Nine digits are one short of the ten a phone number needs.
            phone.Type("Primary Phone", "555444333");
            phone.LineOf("If present, a phone number must have 10 digits.");
            // Four digits fit neither zip form, '1234-56789' splits the long form wrongly, and
            // '12345-6789' is the accepted long form.
            phone.Type("Zip Code", "1234");
            phone.LineOf("Zip Code must be either the 5 or 9 digit version.");
            phone.Type("Zip Code", "1234-56789");
            phone.LineOf("Long form Zip Code must be of format 12345-6789");
            phone.Type("Zip Code", "12345-6789");
            WaitGone(phone, "Zip Code must");
            // A valid zip removes the zip messages, but the save button stays disabled.
            phone.LineOf("[Save Contact] (disabled)");
            phone.Run("back");

            // The primary contact keeps its web login locked and can't be deleted.
            phone.Tap("Jane Doe");
            phone.WaitFor<UpsertContactPage>();
            // The primary contact's page shows no Web Access section, and its delete is refused
            // with an alert.
            Assert.Throws<InvalidOperationException>(() => LineOf(phone, "Web Access"));
            phone.Tap("[Delete Contact]");
            phone.LineOf("Cannot delete this contact at this time.");
            phone.Tap("[OK]");
            phone.Run("back");
            // John Doe, unlike the primary contact, shows his web username field.
            phone.Tap("John Doe");
            phone.LineOf("[john.doe_]");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_contact_of_a_type_that_takes_no_new_contacts_keeps_its_web_login_editable()
        {
            // A separate server whose seed makes John Doe of account 1001 a Primary contact with
            // type id 1; it is disposed when the test ends.
            using var server = CompanyServer.WithSeed(seed =>
            {
                var john = seed["Accounts"].First(a => (int)a["AccountID"] == 1001)["AccountContacts"].First(c => (string)c["Name"] == "John Doe");
                john["ContactTypeId"] = 1;
                john["ContactType"] = "Primary";
            });
            // Signs in with TestPhone's default login rather than a named one.
            using var phone = TestPhone.SignedIn(server);
            phone.Open("Contact Information");
            phone.Tap("John Doe");
            phone.WaitFor<UpsertContactPage>();
            phone.LineOf("[john.doe_]");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void An_address_the_server_cannot_verify_is_saved_only_when_the_user_goes_on()
        {
            using var phone = SignedIn("jane.doe", "Password1", "Contact Information");
            phone.Tap("[toolbar Add Contact]");
            phone.Pick("(Authorized User | Billing)", "Billing");
            phone.Type("First Name", "Bill");
            phone.Type("Last Name", "Payer");
            phone.Type("Primary Phone", "5551112222");
            // The street '1 Nowhere Rd' gets the city Shelbyville from FillAddress and a
            // nine-digit zip, and the server reports it as unverifiable.
            FillAddress(phone, "1 Nowhere Rd", "12345-6789");
            phone.Tap("[Save Contact]");
            phone.LineOf("Address could not be verified. Proceed anyway?");
            // Cancel leaves the user on the form with nothing saved; the second save proceeds and
            // the contact is listed.
            phone.Tap("[CANCEL]");
            phone.LineOf("Operation canceled.");
            phone.WaitFor<UpsertContactPage>();

            phone.Tap("[Save Contact]");
            phone.Tap("[PROCEED]");
            phone.WaitFor<ManageContactInfoPage>();
            phone.LineOf("- Bill Payer");
            phone.LineOf("Shelbyville, IL 12345-6789");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void The_server_refuses_a_taken_primary_email_and_a_wrong_current_password()
        {
            using var phone = SignedIn("jane.doe", "Password1", "Email and Username");
            phone.Type("Username", "john@example.com");
            phone.Tap("[Update Username]");
            Assert.Contains("That e-mail address is used by another login.", WaitAlert(phone));
            phone.Run("answer OK");

            phone.Open("Password and Security");
            phone.Type("Current Password", "Wrong1234");
            // 'password' has no digit, so the hint about length and digits appears before a valid
            // new password is typed.
            phone.Type("New Password", "password");
            phone.LineOf("At least 8 characters, including a digit.");
            phone.Type("New Password", "Password77");
            phone.Type("Confirm Password", "Password77");
            var token = Token();
            phone.Tap("[Update Password]");
            Assert.Contains("The current password is incorrect.", WaitAlert(phone));
            phone.Run("answer OK");
            // A refused update must leave the token unchanged.
            Assert.Equal(token, Token());
            Assert.Empty(phone.Phone.Crashes);
        }

        /// <summary>
        /// Signs in to the shared server with the given login and opens a flyout menu item; the
        /// caller disposes the returned phone.
        /// </summary>
        TestPhone SignedIn(string username, string password, string menuItem)
        {
            var phone = TestPhone.SignedIn(_server, username, password);
            phone.Open(menuItem);
            return phone;
        }

        /// <summary>
        /// Signs in through the Acme company choice with a login that the server sends to the
        /// password-and-security page first. After the page appears, the alert that comes with it
        /// is dismissed, and the page is checked to be the root of a NavigationPage set as the main
        /// page, not a page inside the flyout.
        /// </summary>
        static void Forced(TestPhone phone, string username, string password)
        {
            phone.ChooseAcme();
            phone.Type("Username", username);
            phone.Type("Password", password);
            phone.Tap("[Login]");
            phone.WaitFor<PasswordAndSecurityPage>();
            WaitAlert(phone);
            phone.Run("answer OK");
            Assert.IsType<PasswordAndSecurityPage>(phone.Phone.OnUi(() => ((NavigationPage)Application.Current.MainPage).RootPage));
        }

        static void FillAddress(TestPhone phone, string street, string zip)
        {
            phone.Type("Address", street);
            // The city follows the street: streets starting with '742' get Springfield and all
            // others Shelbyville, so '1 Nowhere Rd' yields Shelbyville; the state is always IL.
            phone.Type("City", street.StartsWith("742") ? "Springfield" : "Shelbyville");
            phone.Run($"pick {phone.LineOf("State") + 1} IL");
            phone.Type("Zip Code", zip);
        }

        /// <summary>
        /// Blocks until the store's state observable yields its first value, then returns the
        /// sign-in token held in it.
        /// </summary>
        static string Token() => App.Store.State.FirstAsync().Wait().UserInfoState.Token;

        /// <summary>The line's number if the screen shows it now, without waiting for it.</summary>
        static int LineOf(TestPhone phone, string shown)
        {
            // Waits for the UI to settle, then a miss throws InvalidOperationException at once,
            // which tests catch with Assert.Throws to prove that something is not shown.
            phone.Phone.WaitSettled();
            if (!phone.Phone.ScreenText.Contains(shown))
                throw new InvalidOperationException($"'{shown}' is not on the screen");
            return phone.LineOf(shown);
        }

        static void WaitGone(TestPhone phone, string shown)
        {
            // Re-reads the screen every 100 ms while the text is present, and fails the test once
            // 30 seconds have passed.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (phone.Run("show").Contains(shown))
            {
                Assert.True(DateTime.UtcNow < until, $"'{shown}' stays on the screen");
                Thread.Sleep(100);
            }
        }

        static string WaitAlert(TestPhone phone)
        {
            // Polls every 100 ms for an alert marker, for up to 30 seconds, and returns the whole
            // screen so callers can check the alert's message; the failure message includes the
            // last screen read.
            var until = DateTime.UtcNow.AddSeconds(30);
            string screen;
            while (!(screen = phone.Run("show")).Contains("-- alert:"))
            {
                Assert.True(DateTime.UtcNow < until, "no alert:\n" + screen);
                Thread.Sleep(100);
            }
            return screen;
        }
    }
}
