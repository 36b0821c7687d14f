/*
 * An immutable key-value map as a struct over ImmutableDictionary, plus extensions that transform,
 * filter and choose its entries. Every update returns a new Map built from the changed dictionary
 * and leaves the receiver as it was. A default-constructed Map holds a null dictionary, so members
 * read it through Value, which substitutes the empty dictionary; this makes default(Map) behave
 * and compare like Empty. Equality is by contents, and the hash code is computed once and cached
 * in the struct.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	public struct Map<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>, System.IEquatable<Map<TKey, TValue>>
	{
		public static readonly Map<TKey, TValue> Empty =
			new Map<TKey, TValue>(ImmutableDictionary<TKey, TValue>.Empty);

		/// <summary>
		/// Null only in default(Map), where no constructor ran.
		/// </summary>
		private readonly ImmutableDictionary<TKey, TValue> _Value;
		
		/// <summary>
		/// Zero means not yet computed; a map whose sum comes out as 0 is recomputed on each call.
		/// </summary>
		private int _HashCode;

		private ImmutableDictionary<TKey, TValue> Value => _Value ?? ImmutableDictionary<TKey, TValue>.Empty;


		/// <summary>
		/// Duplicate keys keep the last pair: [(1,"a"),(1,"b")] groups to key 1 and yields {1:"b"};
		/// a null sequence gives an empty map.
		/// </summary>
		public Map([CanBeNull]IEnumerable<(TKey, TValue)> values) : this()
			=> _Value = (values ?? Lst<(TKey, TValue)>.Empty)
				.GroupBy(i => i.Item1)
				.Select(i => i.Last())
				.ToImmutableDictionary(i => i.Item1, i => i.Item2);

		public Map([CanBeNull]ImmutableDictionary<TKey, TValue> value) : this()
			=> _Value = value ?? ImmutableDictionary<TKey, TValue>.Empty;

		/// <summary>
		/// Reads the dictionary indexer, which throws KeyNotFoundException for a missing key; use
		/// TryGetValue to probe.
		/// </summary>
		public TValue this[[NotNull]TKey key] => Value[key];

		public IEnumerable<TKey> Keys => Value.Keys;

		public IEnumerable<TValue> Values => Value.Values;

		public int Count => Value.Count;

		[Pure]
		public bool ContainsKey([NotNull]TKey key)
		{
			EnsureArg.IsNotNull(key, nameof(key));
			return Value.ContainsKey(key);
		}

		[Pure]
		public bool TryGetValue(TKey key, [CanBeNull] out TValue value) => Value.TryGetValue(key, out value);

		[Pure]
		public Map<TKey, TValue> Clear() => Empty;

		[Pure]
		public Map<TKey, TValue> Add([NotNull]TKey key, [CanBeNull]TValue value)
		{
			EnsureArg.IsNotNull(key, nameof(key));
			return Value.Add(key, value).FreezeMap();
		}

		[Pure]
		public Map<TKey, TValue> AddRange([CanBeNull]IEnumerable<(TKey, TValue)> items) => items.IsNull()
			? this
			: Value.AddRange(items.Select(i => new KeyValuePair<TKey, TValue>(i.Item1, i.Item2))).FreezeMap();

		[Pure]
		public Map<TKey, TValue> AddOrUpdate([NotNull]TKey key, [CanBeNull]TValue value)
			=> Value.SetItem(key, value).FreezeMap();

		[Pure]
		public Map<TKey, TValue> AddOrUpdateRange([CanBeNull]IEnumerable<(TKey, TValue)> items) => items.IsNull()
			? this
			: Value.SetItems(items.Select(i => new KeyValuePair<TKey, TValue>(i.Item1, i.Item2))).FreezeMap();

		[Pure]
		public Map<TKey, TValue> SetItem([NotNull]TKey key, [CanBeNull]TValue value) => AddOrUpdate(key, value);

		[Pure]
		public Map<TKey, TValue> SetItems([CanBeNull]IEnumerable<(TKey, TValue)> items) => AddOrUpdateRange(items);

		[Pure]
		public Map<TKey, TValue> Remove([NotNull]TKey key)
		{
			EnsureArg.IsNotNull(key, nameof(key));
			// Removing an absent key leaves the contents unchanged.
			return Value.Remove(key).FreezeMap();
		}

		[Pure]
		public Map<TKey, TValue> RemoveRange([NotNull]IEnumerable<TKey> keys)
		{
			EnsureArg.IsNotNull(keys, nameof(keys));
			return Value.RemoveRange(keys).FreezeMap();
		}

		[Pure]
		public Option<TResult> TryPick<TResult>([NotNull] System.Func<TKey, TValue, Option<TResult>> chooser)
		{
			EnsureArg.IsNotNull(chooser, nameof(chooser));
			// Applies chooser to each pair in the dictionary's enumeration order, which follows
			// key hashes rather than insertion, and returns the first result that has a value.
			return this.Select(i => chooser(i.Key, i.Value)).SelectMany(i => i).TryFirst();
		}

		[Pure]
		public bool TryPick<TResult>(System.Func<TKey, TValue, Option<TResult>> chooser, out TResult result) =>
			this.TryPick(chooser).TryGetValue(out result);

		[Pure]
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => Value.GetEnumerator();

		[Pure]
		IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable) Value).GetEnumerator();

		[Pure]
		public bool Equals(Map<TKey, TValue> other)
		{
			// Equal counts plus every pair of this map found in the other with an equal value
			// means both hold the same pairs, so order never matters.
			var theirs = other.Value;
			return Value.Count == theirs.Count && Value.All(i =>
				theirs.TryGetValue(i.Key, out var v) && EqualityComparer<TValue>.Default.Equals(i.Value, v));
		}

		[Pure]
		public override bool Equals(object obj) => obj is Map<TKey, TValue> m && Equals(m);

		[Pure]
		public override int GetHashCode()
		{
			var x = Value;
			// The cache is a field of this struct value, so a copy taken before the first call
			// computes its own.
			if (_HashCode == 0)
			{
				var hash = 1;

				foreach (var i in x)
				{
					// Each pair hash is added to a total that starts at 1, so the result does not
					// depend on enumeration order and the empty map hashes to 1. Unchecked overflow
					// wraps around silently.
					if (!i.IsNull())
						hash += i.GetHashCode();
				}

				_HashCode = hash;
			}

			return _HashCode;
		}

		[Pure]
		public static bool operator ==(Map<TKey, TValue> left, Map<TKey, TValue> right) => left.Equals(right);

		[Pure]
		public static bool operator !=(Map<TKey, TValue> left, Map<TKey, TValue> right) => !left.Equals(right);
	}

	public static class MapExt
	{
		public static Map<TKey, TResult> Map<TKey, TValue, TResult>(this Map<TKey, TValue> source,
		                                                          [NotNull]System.Func<TKey, TValue, TResult> mapping)
		{
			EnsureArg.IsNotNull(mapping, nameof(mapping));
			// Keys are kept and each value is replaced by mapping(key, value).
			return source.FreezeMap(i => i.Key, i => mapping(i.Key, i.Value));
		}

		public static Map<TKey, TValue> Filter<TKey, TValue>(this Map<TKey, TValue> source,
		                                                     [NotNull]System.Func<TKey, TValue, bool> predicate)
		{
			EnsureArg.IsNotNull(predicate, nameof(predicate));
			return source.Select(i => (Key: i.Key, Value: i.Value))
				.Where(i => predicate(i.Key, i.Value))
				.FreezeMap();
		}

		public static Map<TKey, TResult> Choose<TKey, TValue, TResult>(this Map<TKey, TValue> source,
		                                                               [NotNull]
		                                                               System.Func<TKey, TValue, Option<TResult>>
			                                                               mapping)
		{
			EnsureArg.IsNotNull(mapping, nameof(mapping));
			// Pairs whose mapping yields no value are dropped; the rest keep their key with the
			// unwrapped result.
			return source.Select(i => (Key: i.Key, Value: i.Value))
				.SelectMany(next => mapping(next.Key, next.Value).Map(i => (next.Key, i)))
				.FreezeMap();
		}
	}
}
