using System;
using System.IO;
using System.Linq;
using eBill.Forms.LocateCompany;
using eBill.Forms.Splash;
using eBill.Tests.Support;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Host
{
    [Collection("Xamarin.Forms")]
    public class StartTests
    {
        [Fact]
        public void A_first_start_with_empty_storage_shows_the_company_search_after_the_splash()
        {
            FormsPlatform.Init();
            var before = Device.PlatformServices;
            var data = Path.Combine(Path.GetTempPath(), "ebill-start-" + Guid.NewGuid().ToString("N"));
            var phone = global::PhoneHost.Host.Start(data, new Uri("http://127.0.0.1:9"), null);
            try
            {
                phone.WaitFor<LocateCompanyPage>();
                Assert.Equal(new[] { typeof(SplashPage), typeof(LocateCompanyPage) },
                    phone.History.Select(page => page.GetType()).SkipWhile(type => type != typeof(SplashPage)));
                Assert.Contains("[Search]", phone.Run("show"));
                Assert.Empty(phone.Crashes);
            }
            finally
            {
                phone.Quit();
                // Other tests in this collection run on their own stand-in platform.
                Device.PlatformServices = before;
                Directory.Delete(data, true);
            }
        }
    }
}
