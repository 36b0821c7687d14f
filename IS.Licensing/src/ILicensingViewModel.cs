/*
 * Exposes license groups for display and a command to show a license.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace IS.Licensing
{
    public interface ILicensingViewModel
    {
        IEnumerable<LicenseGroup> Libraries { get; }
        ICommand ShowLicenseCommand { get; }
    }
}
