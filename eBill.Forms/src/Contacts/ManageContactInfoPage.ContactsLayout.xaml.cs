/*
 * Builds the contact list screen: a toolbar button for adding a contact, and a pull-to-refresh
 * list with a loading spinner laid over it, all bound by path to the page's binding context.
 */
using eBill.Forms.BasePages;
using eBill.ViewModels.Contacts;
using Reactive.Bindings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RaltaTix.Functional;


namespace eBill.Forms.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageContactInfoPage : BasePage
    {
        private View CreateContactsLayout()
        {
            // Each call appends another item to the page toolbar, which runs AddContactCommand
            // from the binding context.
            var addContactItem = new ToolbarItem();
            addContactItem.SetBinding(MenuItem.CommandProperty, nameof(ManageContactInfoViewModel.AddContactCommand));
            ToolbarItems.Add(addContactItem);

            var loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("LoadingContacts.Value", BindingMode.OneWay));
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("LoadingContacts.Value", BindingMode.OneWay));

            var contactsView = new CollectionView();

            var refreshView = new RefreshView { Content = contactsView };
            refreshView.SetBinding(RefreshView.CommandProperty, nameof(ManageContactInfoViewModel.LoadContactInfoCommand));
            // The binding is one-way, so the refreshing state a pull gesture sets is never written
            // back to LoadingContacts.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("LoadingContacts.Value", BindingMode.OneWay));

            contactsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Contacts.Value", BindingMode.OneWay));

            // With no rows or columns set, both children share one cell, so the indicator, added
            // last, draws over the list.
            return new Grid
            {
                Children =
                {
                    refreshView,
                    loadingIndicator
                }
            };
        }
    }
}
