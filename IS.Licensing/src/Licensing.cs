/*
 * Holds shared licensing constants and finds license data inside an assembly. Init must run before
 * ResourceAssembly, LicenseResourcePath or LicensesDirectory are read. It reads the assembly's
 * metadata attributes and sets the two paths from the matching keys.
 */
using System;
using System.Linq;
using System.Reflection;

namespace IS.Licensing
{
    public static class Licensing
    {
        #region constants
        public const string StandardFilter          = @"^(IS.);^(Innovative);(.IS)$";
        public const string DefaultOutputFile       = "licenses.json";
        public const string LicensingOutputPathKey  = "LicensingOutputPath";
        public const string LicensingLicenseDirKey  = "LicensingDirectory";
        public const string FilterOutputKey         = "LicenseIgnoreFilters";
        public const string LicensingTargetFile     = "licensing.targets";
        #endregion
        public static Assembly ResourceAssembly { get; private set; }
        public static string LicenseResourcePath { get; private set; }
        public static string LicensesDirectory { get; private set; }
        public static void Init(Assembly assembly = null)
        {
            // Without an argument, the assembly that called Init is used.
            ResourceAssembly = assembly ?? Assembly.GetCallingAssembly();
            var mdata = ResourceAssembly.GetCustomAttributes<AssemblyMetadataAttribute>();
            var resources = ResourceAssembly.GetManifestResourceNames();
            foreach (var data in mdata)
            {
                // Manifest resource names separate path parts with dots, so slashes and
                // backslashes in the configured path become dots before matching. First throws if
                // no resource name contains the result.
                if (data.Key == LicensingOutputPathKey)
                    LicenseResourcePath = resources.First(l => l.Contains(data.Value.Replace("\\", ".").Replace("/", ".")));
                else if (data.Key == LicensingLicenseDirKey)
                    LicensesDirectory = data.Value;
            }
        }
    }
}
