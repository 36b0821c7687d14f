/*
 * Holds the grouped libraries and the show-license command that the page binds to. Each setter
 * raises PropertyChanged with its own property name on every assignment, even when the value is
 * unchanged. Bindings created before the values were assigned still pick them up.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace IS.Licensing
{
    internal class LicensingViewModel : BindableObject, ILicensingViewModel
    {
        private IEnumerable<LicenseGroup> _Libraries;
        private ICommand _ShowLicenseCommand;

        public IEnumerable<LicenseGroup> Libraries
        {
            get { return _Libraries; }
            set { _Libraries = value; OnPropertyChanged(); }
        }

        public ICommand ShowLicenseCommand
        {
            get { return _ShowLicenseCommand; }
            set { _ShowLicenseCommand = value; OnPropertyChanged(); }
        }
    }
}
