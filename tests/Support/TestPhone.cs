using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using eBill.Forms.AccountRegistration;
using eBill.Forms.Dashboard;
using eBill.Forms.LocateCompany;
using eBill.Forms.Login;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using PhoneHost;
using Xamarin.Forms;

namespace eBill.Tests.Support
{
    /// <summary>
    /// The real App started as PhoneHost starts it, against a CompanyServer, with its files in a
    /// fresh data folder; the user acts on the screen by what it shows. Tests using it are in the
    /// "Xamarin.Forms" collection.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        readonly Uri _server;
        readonly TextWriter _output;
        readonly Action<ApplicationConfig> _configure;

        public Phone Phone { get; private set; }
        public string DataDir { get; }

        /// <param name="configure">Sets more of the app's configuration (its ID), as the host's build would.</param>
        public TestPhone(CompanyServer server, TextWriter output = null, Action<ApplicationConfig> configure = null)
        {
            _server = server.Url;
            _output = output;
            _configure = configure;
            DataDir = Path.Combine(Path.GetTempPath(), "ebill-job-" + Guid.NewGuid().ToString("N"));
            Phone = global::PhoneHost.Host.Start(DataDir, _server, _output, _configure);
        }

        /// <summary>The user closes the app and opens it again: the same data folder, a new App.</summary>
        public void Restart()
        {
            Phone.Quit();
            Phone = global::PhoneHost.Host.Start(DataDir, _server, _output, _configure);
        }

        /// <summary>A typed command (show, tap N, type N TEXT, pick N ITEM, back, menu, answer BUTTON...); returns the screen it leads to.</summary>
        public string Run(string command) => Phone.Run(command);

        public T WaitFor<T>() where T : Page => Phone.WaitFor<T>();

        /// <summary>Taps the first line showing the text (the whole line first, else a part of it).</summary>
        public string Tap(string shown) => Run($"tap {LineOf(shown)}");

        /// <summary>Types into the entry on the line below its label.</summary>
        public string Type(string label, string text) => Run($"type {LineOf(label) + 1} {text}");

        public string Pick(string shown, string item) => Run($"pick {LineOf(shown)} {item}");

        /// <summary>The number of the first line showing the text, waiting for the screen to show it.</summary>
        public int LineOf(string shown)
        {
            var until = DateTime.UtcNow + TimeSpan.FromSeconds(30);
            while (true)
            {
                Phone.WaitSettled();
                var screen = Phone.ScreenText;
                var lines = screen.Split('\n').Select(line => Regex.Match(line.TrimEnd(), @"^\s*(\d+) \s*(.*)$")).Where(m => m.Success).ToList();
                var found = lines.FirstOrDefault(m => m.Groups[2].Value == shown) ?? lines.FirstOrDefault(m => m.Groups[2].Value.Contains(shown));
                if (found != null)
                    return int.Parse(found.Groups[1].Value);
                if (DateTime.UtcNow > until)
                    throw new InvalidOperationException($"'{shown}' is not on the screen:\n{screen}");
                Thread.Sleep(100);
            }
        }

        /// <summary>Searches the zip code 12345 and chooses Acme Telephone Cooperative.</summary>
        public LoginPage ChooseAcme()
        {
            WaitFor<LocateCompanyPage>();
            Type("Service Address Zip Code", "12345");
            Tap("[Search]");
            Tap("Acme Telephone Cooperative");
            return WaitFor<LoginPage>();
        }

        /// <summary>Signs in on the login page and waits for the dashboard.</summary>
        public DashboardPage SignIn(string username = "jane.doe", string password = "Password1")
        {
            Type("Username", username);
            Type("Password", password);
            Tap("[Login]");
            return WaitFor<DashboardPage>();
        }

        /// <summary>A new phone on which the user has chosen Acme and signed in.</summary>
        public static TestPhone SignedIn(CompanyServer server, string username = "jane.doe", string password = "Password1", TextWriter output = null)
        {
            var phone = new TestPhone(server, output);
            phone.ChooseAcme();
            phone.SignIn(username, password);
            return phone;
        }

        /// <summary>Opens the flyout menu and taps the item.</summary>
        public string Open(string menuItem)
        {
            Run("menu");
            return Tap(menuItem);
        }

        /// <summary>Links another account: the flyout's account list, Add Account, the invoice and its amount due, Continue.</summary>
        public string AddAccount(string accountList, string invoice, string amountDue)
        {
            Open(accountList);
            Tap("Add Account");
            Run("menu");
            WaitFor<RegisterAccountPage>();
            Type("Invoice Number", invoice);
            Type("Amount Due", amountDue);
            return Tap("[Continue]");
        }

        /// <summary>The app is closed; what it set process-wide goes with it, as with a phone's process.</summary>
        public void Dispose()
        {
            Phone.Quit();
            FlurlHttp.GlobalSettings.ResetDefaults();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
                // A file the quit app still holds stays in the temp folder.
            }
        }
    }
}
