using eBill.Forms.Initialization;
using eBill.Forms.Login;
using eBill.Tests.Support;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Jobs
{
    [Collection("Xamarin.Forms")]
    public class SignInTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public SignInTests(CompanyServer server) => _server = server;

        [Fact]
        public void A_customer_finds_the_company_by_zip_code_and_signs_in_to_the_dashboard()
        {
            using var phone = new TestPhone(_server);
            phone.Type("Service Address Zip Code", "12345");
            phone.Tap("[Search]");
            Assert.True(phone.LineOf("Acme Telephone Cooperative") < phone.LineOf("Valley Communications"));

            phone.Tap("Acme Telephone Cooperative");
            phone.WaitFor<LoginPage>();

            phone.SignIn();
            Assert.IsType<MainFlyoutPage>(phone.Phone.OnUi(() => Application.Current.MainPage));
            phone.LineOf("Current payment: $84.50");
            Assert.Empty(phone.Phone.Crashes);
        }
    }
}
