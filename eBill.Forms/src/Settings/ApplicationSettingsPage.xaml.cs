/*
 * Settings page whose command opens the licensing page by pushing a new LicensingPage onto the
 * navigation stack; any exception from that navigation is written to the console instead of
 * propagating.
 */
using IS.Licensing;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using eBill.Forms.BasePages;

namespace eBill.Forms.Settings
{
    public partial class ApplicationSettingsPage : BasePage
    {
        public ICommand ShowAppLicensingCommand { get; }

        public ApplicationSettingsPage( )
        {
            // The lambda becomes async void, so an exception escaping it could not be awaited by
            // the command's caller; ShowAppLicensingPage catches failures itself for that reason.
            ShowAppLicensingCommand = new Command
                                          (
                                              async( ) =>
                                                    {
                                                        await ShowAppLicensingPage( );
                                                    }
                                          );

            InitializeComponent( );
        }

        private async Task ShowAppLicensingPage( )
        {
            try
            {
                await Navigation.PushAsync( new LicensingPage( ) );
            }
            catch ( Exception e )
            {
                Console.WriteLine( e );
            }
        }

    }
}
