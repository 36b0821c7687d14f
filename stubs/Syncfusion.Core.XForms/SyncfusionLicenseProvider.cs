// Stand-in for Syncfusion's licence provider (package Syncfusion.Licensing). The app registers its
// key at start; the stand-in accepts the call and makes no key of its own.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
