/*
 * Lets the user choose between an original and a certified contact address in a popup and returns
 * the choice as a task. Choose cancels any pending request's task and pushes the popup on the main
 * thread. OnPopped then completes the latest Source with the popup's Selected value.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using eBill.Forms.Utilities;
using eBill.Models;
using eBill.ViewModels.Contacts;
using eBill.ViewModels.Utilities;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace eBill.Forms.Helpers
{
    public class ContactAddressValidator : IContactAddressValidator
    {
        TaskCompletionSource<ContactAddress> Source { get; set; }

        public Task<ContactAddress> Choose(ContactAddress original, ContactAddress certified)
        {
            Source?.TrySetCanceled();

            Source = new TaskCompletionSource<ContactAddress>(this);

            Xamarin.Forms.Device.BeginInvokeOnMainThread
            (
                () =>
                {
                    PopupNavigation.Instance.Popped += OnPopped;

                    // The popup receives the certified address before the original.
                    PopupNavigation.Instance.PushAsync(new eBill.Forms.Contacts.ChooseContactAddressPopup(certified, original));
                }
            );

            return Source.Task;
        }

        private void OnPopped(object sender, PopupNavigationEventArgs e)
        {
            if (e.Page is eBill.Forms.Contacts.ChooseContactAddressPopup page)
            {
                // The handler unsubscribes on the first matching pop, so it runs once for each
                // subscription.
                PopupNavigation.Instance.Popped -= OnPopped;

                Source.TrySetResult(page.Selected);
            }
        }
    }
}
