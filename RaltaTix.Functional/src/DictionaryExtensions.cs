/*
 * Turns a lookup on an `IReadOnlyDictionary` into an `Option`: the stored value when the key
 * exists, otherwise `None`.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    public static class DictionaryExtensions
    {
        [Pure]
        public static Option<TValue> TryGetValue<TKey, TValue>(
            [NotNull] this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key) =>
            dictionary.TryGetValue(key, out var value) ? value : Option<TValue>.None;
    }
}
