/*
 * Shows toast messages and queues modal alert and question popups so that only one is pushed at a
 * time. Each caller gets a task that completes when its popup is popped. StoreAlert records each
 * popup with a TaskCompletionSource in Alerts and pushes it only when it is the sole entry. The
 * Popping handler completes that task with the popup's Success value and then pushes another
 * queued popup.
 */
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using eBill.Forms.Utilities;
using eBill.ViewModels.Utilities;

namespace eBill.Forms.Helpers
{
    /// <summary>
    /// Handles notification requests
    /// </summary>
    public class AlertHandler : IDisplayMessages
    {
        // To be notified when alerts complete:

        ConcurrentDictionary<Alert, TaskCompletionSource<bool>> Alerts { get; }

        readonly Toast _ToastPopup = new Toast();

        public AlertHandler()
        {
            Alerts = new ConcurrentDictionary<Alert, TaskCompletionSource<bool>>();
            // The subscription lasts as long as this object, and it is registered as a singleton,
            // so pops of queued alerts from anywhere in the app reach the handler.
            PopupNavigation.Instance.Popping += OnStackPopping;
        }

        private void OnStackPopping(
            object                 sender,
            PopupNavigationEventArgs e)
        {
            // Pops of other pages, and of alerts not in the queue, are ignored.
            if (e.Page is Alert alert && Alerts.Keys.Contains(alert))
            {
                var tcs = Alerts[alert];
                Alerts.TryRemove(alert, out _);
                tcs.TrySetResult(alert.Success);

                // The next alert is whichever key the dictionary enumerates first, which is not
                // necessarily the oldest.
                if (Alerts.Count > 0)
                {
                    var _ = PopupNavigation.Instance.PushAsync(Alerts.Keys.First());
                }
            }
        }

        public void Notify(
            string                   message,
            NotificationState        state,
            double                   durationSeconds)
        {
            // The toast runs on the main thread, and Notify returns without waiting for it to
            // finish.
            Device.BeginInvokeOnMainThread
            (
                async () =>
                {
                    await _ToastPopup.Show
                    (
                        message,
                        state,
                        System.TimeSpan.FromSeconds(durationSeconds)
                    );
                }
            );
        }

        /// <summary>
        /// The bool task is returned as a plain Task, so callers can wait for dismissal but do not
        /// read the result.
        /// </summary>
        public Task Alert(string message, string title = "Error")
        {
            var alert = Utilities.Alert.ShowAlert(message, title, "OK");
            return StoreAlert(alert);
        }

        public Task<bool> Query(string body, string title, string positive = "OK", string negative = "Cancel")
        {
            var alert = Utilities.Alert.ShowQuestion(body, title, positive, negative);
            return StoreAlert(alert);
        }

        private Task<bool> StoreAlert(Alert alert)
        {
            var tcs = new TaskCompletionSource<bool>(alert);

            // If the same alert is already queued, it is removed from the popup stack if shown,
            // its previous task is cancelled and the new one is stored in its place.
            Alerts.AddOrUpdate(
                alert,
                a => tcs,
                (a, source) =>
                {
                    if (PopupNavigation.Instance.PopupStack.Contains(a))
                    {
                        PopupNavigation.Instance.RemovePageAsync(a);
                    }
                    // The replaced caller's task ends cancelled, so awaiting it throws
                    // TaskCanceledException.
                    source.TrySetCanceled();
                    return tcs;
                });

            // The alert is pushed only when it is the only queued one; otherwise OnStackPopping
            // pushes it after the alerts ahead of it are popped.
            if (Alerts.Count == 1)
            {
                var _ = PopupNavigation.Instance.PushAsync(alert);
            }

            return tcs.Task;
        }
    }
}
