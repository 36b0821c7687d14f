/*
 * Chooses which of several views to show by comparing each view's attached SwitchValue with
 * ContentSwitch. UpdateContent runs when ContentSwitch changes and whenever the Views collection
 * changes. It sets Content to the first match, or to null when nothing matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// Holds several views and shows the first whose attached SwitchValue equals ContentSwitch;
    /// when none does, it shows nothing.
    /// </summary>
    [ContentProperty(nameof(Views))]
    public class VariableContentView : ContentView
    {
        /// <summary>
        /// The propertyChanged callback reruns the selection each time ContentSwitch gets a new
        /// value.
        /// </summary>
        public static readonly BindableProperty ContentSwitchProperty = BindableProperty.Create(nameof(ContentSwitch), typeof(object), typeof(VariableContentView), null, propertyChanged: (b, o, n) => ((VariableContentView)b).UpdateContent());

        public static readonly BindableProperty SwitchValueProperty = BindableProperty.CreateAttached("SwitchValue", typeof(object), typeof(VariableContentView), null);

        public static object GetSwitchValue(BindableObject view) => view.GetValue(SwitchValueProperty);

        public static void SetSwitchValue(BindableObject view, object value) => view.SetValue(SwitchValueProperty, value);

        public object ContentSwitch
        {
            get => GetValue(ContentSwitchProperty);
            set => SetValue(ContentSwitchProperty, value);
        }

        public IList<View> Views { get; }

        public VariableContentView()
        {
            var views = new ObservableCollection<View>();
            // Adding, removing or replacing a view reruns the selection, so a view added after
            // ContentSwitch was set can still be picked.
            views.CollectionChanged += (s, e) => UpdateContent();
            Views = views;
        }

        private void UpdateContent()
        {
            // The static Equals handles null on both sides: a view with no SwitchValue matches
            // while ContentSwitch is also null, and boxed values compare by value, so 2 equals 2.
            Content = Views.FirstOrDefault(view => Equals(GetSwitchValue(view), ContentSwitch));
        }
    }
}
