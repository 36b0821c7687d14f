/*
 * Builds a short display name for a type, such as the one `Choice.ToString` prints. It drops the
 * namespace, turns the nested-type '+' into '.', and replaces the generic arity suffix with
 * angle-bracketed argument names, building those names recursively.
 */
using System;
using System.Linq;
using System.Reflection;

namespace RaltaTix.Functional
{
    public static class Ext
    {
        public static string GetFriendlyName(this Type type)
        {
            var isGeneric = type.GetTypeInfo().IsGenericType;
            // For `List<int>`, `ToString` gives
            // ``System.Collections.Generic.List`1[System.Int32]``. Cutting at '[' and then taking
            // the part after the last '.' leaves ``List`1``, and the arguments later add
            // `<Int32>`.
            var friendlyName = isGeneric
                ? type.ToString().Split('[')[0].Split('.').Last()
                : type.ToString().Split('.').Last();
            friendlyName = friendlyName.Replace("+","."); 
            if (!isGeneric) return friendlyName;
            var iBacktick = friendlyName.IndexOf('`');
            // Removing from the backtick turns ``List`1`` into "List" before the argument list is
            // appended.
            if (iBacktick > 0)
                friendlyName = friendlyName.Remove(iBacktick);

            friendlyName += "<" + GetGenericName() + ">";

            return friendlyName;

            // Each type argument goes back through `GetFriendlyName`, so `Dictionary<string,
            // List<int>>` becomes `Dictionary<String, List<Int32>>`.
            string GetGenericName() => string.Join(", ", type.GetGenericArguments().Select(GetFriendlyName));
        }
    }
}
