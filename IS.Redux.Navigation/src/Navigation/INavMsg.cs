namespace IS.Redux.Navigation.Navigation
{
    /// <summary>
    /// A navigation step kept in the state's NavMsgs; the forms navigator carries the list out.
    /// </summary>
    public interface INavMsg { }
}

namespace IS.Redux.Navigation.Navigation.Transitions
{
    internal static class Namespace { }
}

namespace IS.Redux.Navigation.Internal
{
    internal static class Namespace { }
}
