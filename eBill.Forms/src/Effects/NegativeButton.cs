/*
 * Attached bool property HasNegativeAccessory. Setting it to true adds, and setting it to false
 * removes, the effect resolved as "eBillEffects." plus the property id, through ViewEffects.
 */
namespace eBill.Forms.Effects
{
    using global::Xamarin.Forms;

    public static class NegativeButton
    {
        public const string HasNegativeAccessoryId = "HasNegativeAccessory";

        public static readonly BindableProperty HasNegativeAccessoryProperty = BindableProperty.CreateAttached(HasNegativeAccessoryId, typeof(bool), typeof(NegativeButton), false, BindingMode.OneWay, null, (bindable, value, newValue) =>
        {
            // Setting the default value false does not fire this handler, so nothing is attached
            // until the property is first set to true.
            ViewEffects.OnEffectAttachRequested((Element)bindable, (bool)newValue, "eBillEffects." + HasNegativeAccessoryId);
        });

        public static bool GetHasNegativeAccessory(BindableObject bindable)
        {
            return (bool)bindable.GetValue(HasNegativeAccessoryProperty);
        }

        public static void SetHasNegativeAccessory(BindableObject bindable, bool value)
        {
            bindable.SetValue(HasNegativeAccessoryProperty, value);
        }
    }
}
