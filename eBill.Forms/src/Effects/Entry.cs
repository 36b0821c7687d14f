/*
 * Attached bool property CanHaveMultipleSeparators whose change handler passes the new value to
 * ViewEffects, which adds the effect named by EffectName when it is true and removes it when it is
 * false.
 */
namespace eBill.Forms.Effects
{
    using global::Xamarin.Forms;

    public static class Entry
    {
        public const string CanHaveMultipleSeparatorsId = "CanHaveMultipleSeparators";
        /// <summary>
        /// The full resolve name is the EffectRouter group, a dot, then the id, which is the form
        /// Effect.Resolve looks effects up by.
        /// </summary>
        private const string EffectName = ViewEffects.EffectRouter + "." + CanHaveMultipleSeparatorsId;

        public static readonly BindableProperty CanHaveMultipleSeparatorsProperty = BindableProperty.CreateAttached("CanHaveMultipleSeparators", typeof(bool), typeof(Entry), false, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            ViewEffects.OnEffectAttachRequested((Element)bindable, (bool)newValue, EffectName);
        });

        public static bool GetCanHaveMultipleSeparators(BindableObject bindable)
        {
            return (bool)bindable.GetValue(CanHaveMultipleSeparatorsProperty);
        }

        public static void SetCanHaveMultipleSeparators(BindableObject bindable, bool value)
        {
            bindable.SetValue(CanHaveMultipleSeparatorsProperty, value);
        }
    }
}
