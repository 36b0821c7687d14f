/*
 * Immutable record of the app's root view type and two theme names, assigned once in the
 * constructor and afterwards exposed only through get-only properties.
 */
using System;

namespace eBill.ViewModels.ReduxStates
{
    public class AppConfigurationState
    {
        public Type AppRoot { get; }
        public string CurrentTheme { get; }
        public string OverriddenTheme { get; }

        public AppConfigurationState(
            Type appRoot,
            string currentTheme,
            string overriddenTheme)
        {
            AppRoot = appRoot;
            CurrentTheme = currentTheme;
            OverriddenTheme = overriddenTheme;
        }
    }
}
