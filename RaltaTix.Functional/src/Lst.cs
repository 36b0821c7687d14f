using JetBrains.Annotations;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace RaltaTix.Functional
{

    [Serializable]
    public partial struct Lst<T> : IReadOnlyList<T>, IEquatable<Lst<T>>
    {
        public static readonly Lst<T> Empty = new Lst<T>(ImmutableList<T>.Empty);

        ImmutableList<T> Value
        {
            // A default(Lst<T>) leaves _Value null, so this falls back to the shared empty list. A
            // default value therefore behaves as, and compares equal to, Empty.
            get { return _Value ?? Lst<T>.Empty.Value; }
        }

        [CanBeNull] readonly ImmutableList<T> _Value;

        /// <summary>
        /// Zero means the hash has not been computed yet. A list whose hash really comes out as 0
        /// is rehashed on every call.
        /// </summary>
        int _HashCode;

        public Lst([CanBeNull] IEnumerable<T> items)
        {
            _HashCode = 0;
            // The source is enumerated once here, so later changes to it do not reach this list.
            _Value = items.IsNull() ? ImmutableList<T>.Empty : items.ToImmutableList();
        }

        public Lst([CanBeNull] ImmutableList<T> items)
        {
            _HashCode = 0;
            // Null is stored as the empty list, so the default-value fallback is the only source
            // of a null _Value.
            _Value = items ?? ImmutableList<T>.Empty;
        }

        #region Static API start

        [Pure]
        public static Lst<T> Create([CanBeNull] ImmutableList<T> items)
        {
            return new Lst<T>(items);
        }

        [Pure]
        public static Lst<T> Create([CanBeNull] IEnumerable<T> items)
        {
            return new Lst<T>(items);
        }
        #endregion

        /// <summary>
        /// Where is lazy, but Create enumerates it at once, so the predicate runs during Filter and
        /// not when the result is read.
        /// </summary>
        [Pure]
        public Lst<T> Filter([NotNull] Func<T, bool> predicate) => Create(Value.Where(predicate));

        [Pure]
        public Lst<T> Where([NotNull] Func<T, bool> predicate) => this.Filter(predicate);

        /// <summary>
        ///     Returns the index in this list of the first occurrence of the specified element,
        ///     or -1 if the list does not contain this element.
        /// </summary>
        /// <param name="value">The object to locate in this list. The value can be <c>null</c>.</param>
        /// <returns>The index in this list of the first occurrence of <paramref name="value" />, if found; otherwise, -1.</returns>
        [Pure]
        public int IndexOf([CanBeNull] T value) => Value.IndexOf(value);

        /// <summary>
        ///     Returns an empty list.
        /// </summary>
        [Pure]
        public Lst<T> Clear() => Empty;

        [Pure]
        public int IndexOf([CanBeNull] T item, int index, int count, [NotNull] IEqualityComparer<T> equalityComparer) =>
            Value.IndexOf(item, index, count, equalityComparer);

        [Pure]
        public Lst<T> Add([CanBeNull] T value) => Create(Value.Add(value));

        [Pure]
        public Lst<T> AddRange([CanBeNull] IEnumerable<T> items) => items.IsNull()
            ? this
            : Create(Value.AddRange(items));

        /// <summary>
        ///     Inserts an element into this list at the specified index.
        /// </summary>
        /// <param name="index">
        ///     The zero-based index at which <paramref name="element" /> should be inserted.
        /// </param>
        /// <param name="element">The element to insert. The value can be <c>null</c>.</param>
        /// <returns>A new immutable list with the element inserted.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="index" /> is less than 0 -or-
        ///     <paramref name="index" /> is greater than <see cref="Count" />.
        /// </exception>
        [Pure]
        public Lst<T> Insert(int index, [CanBeNull] T element) => Create(Value.Insert(index, element));

        /// <summary>
        ///     Inserts the elements of a collection into this list at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which the new elements should be inserted.</param>
        /// <param name="items">The collection whose elements should be inserted into the list.</param>
        /// <returns>
        ///     A new immutable list that contains the original list's elements and the items from <paramref name="items" />
        ///     inserted at <paramref name="index" />, or this list if <paramref name="items" /> is <c>null</c>.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="index" /> is less than 0 -or-
        ///     <paramref name="index" /> is greater than <see cref="Count" />.
        /// </exception>
        [Pure]
        public Lst<T> InsertRange(int index, [CanBeNull] IEnumerable<T> items) => items.IsNull()
            ? this
            : Create(Value.InsertRange(index, items));

        /// <summary>
        ///     Removes the first occurrence of a specified element from this list.
        /// </summary>
        /// <param name="value">The element to remove.</param>
        /// <returns>A new list with the element removed.</returns>
        [Pure]
        public Lst<T> Remove([CanBeNull] T value) => Create(Value.Remove(value));

        /// <summary>Removes the first occurrence of a specified element from this list.</summary>
        /// <param name="value">The element to remove.</param>
        /// <param name="equalityComparer">
        ///     The equality comparer to use in the search.
        ///     If <c>null</c>, <see cref="EqualityComparer{T}.Default" /> is used.
        /// </param>
        /// <returns>A new list with the element removed.</returns>
        [Pure]
        public Lst<T> Remove([CanBeNull] T value, [NotNull] IEqualityComparer<T> equalityComparer) =>
            Create(Value.Remove(value, equalityComparer));

        /// <summary>
        ///     Removes the all the elements that match the conditions defined by the specified predicate from this list which are
        ///     found by the specified predicate.
        /// </summary>
        /// <param name="match">The delegate that defines the conditions of the elements to remove.</param>
        /// <returns>
        ///     A new list without the elements that match <paramref name="match" />.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="match" />is <c>null</c>.</exception>
        [Pure]
        public Lst<T> RemoveAll([NotNull] Func<T, bool> match)
        {
            EnsureArg.IsNotNull(match, nameof(match));
            // ImmutableList.RemoveAll takes a Predicate<T>, and a Func<T, bool> does not convert
            // to it, so the call goes through a lambda.
            return Create(Value.RemoveAll(i => match(i)));
        }

        /// <summary>
        ///     Removes a range of elements from this list.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range of elements to remove.</param>
        /// <param name="count">The number of elements to remove.</param>
        /// <returns>A new sequence that contains the elements of the current sequence except those in the specified range.</returns>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="index" /> is less than 0 -or-
        ///     <paramref name="index" /> is equal to or greater than <see cref="Count" />.
        /// </exception>
        [Pure]
        public Lst<T> RemoveRange(int index, int count) => Create(Value.RemoveRange(index, count));

        /// <summary>
        /// Throws ArgumentOutOfRangeException unless index is in 0..Count-1.
        /// </summary>
        [Pure]
        public Lst<T> RemoveAt(int index) => Create(Value.RemoveAt(index));

        [Pure]
        public Lst<T> SetItem(int index, [CanBeNull] T value) => Create(Value.SetItem(index, value));

        /// <summary>
        /// Only the first match is replaced. ImmutableList throws ArgumentException if oldValue is
        /// not found.
        /// </summary>
        [Pure]
        public Lst<T> Replace(
            [CanBeNull] T oldValue,
            [CanBeNull] T newValue,
            [NotNull] IEqualityComparer<T> equalityComparer) =>
            Create(Value.Replace(oldValue, newValue, equalityComparer));

        [Pure]
        public IEnumerator<T> GetEnumerator() => Value.GetEnumerator();

        #region Interface implementation

        [Pure]
        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)Value).GetEnumerator();

        public int Count
        {
            get
            {
                return Value.Count;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException outside 0..Count-1, which includes every index on an
        /// empty list.
        /// </summary>
        [CanBeNull]
        public T this[int index] => Value[index];

        #endregion

        #region Equality overloads

        [Pure]
        public override bool Equals(object obj)
        {
            // A boxed Lst<T> of the same T is compared by elements. Anything else, including null,
            // gives false.
            if (obj is Lst<T> t) return Equals(t);
            return false;
        }

        /// <summary>
        /// Order counts and elements use T's default equality, so [1,2] differs from [2,1] and two
        /// empty lists are equal.
        /// </summary>
        [Pure]
        public bool Equals(Lst<T> other) => Value.SequenceEqual(other.Value);

        [Pure]
        public override int GetHashCode()
        {
            var value = Value;
            if (_HashCode != 0) return _HashCode;
            unchecked
            {
                // Order-sensitive polynomial hash that fits SequenceEqual. For element hashes 5
                // then 7: 1*31+5=36, then 36*31+7=1123. A null element adds 0 but still multiplies
                // by 31.
                int hash = 1;
                foreach (var item in value)
                {
                    hash *= 31;
                    if (item != null)
                        hash += item.GetHashCode();
                }
                // The value is cached only in the struct copy this method runs on.
                _HashCode = hash;
            }
            return _HashCode;
        }

        /// <summary>
        /// Equality compares elements, not references.
        /// </summary>
        public static bool operator ==(Lst<T> lst1, Lst<T> lst2) => lst1.Equals(lst2);

        public static bool operator !=(Lst<T> lst1, Lst<T> lst2) => !(lst1 == lst2);
        #endregion
    }
}
