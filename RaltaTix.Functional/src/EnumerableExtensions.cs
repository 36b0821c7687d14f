using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns the first item in a collection, or none if no items are present
        /// </summary>
        /// <param name="source">The collection to take the first item of</param>
        /// <typeparam name="TSource">The type of items contained in the collection</typeparam>
        /// <returns>Some of the item, or None if the collection was empty</returns>
        [Pure]
        public static Option<TSource> TryFirst<TSource>([NotNull] this IEnumerable<TSource> source) =>
            source.Select(Prelude.Optional).DefaultIfEmpty(Prelude.None).FirstOrDefault();

        /// <summary>
        /// Returns the first item in a collection, or none if no items are present
        /// </summary>
        /// <param name="source">The collection to take the first item of</param>
        /// <typeparam name="TSource">The type of items contained in the collection</typeparam>
        /// <returns>Some of the item, or None if the collection was empty</returns>
        [Pure]
        public static Option<TSource> TryFirst<TSource>([NotNull] this IEnumerable<TSource> source,
            [NotNull] Func<TSource, bool> predicate) =>
            source.Where(predicate).TryFirst();

        /// <summary>
        /// Filters the items in the given sequence based off of a predicate
        /// </summary>
        /// <param name="predicate">The predicate that the items in the sequence must match</param>
        [Pure]
        public static IEnumerable<T> Filter<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<T,bool> predicate) =>
            source.Where(predicate);

        /// <summary>
        /// Freezes a sequence in an immutable list
        /// </summary>
        /// <param name="items">The items in the sequence to freeze</param>
        /// <typeparam name="T">The type of items contained in the sequence</typeparam>
        /// <returns>An immutable {T} that acts just like the source sequence</returns>
        [Pure]
        public static Lst<T> Freeze<T>([NotNull] this IEnumerable<T> items) {
            // Checked here so a null source fails naming items, not somewhere inside Lst.Create.
            EnsureArg.IsNotNull(items, nameof(items));
            return Lst<T>.Create(items);
        }

        /// <summary>
        /// Builds a Map from every item, calling keyMapping and valueMapping once each per item.
        /// </summary>
        [Pure]
        public static Map<TKey, TValue> FreezeMap<TSource, TKey, TValue>(
            [NotNull] this IEnumerable<TSource> source, [NotNull] Func<TSource, TKey> keyMapping,
            [NotNull] Func<TSource, TValue> valueMapping) {
            // These checks run eagerly, unlike the lazy Select below, so a null argument fails at
            // the call. valueMapping is checked first, so it is the one named when several
            // arguments are null.
            EnsureArg.IsNotNull(valueMapping, nameof(valueMapping));
            EnsureArg.IsNotNull(keyMapping, nameof(keyMapping));
            EnsureArg.IsNotNull(source, nameof(source));

            // The mappings run only as Map enumerates the sequence. For each item the key is
            // computed before the value, since tuple elements evaluate left to right.
            return new Map<TKey, TValue>(source
                .Select(i => (keyMapping(i), valueMapping(i)))
            );
        }

        /// <summary>
        /// Tuple element names are not part of the type, so any (TKey, TValue) sequence binds here.
        /// </summary>
        [Pure]
        public static Map<TKey, TValue> FreezeMap<TKey, TValue>(
            [NotNull] this IEnumerable<(TKey Key, TValue Value)> source)
        {
            EnsureArg.IsNotNull(source, nameof(source));

            return new Map<TKey, TValue>(source);
        }

        /// <summary>
        /// Overload for an existing immutable dictionary; its entries go straight to the Map
        /// constructor.
        /// </summary>
        [Pure]
        public static Map<TKey, TValue> FreezeMap<TKey, TValue>([NotNull] this ImmutableDictionary<TKey, TValue> dictionary)
        {
            EnsureArg.IsNotNull(dictionary, nameof(dictionary));

            return new Map<TKey, TValue>(dictionary);
        }
    }
}
