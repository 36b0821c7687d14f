/*
 * Starts a test phone against the shared company server with empty storage and checks the first
 * pages shown. From the splash page on, the history must be exactly the splash and then the
 * company search, with the search button on screen and no crashes.
 */
using System.Linq;
using eBill.Forms.LocateCompany;
using eBill.Forms.Splash;
using eBill.Tests.Support;
using Xunit;

namespace eBill.Tests.Host
{
    [Collection("Xamarin.Forms")]
    public class StartTests : IClassFixture<CompanyServer>
    {
        readonly CompanyServer _server;

        public StartTests(CompanyServer server) => _server = server;

        [Fact]
        public void A_first_start_with_empty_storage_shows_the_company_search_after_the_splash()
        {
            using var phone = new TestPhone(_server);
            phone.WaitFor<LocateCompanyPage>();
            Assert.Equal(new[] { typeof(SplashPage), typeof(LocateCompanyPage) },
                phone.Phone.History.Select(page => page.GetType()).SkipWhile(type => type != typeof(SplashPage)));
            Assert.Contains("[Search]", phone.Run("show"));
            Assert.Empty(phone.Phone.Crashes);
        }
    }
}
