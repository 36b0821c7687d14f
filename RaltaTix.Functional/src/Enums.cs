/*
 * Generic helpers over `System.Enum`. `Parse` throws on a null value or an unknown name,
 * `TryParse` returns `None` instead of throwing, and `GetMembers` lists the declared values. Both
 * parsers ignore case unless told otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    public static class Enums
    {
        [Pure]
        public static TEnum Parse<TEnum>([NotNull] string value, bool ignoreCase = true)
            where TEnum : struct, Enum
        {
            EnsureArg.IsNotNull(value, nameof(value));
            return (TEnum) Enum.Parse(typeof(TEnum), value, ignoreCase);
        }
        
        /// <summary>
        /// `Enum.TryParse` also accepts numeric strings, so "7" yields `Some` even when no member
        /// has that value.
        /// </summary>
        [Pure]
        public static Option<TEnum> TryParse<TEnum>(string value, bool ignoreCase = true) where TEnum : struct, Enum =>
            Enum.TryParse(value, ignoreCase, out TEnum result) ? Prelude.Some(result) : Option<TEnum>.None;

        [Pure]
        public static IEnumerable<TEnum> GetMembers<TEnum>() where TEnum : struct, Enum =>
            Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
    }
}
