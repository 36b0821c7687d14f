/*
 * Page that lists libraries grouped by license. Its binding context is either a LicensingViewModel
 * built from a library list (loaded from the assembly or passed in) or a view model supplied by
 * the caller. Each constructor assigns BindingContext and then calls InitializeComponent. The
 * built view model's ShowLicenseCommand pushes a DisplayLicensePage onto this page's navigation
 * stack, and LibrarySelected opens a tapped library's website.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;

namespace IS.Licensing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensingPage : ContentPage
    {
        #region Public Properties

        /// <summary>
        /// If no template is set, the default value creator supplies one that builds a
        /// DefaultLicenseViewCell for each item.
        /// </summary>
        public static readonly BindableProperty LicenseCellTemplateProperty =
            BindableProperty.Create("LicenseCellTemplate", typeof(DataTemplate), typeof(LicensingPage), default(DataTemplate), BindingMode.OneWay,
                defaultValueCreator: (bindable) => { return new DataTemplate(typeof(DefaultLicenseViewCell)); });

        public Xamarin.Forms.DataTemplate LicenseCellTemplate
        {
            get { return (DataTemplate)GetValue(LicenseCellTemplateProperty); }
            set { SetValue(LicenseCellTemplateProperty, value); }
        }

        /// <summary>
        /// If no template is set, each cell is a DefaultLibraryViewCell given this page as its
        /// parent. Its button therefore binds to ShowLicenseCommand on the page's BindingContext,
        /// whichever constructor set it.
        /// </summary>
        public static readonly BindableProperty LibraryCellTemplateProperty =
                   BindableProperty.Create("LibraryCellTemplate", typeof(DataTemplate), typeof(LicensingPage), default(DataTemplate), BindingMode.OneWay,
                       defaultValueCreator: (bindable) => { return new DataTemplate(() => { return new DefaultLibraryViewCell(bindable); }); });

        public Xamarin.Forms.DataTemplate LibraryCellTemplate
        {
            get { return (DataTemplate)GetValue(LibraryCellTemplateProperty); }
            set { SetValue(LibraryCellTemplateProperty, value); }
        }
        #endregion

        public LicensingPage()
        {
            var libraries = LibraryWrapper.LoadFromAssembly();
            var groups = LicenseGroup.FromLibraries(libraries);

            BindingContext = new LicensingViewModel
            {
                Libraries = groups,
                ShowLicenseCommand = new Command<LibraryWrapper>(ShowLicense)
            };

            InitializeComponent();
        }

        public LicensingPage(IList<LibraryWrapper> libraries)
        {
            var groups = LicenseGroup.FromLibraries(libraries);

            BindingContext = new LicensingViewModel
            {
                Libraries = groups,
                ShowLicenseCommand = new Command<LibraryWrapper>(ShowLicense)
            };

            InitializeComponent();
        }

        /// <summary>
        /// No command is created here, so the default library cell's button runs whatever
        /// ShowLicenseCommand this view model exposes.
        /// </summary>
        public LicensingPage(ILicensingViewModel viewModel)
        {
            BindingContext = viewModel;

            InitializeComponent();
        }

        public static LicensingPage FromList(List<LibraryWrapper> libraries) => new LicensingPage(libraries);

        protected virtual async void LibrarySelected(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not a LibraryWrapper do nothing.
            if (e.Item is LibraryWrapper library && Uri.TryCreate(library.Website, UriKind.Absolute, out var uri))
            {
                // Only an absolute Website is opened, and launch failures are caught and logged.
                try
                {
                    await Launcher.OpenAsync(uri);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Runs through the ShowLicenseCommand built by the first two constructors, receiving the
        /// library passed as the button's CommandParameter.
        /// </summary>
        protected virtual async void ShowLicense(LibraryWrapper license)
        {
            var page = new DisplayLicensePage(license);
            await Navigation.PushAsync(page);
        }
    }
}
