/*
 * Each empty internal class gives its namespace a type, so it can be imported.
 */
namespace RaltaTix.Redux.Navigation
{
    internal static class Namespace { }
}

namespace RaltaTix.Redux.Navigation.PageNavigation
{
    internal static class Namespace { }
}

namespace RaltaTix.Redux.Reactive.Observable
{
    internal static class Namespace { }
}
