/*
 * A popup dialog that shows a title, a message and one or two buttons, created only through the
 * static ShowAlert and ShowQuestion factories because the constructor is private. The page is its
 * own binding context, so its XAML reads Message, PositiveText and NegativeText from the page
 * itself. Button captions are uppercased on Android through value coercion. Pressing a button
 * stores the choice in Success and pops the popup, and on iOS layout first widens the button grid
 * to fit the widest content.
 */
using System;
using System.Runtime.CompilerServices;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eBill.Forms.Utilities
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alert : BasePages.PopupPageBase
    {
        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create("Message",
                                    typeof(string),
                                    typeof(Alert),
                                    default(string),
                                    BindingMode.OneWay);

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            private set => SetValue(MessageProperty, value);
        }

        public static readonly BindableProperty PositiveTextProperty =
            BindableProperty.Create("PositiveText",
                                    typeof(string),
                                    typeof(Alert),
                                    default(string),
                                    BindingMode.OneWay,
                                    coerceValue: CoerceButtonText);

        public string PositiveText
        {
            get => (string)GetValue(PositiveTextProperty);
            private set => SetValue(PositiveTextProperty, value);
        }

        /// <summary>
        /// Runs each time PositiveText or NegativeText is set; on Android "Ok" becomes "OK", while
        /// other platforms and null values pass through unchanged.
        /// </summary>
        private static object CoerceButtonText(BindableObject bindable, object value)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                if (value is string text)
                {
                    return text.ToUpper();
                }
            }

            return value;
        }

        /// <summary>
        /// Defaults to null, and ShowAlert never sets it, which LayoutChildren treats as a dialog
        /// with no negative button.
        /// </summary>
        public static readonly BindableProperty NegativeTextProperty =
            BindableProperty.Create("NegativeText",
                                    typeof(string),
                                    typeof(Alert),
                                    null,
                                    BindingMode.OneWay,
                                    coerceValue: CoerceButtonText);

        public string NegativeText
        {
            get => (string)GetValue(NegativeTextProperty);
            private set => SetValue(NegativeTextProperty, value);
        }

        /// <summary>
        /// Stays false unless the positive button was pressed, including when the negative button
        /// closed the popup.
        /// </summary>
        public bool Success { get; private set; }

        private Alert()
        {
            // The binding context is set before the XAML loads, so its bindings resolve against
            // this page's own properties.
            BindingContext = this;
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button does not close
            // the popup.
            return true;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
            {
                Xamarin.Forms.SizeRequest titleRequest = TitleLabel.Measure(width, height, MeasureFlags.IncludeMargins);
                Xamarin.Forms.SizeRequest messageRequest = MessageLabel.Measure(width, height, MeasureFlags.IncludeMargins);

                var posRequest = PositiveButton.Measure(width, height, MeasureFlags.IncludeMargins);
                var negRequest = NegativeButton.Measure(width, height, MeasureFlags.IncludeMargins);
                // The negative button's width plus one unit is added only when NegativeText has
                // visible text; with widths 80 and 70 this gives 151, and with no negative text
                // just 80.
                var buttonsWidth = posRequest.Request.Width + (string.IsNullOrWhiteSpace(NegativeText) ? 0 : negRequest.Request.Width + 1);

                var messageWidth = messageRequest.Request.Width;
                var titleWidth = titleRequest.Request.Width;

                // With buttons 151, message 200 and title 120, the grid requests 200.
                ButtonGrid.WidthRequest = Math.Max(Math.Max(buttonsWidth, messageWidth), titleWidth);
            }

            base.LayoutChildren(x, y, width, height);
        }

        public static Alert ShowAlert(string message, string title, string closeButton)
        {
            // The object initializer can use the private setters here, and setting PositiveText
            // runs the Android uppercase coercion.
            return new Alert { Message = message, Title = title, PositiveText = closeButton };
        }

        public static Alert ShowQuestion(string message, string title, string positive, string negative)
        {
            return new Alert { Message = message, Title = title, PositiveText = positive, NegativeText = negative };
        }

        void OnNegativeClicked(object sender, EventArgs e)
        {
            Success = false;
            // Success is set before the pop starts, and the returned task is deliberately
            // discarded rather than awaited.
            _ = PopupNavigation.Instance.PopAsync();
        }

        void OnPositiveClicked(object sender, EventArgs e)
        {
            Success = true;
            _ = PopupNavigation.Instance.PopAsync();
        }
    }
}
