/*
 * Remembers the main thread's id and task scheduler so other code can check which thread it runs
 * on; Initialize must run first.
 */
namespace eBill.ViewModels.Logging
{
    using System;
    using System.Threading.Tasks;

    public class ThreadHelper
    {
        public static TaskScheduler TaskScheduler { get; private set; } = default!;

        public static int MainThreadId { get; private set; }

        public static bool IsOnMainThread { get { return Environment.CurrentManagedThreadId == MainThreadId; } }

        public static void Initialize(int mainThreadId)
        {
            MainThreadId = mainThreadId;
            // Captures the calling thread's synchronization context, so Initialize must be called
            // on the main thread; it throws if that thread has none.
            TaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }
    }
}
