/*
 * Templated view that shows a cached image from its template part TemplatedImage, runs a bound
 * command when the image is tapped and, once loading succeeds, sets a width that keeps the source
 * aspect ratio. OnApplyTemplate finds the part and attaches the tap and success handlers, and
 * CommandChanged rewires the tap when Command changes later.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace eBill.Forms.Controls
{
    public partial class UriImage : TemplatedView
    {
        private CachedImage _Image = null;

        public static readonly BindableProperty UrlProperty = BindableProperty.Create
        (
            propertyName: nameof(Url),
            returnType: typeof(string),
            declaringType: typeof(UriImage),
            defaultValue: null
        );

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UriImage),
                propertyChanged: (bindable, value, newValue) =>
                {
                    ((UriImage)bindable)?.CommandChanged();
                });

        /// <summary>
        /// Replaces the template image's tap recognizers with a single tap recognizer, even when
        /// the new Command is null. If the part is not a CachedImage, nothing changes.
        /// </summary>
        private void CommandChanged()
        {
            var child = GetTemplateChild("TemplatedImage");
            var contentView = child as CachedImage;
            if (contentView != null)
            {
                contentView.GestureRecognizers.Clear();
                contentView.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OnImageTapped(contentView, EventArgs.Empty))
                });
            }
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public UriImage()
        {
            this.InitializeComponent();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _Image = (CachedImage)GetTemplateChild("TemplatedImage");
            // Existing recognizers are cleared, and a tap handler is attached only when Command is
            // already set.
            _Image.GestureRecognizers.Clear();

            if (Command != null)
                _Image.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() => OnImageTapped(_Image, EventArgs.Empty))
                });

            _Image.Success += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Width becomes OriginalWidth × 100 / OriginalHeight, so a 400×200 source
                    // gives defW 2 and width 200, the width that matches a 100-unit height.
                    var defW = args.ImageInformation.OriginalHeight / 100d;
                    _Image.WidthRequest = args.ImageInformation.OriginalWidth / defW;
                });
            };
        }

        /// <summary>
        /// Taps are ignored while the image is still loading. The command is checked with a null
        /// parameter but executed with the BindingContext.
        /// </summary>
        private void OnImageTapped(object sender, EventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
            if (!_Image.IsLoading)
                if (Command != null && Command.CanExecute(null))
                {
                    // ReSharper disable once PossibleNullReferenceException
                    Command.Execute(BindingContext);
                }
        }
    }
}
