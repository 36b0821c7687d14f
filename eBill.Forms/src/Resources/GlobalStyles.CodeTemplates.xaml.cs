/*
 * Registers three control templates in this shared resource dictionary after its XAML content has
 * loaded. The alert page template stacks a server alert banner above the page's own content inside
 * a scroll view, and binds the banner to the page's binding context.
 */
using eBill.Forms.BasePages;
using eBill.Forms.Controls;
using eBill.Forms.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Resources
{
    public partial class GlobalStyles : ResourceDictionary
    {
        public GlobalStyles()
        {
            InitializeComponent();
            // Each ControlTemplate holds a factory rather than a built view, so every page that
            // applies a template gets its own new instances.
            Add("AlertPageTemplate", new ControlTemplate(CreateAlertPage));
            Add("CheckedRadioTemplate", new ControlTemplate(new CheckedRadioTemplate().LoadDataTemplate));
            Add("ChangesBanner", new ControlTemplate(() => UnsavedChangesAlertTemplate.CreateContent()));
        }

        private View CreateAlertPage()
        {
            // Binding to the templated parent gives the banner the page's view model as its
            // binding context.
            var alertView = new ServerAlertView();
            alertView.SetBinding(BindableObject.BindingContextProperty,
                new Binding("BindingContext", source: RelativeBindingSource.TemplatedParent));
            // The banner's visibility follows Messages.Value, passed through
            // ListCountToBoolConverter.
            alertView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Messages.Value", converter: new ListCountToBoolConverter()));

            // The margin setter applies only while the nearest BasePage ancestor's PadAlerts
            // matches "True".
            var padTrigger = new DataTrigger(typeof(ServerAlertView))
            {
                Binding = new Binding("PadAlerts",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(BasePage))),
                Value = "True"
            };
            // The PagePadding lookup (an application resource) runs each time a page applies the
            // template, so the key must be defined by then or the lookup throws.
            padTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = Application.Current.Resources["PagePadding"] });
            alertView.Triggers.Add(padTrigger);

            var layout = new StackLayout { Spacing = 0 };
            layout.Children.Add(alertView);
            // The page's own content is placed here and fills the height left below the banner.
            layout.Children.Add(new ContentPresenter { VerticalOptions = LayoutOptions.FillAndExpand });

            // Because the scroll view wraps both children, the banner scrolls together with the
            // content.
            return new ScrollView { Content = layout };
        }
    }
}
