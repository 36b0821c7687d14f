/*
 * Lays the wrapped content out above a stack of error labels, one label per validation context
 * added to Validations. Each added context gets this view's binding context when it is added and
 * again whenever that context changes. Each context's label takes both its text and its visibility
 * from the context's ErrorText.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using IS.Widgets.Utilities.Validation;
using Xamarin.Forms;

namespace IS.Widgets.Views
{
    /// <summary>
    /// Shows its content with, under it, the error text of each of its validation contexts while
    /// that context has errors.
    /// </summary>
    public class ValidationView : ContentView
    {
        /// <summary>
        /// Created once and placed in the template's layout; every label that OnValidationsChanged
        /// makes goes here, in the order the contexts were added.
        /// </summary>
        private readonly StackLayout _errors = new StackLayout { Spacing = 0 };

        public IList<ValidationContext> Validations { get; }

        public ValidationView()
        {
            var validations = new ObservableCollection<ValidationContext>();
            validations.CollectionChanged += OnValidationsChanged;
            Validations = validations;
            // ContentPresenter shows Content, so whatever content is set sits above the _errors
            // stack.
            ControlTemplate = new ControlTemplate(() => new StackLayout { Spacing = 0, Children = { new ContentPresenter(), _errors } });
        }

        private void OnValidationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems is null for a Reset or a plain removal, so the empty array keeps the loop
            // from throwing; only added contexts get labels.
            foreach (ValidationContext context in e.NewItems ?? new ValidationContext[0])
            {
                // Contexts are not in the visual tree, so their bindings get this view's context.
                SetInheritedBindingContext(context, BindingContext);
                var label = new Label();
                // A dynamic resource, so the colour follows the DangerColor resource even if it
                // changes later.
                label.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                label.SetBinding(Label.TextProperty, new Binding(nameof(ValidationContext.ErrorText), source: context));
                // Visibility reads the same ErrorText through the converter, with EmptyValue set
                // to false.
                label.SetBinding(IsVisibleProperty, new Binding(nameof(ValidationContext.ErrorText), source: context, converter: new Converters.StringToBooleanConverter { EmptyValue = false }));
                _errors.Children.Add(label);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context added while the binding context was still null got null, so this loop is
            // what hands it the later context.
            foreach (var context in Validations)
            {
                SetInheritedBindingContext(context, BindingContext);
            }
        }
    }
}
