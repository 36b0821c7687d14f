using System.Reactive.Concurrency;

namespace RaltaTix.Functional
{
    /// <summary>
    /// The scheduler that RxCollection and MutableRxCollection update their items on when none is
    /// given. The host sets it to its UI thread; until then updates run where the list arrives.
    /// </summary>
    public static class RxCollection
    {
        public static IScheduler UIScheduler { get; set; } = ImmediateScheduler.Instance;
    }
}
