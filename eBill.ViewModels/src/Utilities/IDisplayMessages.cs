using System.Threading.Tasks;

namespace eBill.ViewModels.Utilities
{
    /// <summary>
    /// Toasts, alerts and yes/no questions shown to the user.
    /// </summary>
    public interface IDisplayMessages
    {
        void Notify(string message, NotificationState state, double durationSeconds = 6);

        Task Alert(string message, string title = "Error");

        Task<bool> Query(string body, string title, string positive = "OK", string negative = "Cancel");
    }

    /// <summary> The style of a toast. </summary>
    public enum NotificationState
    {
        Success,
        Info,
        Error
    }
}
