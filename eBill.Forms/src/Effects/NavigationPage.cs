namespace eBill.Forms.Effects
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.PlatformConfiguration;
    using global::Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    public static class NavigationPage
    {
        public const string EffectResolutionName = "StatusBarEffect";
        private const string EffectName = ViewEffects.EffectRouter + "." + EffectResolutionName;

        /// <summary>
        /// The status bar color property for Android specific.
        /// </summary>
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "StatusBarColor",
                returnType: typeof(Color),
                declaringType: typeof(NavigationPage),
                defaultValue: default(Color),
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    ViewEffects.OnEffectAttachRequested(
                        (Element)bindable,
                        ShouldAttach(bindable, oldVal, newVal),
                        EffectName);
                });

        /// <summary>
        /// The get status bar color.
        /// </summary>
        /// <param name="config">
        /// Object for which the property value is read.
        /// </param>
        /// <returns>
        /// Color that was read.
        /// </returns>
        public static Color GetStatusBarColor(this IPlatformElementConfiguration<global::Xamarin.Forms.PlatformConfiguration.Android, global::Xamarin.Forms.NavigationPage> config)
        {
            return GetStatusBarColor(config.Element);
        }

        /// <summary>
        /// The get status bar color.
        /// </summary>
        /// <param name="bindable">
        /// Object for which the property value is read.
        /// </param>
        /// <returns>
        /// Color that was read.
        /// </returns>
        public static Color GetStatusBarColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(StatusBarColorProperty);
        }

        /// <summary>
        /// Sets the status bar color value.
        /// </summary>
        /// <param name="config">
        /// Config object for method chaining.
        /// </param>
        /// <param name="value">
        /// Color value to set.
        /// </param>
        /// <returns>
        /// Config object.
        /// </returns>
        public static IPlatformElementConfiguration<global::Xamarin.Forms.PlatformConfiguration.Android, global::Xamarin.Forms.NavigationPage> SetStatusBarColor(this IPlatformElementConfiguration<global::Xamarin.Forms.PlatformConfiguration.Android, global::Xamarin.Forms.NavigationPage> config, Color value)
        {
            SetStatusBarColor(config.Element, value);
            return config;
        }

        /// <summary>
        /// Sets the status bar color.
        /// </summary>
        /// <param name="bindable">
        /// Bindable object.
        /// </param>
        /// <param name="value">
        /// Color value to set.
        /// </param>
        public static void SetStatusBarColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(StatusBarColorProperty, value);
        }

        private static bool ShouldAttach(BindableObject bindable, object oldVal, object newVal)
        {
            return !((Color)newVal).IsDefault;
        }
    }
}
