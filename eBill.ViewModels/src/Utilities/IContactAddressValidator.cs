using System.Threading.Tasks;
using eBill.Models;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// Lets the user choose between the address entered and the one the server certified.
    /// </summary>
    public interface IContactAddressValidator
    {
        Task<ContactAddress> Choose(ContactAddress original, ContactAddress certified);
    }

    /// <summary>
    /// Emits whether the device is offline whenever that changes.
    /// </summary>
    public interface IReactiveConnectivity
    {
        System.IObservable<bool> WhenConnectionChanges { get; }
    }
}
