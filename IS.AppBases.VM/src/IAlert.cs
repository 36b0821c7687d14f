/*
 * Declares asynchronous user alerts; the response variant returns a nullable bool, and both titles
 * default to "Error".
 */
using System.Threading.Tasks;

namespace IS.AppBases.VM
{
    public interface IAlert
    {
        Task Alert(string message, string title = "Error");
        Task<bool?> AlertWithResponse(string message, string title = "Error", string negativeButton = "Cancel", string positiveButton = "OK");
    }
}
