/*
 * Drives the two account-access flows that start from the login page: password recovery and
 * web-login registration, each followed by a sign-in, plus their refusal paths. Codes the server
 * sends out are read back from the server's log by Logged, which polls the log and pulls the code
 * out with a regular expression. Most tests share the class fixture server; the registration error
 * test starts its own.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using eBill.Forms.AccountRegistration;
using eBill.Forms.Dashboard;
using eBill.Forms.Login;
using eBill.Forms.PasswordRecovery;
using eBill.Tests.Support;
using Xunit;

namespace eBill.Tests.Jobs
{
    /// <summary>Recovering a forgotten password and registering a web login, from the login page.</summary>
    [Collection("Xamarin.Forms")]
    public class AccountAccessTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public AccountAccessTests(CompanyServer server) => _server = server;

        [Fact]
        public void A_forgotten_password_is_reset_with_the_sent_code_and_the_security_answer_and_only_the_new_one_signs_in()
        {
            using var phone = new TestPhone(_server);
            phone.ChooseAcme();
            phone.Tap("Forgot Password?");
            phone.WaitFor<PasswordRecoveryPopup>();
            phone.Type("Email", "jane@example.com");
            phone.Tap("[Continue]");
            // The contact choices are shown masked; tapping the SMS entry picks where the code is
            // sent.
            phone.Tap("SMS: (***) ***-4567");
            phone.Tap("[Get Code]");
            // The capture group takes the six digits of the code from the log line for this
            // login's SMS.
            phone.Type("Recovery Code", Logged(_server, @"Recovery code for jane\.doe sent by SMS to \(555\) 123-4567: (\d{6})"));
            phone.Tap("[Validate Code]");
            phone.LineOf("What was the name of your first pet?");
            phone.Type("Answer", "Rex");
            phone.Tap("[Validate]");
            phone.LineOf("At least 8 characters, including a digit.");
            phone.Type("Password", "Secret123");
            phone.Type("Confirm Password", "Secret123");
            Assert.Contains("Password reset.", phone.Tap("[Change Password]"));

            phone.WaitFor<LoginPage>();
            phone.Type("Username", "jane.doe");
            // After the reset, the previous password must fail before the new one is accepted.
            phone.Type("Password", "Password1");
            Assert.Contains("The username or password is incorrect.", phone.Tap("[Login]"));
            phone.Run("answer OK");
            phone.SignIn("jane.doe", "Secret123");
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void A_new_customer_registers_with_an_invoice_and_its_amount_due_and_signs_in_with_the_new_login()
        {
            using var phone = new TestPhone(_server);
            phone.ChooseAcme();
            phone.Tap("Register Here");
            phone.WaitFor<RegisterAccountPage>();
            phone.Tap("[icon]");
            phone.WaitFor<InvoiceSamplePopup>();
            // Waits until the server has logged the sample image request, showing the popup
            // fetched it, before going back.
            Logged(_server, @"GET /img/acme-sample-invoice\.png -> 200");
            phone.Run("back");

            phone.Type("Invoice Number", "50301");
            phone.Type("Amount Due", "42.17");
            phone.Tap("[Continue]");
            phone.WaitFor<FinishRegistrationPage>();
            phone.Type("Email Address", "pat.lee@example.com");
            phone.Type("Password", "Welcome55");
            phone.Type("Confirm Password", "Welcome55");
            phone.Pick("[pick: ]", "In what city were you born?");
            phone.Type("Security Answer", "Springfield");
            Assert.Contains("alert: Registration Success: A verification email should have been sent.", phone.Tap("[Register]"));
            phone.Run("answer OK");

            phone.WaitFor<LoginPage>();
            phone.SignIn("pat.lee@example.com", "Welcome55");
            // The amount due typed at registration shows as the current payment of the newly
            // signed-in login.
            phone.LineOf("Current payment: $42.17");
            Assert.Empty(phone.Phone.Crashes);
        }

        // Rules and error paths of these jobs.

        [Fact]
        public void Recovery_stays_on_its_step_for_an_unknown_email_a_wrong_code_and_a_password_breaking_the_company_rule()
        {
            using var phone = new TestPhone(_server);
            phone.ChooseAcme();
            phone.Tap("Forgot Password?");
            phone.Type("Email", "nobody@example.com");
            Assert.Contains("alert: Registration Failed: No login uses that e-mail address.", phone.Tap("[Continue]"));
            // After the alert is dismissed, the page stays on the e-mail step with the typed
            // address still in the field.
            Assert.Contains("[nobody@example.com_]", phone.Run("answer OK"));

            phone.Type("Email", "john@example.com");
            phone.Tap("[Continue]");
            phone.Tap("Email: j***@example.com");
            phone.Tap("[Get Code]");
            var code = Logged(_server, @"Recovery code for john\.doe sent by Email to john@example\.com: (\d{6})");
            // Adding 1 modulo 1000000 and padding to six digits always gives a different six-digit
            // code: 123456 becomes 123457, and 999999 wraps to 000000.
            phone.Type("Recovery Code", ((int.Parse(code) + 1) % 1000000).ToString("D6"));
            Assert.Contains("alert: Registration Failed: The code is incorrect.", phone.Tap("[Validate Code]"));
            phone.Run("answer OK");
            // The correct code still passes on the same step after the failed attempt.
            phone.Type("Recovery Code", code);
            phone.Tap("[Validate Code]");

            // John has no security question: the code leads straight to the new password.
            phone.Type("Password", "NoDigitsHere");
            // Typing the confirmation returns the screen, which must show the rule message and
            // keep the change button disabled.
            var screen = phone.Type("Confirm Password", "NoDigitsHere");
            Assert.Contains("Password does not fit requirements.", screen);
            Assert.Contains("[Change Password] (disabled)", screen);
            Assert.Empty(phone.Phone.Crashes);
        }

        [Fact]
        public void Registration_truncates_the_amount_and_shows_the_apps_message_for_a_wrong_amount_due_and_mismatched_passwords()
        {
            // This test uses a server of its own, built by CompanyServer.With, rather than the
            // class fixture.
            using var server = CompanyServer.With();
            using var phone = new TestPhone(server);
            phone.ChooseAcme();
            phone.Tap("Register Here");
            phone.Type("Invoice Number", "50301");
            // 42.10 differs from the invoice's amount, so the app refuses to continue and stays on
            // the registration page.
            phone.Type("Amount Due", "42.10");
            Assert.Contains("The invoice number or amount due is not correct. Please try again or contact your provider.", phone.Tap("[Continue]"));
            phone.Run("answer OK");
            Assert.IsType<RegisterAccountPage>(phone.Phone.CurrentPage);

            // A third decimal is cut off, not rounded: 42.179 shows as 42.17 in the field.
            Assert.Contains("[42.17_]", phone.Type("Amount Due", "42.179"));
            phone.Tap("[Continue]");
            phone.WaitFor<FinishRegistrationPage>();
            phone.Type("Email Address", "pat.lee@example.com");
            phone.Type("Password", "Welcome55");
            phone.Type("Confirm Password", "Welcome56");
            phone.Pick("[pick: ]", "What is your favorite book?");
            var screen = phone.Type("Security Answer", "Dune");
            Assert.Contains("Passwords do not match.", screen);
            Assert.Contains("[Register] (disabled)", screen);
            Assert.Empty(phone.Phone.Crashes);
        }

        /// <summary>The first group of the first server log line matching the pattern, waiting for the line to be written.</summary>
        static string Logged(CompanyServer server, string pattern)
        {
            // The log is polled every 100 ms for up to 10 seconds, since the line may be written
            // after the phone's request has returned.
            var until = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            while (true)
            {
                // Of all matching lines the last one is taken, so a newer code logged for the same
                // pattern wins over an older one.
                var found = server.Log.Select(line => Regex.Match(line, pattern)).LastOrDefault(m => m.Success);
                if (found != null)
                    return found.Groups[found.Groups.Count > 1 ? 1 : 0].Value;
                if (DateTime.UtcNow > until)
                    throw new InvalidOperationException($"The server logged no '{pattern}'.");
                Thread.Sleep(100);
            }
        }
    }
}
