/*
 * Displays a message and notification state in a popup page bound to itself, dismissed on tap or
 * after a set time. Show removes any shown instance, updates the bound text, pushes the page if
 * absent, and starts a timer; a shared counter lets only the last pending timer close the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eBill.ViewModels.Utilities;
using Rg.Plugins.Popup.Services;

namespace eBill.Forms.Utilities
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Toast : PopupPage
    {
        public string Message { get; private set; }
        public NotificationState State { get; set; }

        /// <summary>
        /// Number of Show timers still pending.
        /// </summary>
        int _Counter = new int();



        public Toast()
        {
            InitializeComponent();

            if (!IS.AnimationUtilities.CrossAnimationHelper.ShouldAnimate())
                Animation = null;

            BindingContext = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            UpdateText(string.Empty, default);
        }

        async void DetailViewTapped(object sender, EventArgs e) => await RemovePopup();

        public async Task Show(string message, NotificationState state, TimeSpan length)
        {
            await RemovePopup();
            UpdateText(message, state);


            // Avoids pushing the same page onto the popup stack twice.
            if (!PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.PushAsync(this);


            _Counter++;
            Device.StartTimer(length, () =>
            {
                // With two overlapping Show calls the counter reaches 2; the first timer only
                // decrements, and the second sees 1 and closes the popup.
                if (_Counter == 1)
                    _ = RemovePopup();

                _Counter--;
                // Returning false stops the timer from repeating.
                return false;
            });
        }

        private void UpdateText(string message, NotificationState state)
        {
            Message = message;
            State = state;
            OnPropertyChanged(nameof(Message));
            OnPropertyChanged(nameof(State));
        }

        async Task RemovePopup()
        {
            if (PopupNavigation.Instance.PopupStack.Contains(this))
            {
                await PopupNavigation.Instance.RemovePageAsync(this, true);
                UpdateText(string.Empty, default);
            }
        }
    }
}
