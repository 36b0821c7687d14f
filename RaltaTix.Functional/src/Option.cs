/*
 * Holds an optional value as a struct in which IsSome says whether _Value counts, and every
 * accessor checks IsSome first. Values come in through the implicit conversions or the internal
 * constructor. Match, IfNone and TryGetValue take them out, Select, Map and Bind skip their
 * function when there is no value, and enumeration yields zero items or one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    /// <summary>
    /// Zero or one value. default(Option&lt;T&gt;) is None; a Some is built through Prelude or the
    /// conversion from T, where null becomes None as in Prelude.Optional.
    /// </summary>
    [Serializable]
    public struct Option<T> : IEnumerable<T>
    {
        /// <summary>
        /// default leaves IsSome false, so None needs no value.
        /// </summary>
        public static readonly Option<T> None = default;

        readonly T _Value;

        internal Option(T value, bool isSome)
        {
            _Value = value;
            IsSome = isSome;
        }

        public bool IsSome { get; }

        public static implicit operator Option<T>(T value) => Prelude.Optional(value);

        public static implicit operator Option<T>(OptionNone _) => None;

        [Pure]
        public TResult Match<TResult>([NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none) =>
            IsSome ? some(_Value) : none();

        /// <summary>
        /// The null check sits on the None path only, so a null none throws only when there is no
        /// value.
        /// </summary>
        [Pure]
        public T IfNone([NotNull] Func<T> none) =>
            IsSome ? _Value : (none ?? throw new ArgumentNullException(nameof(none)))();

        [Pure]
        public T IfNone(T none) => IsSome ? _Value : none;

        /// <summary>
        /// Unlike IfNone, a null none gives default(T) here instead of throwing.
        /// </summary>
        [Pure]
        public T IfNoneUnsafe(Func<T> none) => IsSome ? _Value : none == null ? default : none();

        /// <summary>
        /// The mapping's result is wrapped as Some even when it is null, unlike the implicit
        /// conversion from T.
        /// </summary>
        [Pure]
        public Option<TResult> Select<TResult>([NotNull] Func<T, TResult> mapping) =>
            IsSome ? new Option<TResult>(mapping(_Value), true) : Option<TResult>.None;

        [Pure]
        public Option<TResult> Map<TResult>([NotNull] Func<T, TResult> mapping) => Select(mapping);

        [Pure]
        public Option<TResult> Bind<TResult>([NotNull] Func<T, Option<TResult>> binder) =>
            IsSome ? binder(_Value) : Option<TResult>.None;

        /// <summary>
        /// On None, value receives whatever _Value holds, which for None is default(T); read it
        /// only when true comes back.
        /// </summary>
        public bool TryGetValue(out T value)
        {
            value = _Value;
            return IsSome;
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (IsSome)
                yield return _Value;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary> The value-less None, converted to any Option&lt;T&gt;. </summary>
    public struct OptionNone
    {
        public static readonly OptionNone Default = default;
    }
}
