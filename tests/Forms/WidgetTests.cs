using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using eBill.Tests.Support;
using IS.Widgets.Converters;
using IS.Widgets.Extensions;
using IS.Widgets.Utilities.Validation;
using IS.Widgets.Views;
using Reactive.Bindings;
using Xamarin.Forms;
using Xunit;

namespace eBill.Tests.Forms
{
    [Collection("Xamarin.Forms")]
    public class WidgetTests
    {
        public WidgetTests() => FormsPlatform.Init();

        static object Convert(IValueConverter converter, object value) => converter.Convert(value, typeof(object), null, null);

        [Fact]
        public void Converters_give_the_values_the_pages_bind_to()
        {
            // A null skips Convert unless the converter allows nulls.
            Assert.Equal(false, Convert(new NegateBooleanConverter(), null));
            Assert.Equal(true, Convert(new NegateBooleanConverter(), false));

            // Alert shows its negative button only with text; EmptyValue=True turns the rule over.
            var hasText = new StringToBooleanConverter { EmptyValue = false };
            Assert.Equal(new object[] { false, false, true }, new[] { null, "", "Cancel" }.Select(text => Convert(hasText, text)));
            Assert.Equal(true, Convert(new StringToBooleanConverter { EmptyValue = true }, ""));

            // ChooseContactAddressPopup enables Confirm only once an address is selected.
            var selected = new NullToBooleanConverter { NullValue = false };
            Assert.Equal(new object[] { false, true }, new[] { null, new object() }.Select(value => Convert(selected, value)));

            var hostName = new NullOrWhitespaceStringConverter { ReplacementString = "Unknown Device" };
            Assert.Equal(new object[] { "Unknown Device", "Unknown Device", "router" }, new[] { null, " ", "router" }.Select(name => Convert(hostName, name)));

            var primary = new BooleanToStringConverter { TrueString = "(Primary,", FalseString = "(" };
            Assert.Equal(new object[] { "(Primary,", "(" }, new object[] { true, false }.Select(value => Convert(primary, value)));
        }

        [Fact]
        public void Switching_views_show_the_content_their_switch_selects()
        {
            var busy = new Label();
            var form = new Label();
            var switchable = new SwitchableContentView { TrueContent = busy, FalseContent = form };
            Assert.Same(form, switchable.Content);
            switchable.ContentSwitch = true;
            Assert.Same(busy, switchable.Content);

            // As LoginPage writes it: SwitchValue from SystemType, ContentSwitch from a bool.
            var variable = new VariableContentView();
            VariableContentView.SetSwitchValue(busy, new SystemType { Type = typeof(bool), Value = "True" }.ProvideValue(null));
            VariableContentView.SetSwitchValue(form, new SystemType { Type = typeof(bool), Value = "False" }.ProvideValue(null));
            variable.Views.Add(busy);
            variable.Views.Add(form);
            variable.ContentSwitch = true;
            Assert.Same(busy, variable.Content);
            variable.ContentSwitch = false;
            Assert.Same(form, variable.Content);
            variable.ContentSwitch = "other";
            Assert.Null(variable.Content);
        }

        [Fact]
        public void MenuItemCollection_mirrors_the_visible_items_in_order()
        {
            var toolbar = new List<ToolbarItem>();
            var items = new MenuItemCollection<ToolbarItem>(toolbar);
            var (add, edit, delete) = (new ToolbarItem(), new ToolbarItem(), new ToolbarItem());
            IS.Widgets.Views.MenuItemCollection.SetIsVisible(edit, false);
            items.Add(add);
            items.Add(edit);
            items.Add(delete);
            Assert.Equal(new[] { add, delete }, toolbar);

            IS.Widgets.Views.MenuItemCollection.SetIsVisible(edit, true);
            IS.Widgets.Views.MenuItemCollection.SetIsVisible(add, false);
            Assert.Equal(new[] { edit, delete }, toolbar);
            Assert.Equal(3, items.Count());
        }

        [Fact]
        public void ValidationView_shows_the_errors_of_the_bound_reactive_property_once_they_change()
        {
            // Raised at once: by default a reactive property raises its events later, on the UI thread.
            var choice = new ReactiveProperty<string>(ImmediateScheduler.Instance).SetValidateNotifyError(value => value == null ? "Must select a recovery method." : null);
            var context = new ReactiveValidationContext();
            context.SetBinding(ValidationContext.ErrorContextProperty, new RxValidationBindingExtension { Path = "Choice" }.ProvideValue(null));
            var view = new ValidationView { BindingContext = new { Choice = choice } };
            view.Validations.Add(context);
            Assert.Equal("", context.ErrorText);

            choice.Value = "Email";
            choice.Value = null;
            Assert.Equal("Must select a recovery method.", context.ErrorText);
            choice.Value = "Email";
            Assert.Equal("", context.ErrorText);
        }
    }
}
