/*
 * Holds string constants: the keys for values kept in secure storage, and identifiers for the
 * light, dark and system themes.
 */
namespace eBill.Models.Resources
{
    public static class Constants
    {
        /// <summary>
        /// Each key's text equals its constant's name, so an entry is stored and read back under
        /// that same string.
        /// </summary>
        public static class SecureStorageKeys
        {
            public const string Name = "Name";
            public const string ApiUrl = "ApiUrl";
            public const string LightLogoUrl = "LightLogoUrl";
            public const string DarkLogoUrl = "DarkLogoUrl";
            public const string LoginToken = "LoginToken";
            public const string ThemeOverride = "ThemeOverride";
        }
        public static class ThemeIdentifiers
        {
            public const string LightId = "Light";
            public const string DarkId = "Dark";
            public const string SystemId = "System";
        }
    }
}
