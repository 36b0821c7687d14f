/*
 * Builds the contact list page in code, binding a toolbar add button, busy indicator and
 * pull-to-refresh list to view-model properties by path; LoadingContacts switches between
 * indicator and list.
 */
using RaltaTix.Functional;
using Reactive.Bindings;

using eBill.Forms.BasePages;
using eBill.Forms.Converters;
using eBill.Forms.Extensions;
using eBill.Forms.Utilities;
using eBill.ViewModels.Contacts;
using IS.Essentials.Interfaces;
using IS.Widgets.Converters;
using IS.Widgets.Views;
using Syncfusion.SfBusyIndicator.XForms;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageContactInfoPage : BasePage
    {
        public ManageContactInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The add button shows only when contacts aren't loading and new contacts are allowed;
        /// two-way IsRefreshing lets a pull gesture set LoadingContacts.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Contact Information";
            Padding = (Thickness)Application.Current.Resources["PagePadding"];

            var addContactIcon = new IconImageSourceExtension
            {
                Icon = Constants.Icons.Add,
                IconSize = (double)Application.Current.Resources["ToolbarIconSize"],
                Color = (Color)Application.Current.Resources["ToolbarIconColor"],
                DarkColor = (Color)Application.Current.Resources["DarkToolbarIconColor"]
            };

            var addContactItem = new ToolbarItem
            {
                Text = "Add Contact",
                IconImageSource = ((IMarkupExtension<FontImageSource>)addContactIcon).ProvideValue(null)
            };
            addContactItem.SetBinding(MenuItem.CommandProperty, "AddContactCommand");
            addContactItem.SetBinding(MenuItemCollection.IsVisibleProperty, new MultiBinding
            {
                Converter = new AllTrueMultiConverter(),
                Bindings =
                {
                    new Binding("LoadingContacts.Value", converter: new NegateBooleanConverter()),
                    new Binding("AllowNewContact.Value")
                }
            });
            ToolbarCollection.Add(addContactItem);

            var busyIndicator = new SfBusyIndicator
            {
                Title = "Loading Contacts..."
            };
            busyIndicator.SetBinding(SfBusyIndicator.IsBusyProperty, "LoadingContacts.Value");

            var contactsView = new CollectionView
            {
                ItemTemplate = new DataTemplate(new ContactTemplate { root = this }.LoadDataTemplate)
            };
            contactsView.SetBinding(ItemsView.ItemsSourceProperty, "Contacts.Value");

            var refreshView = new RefreshView
            {
                Content = contactsView
            };
            refreshView.SetBinding(RefreshView.CommandProperty, "LoadContactInfoCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "LoadingContacts.Value", BindingMode.TwoWay);

            var switchableContent = new SwitchableContentView
            {
                TrueContent = busyIndicator,
                FalseContent = refreshView
            };
            switchableContent.SetBinding(SwitchableContentView.ContentSwitchProperty, "LoadingContacts.Value");

            Content = switchableContent;
        }
    }
}
