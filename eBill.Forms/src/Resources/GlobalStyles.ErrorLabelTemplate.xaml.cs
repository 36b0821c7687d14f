/*
 * Builds a data template whose labels show each bound item as error text, with a fixed size and a
 * colour that follows resource changes.
 */
using Xamarin.Forms;

namespace eBill.Forms.Resources {
    public partial class GlobalStyles : ResourceDictionary {
        internal DataTemplate CreateErrorLabelTemplate() {
            return new DataTemplate(() => {
                var label = new Label();
                // Read when each label is created; the value must be stored as a double or the
                // cast throws.
                label.FontSize = (double)this["ErrorLabelSize"];
                // The "." path binds to the whole item, not one of its properties.
                label.SetBinding(Label.TextProperty, new Binding("."));
                // Unlike the size, this stays linked, so a later change to "DangerColor" recolours
                // existing labels.
                label.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                return label;
            });
        }
    }
}
