// Namespaces and static classes that callers import and take nothing from.
namespace EnsureThat { internal static class Namespace { } }

namespace RaltaTix.Functional
{
    public static class Operators { }

    public static class F { }
}

namespace RaltaTix.Functional.Validation
{
    public static class Validation { }
}

namespace RaltaTix.Functional.Parsing
{
    internal static class Namespace { }
}
