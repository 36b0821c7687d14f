/*
 * Holds exactly one value out of six possible types, with `_Index` (1 to 6) recording which value
 * field is live and the other five left at their defaults. Values come in through the implicit
 * conversions from each type or through the serialization constructor; a `default` instance has
 * index 0 and counts as invalid. `Match` dispatches on `_Index` to one of six functions, and
 * `ToString` and every `TryPick` overload are built on it. Equality compares the index first and
 * then only the live value. `GetHashCode` caches its result, and `GetObjectData` writes the index
 * and value that the serialization constructor reads back.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    [Serializable]
    public struct Choice<T1, T2, T3, T4, T5, T6> : IEquatable<Choice<T1, T2, T3, T4, T5, T6>>, ISerializable
    {
        /// <summary>
        /// Selects the live value field: 1 to 6 for the six cases, 0 for a `default` instance. The
        /// serialization constructor can store any int here, and every value outside 1 to 6 is
        /// treated as invalid by `IsInvalid`, `Match`, `Equals` and `GetHashCode`.
        /// </summary>
        private readonly int _Index;
        private readonly T1 _Value1;
        private readonly T2 _Value2;
        private readonly T3 _Value3;
        private readonly T4 _Value4;
        private readonly T5 _Value5;
        private readonly T6 _Value6;
        
        /// <summary>
        /// Cached hash, where 0 means not yet computed. It is not readonly so `GetHashCode` can
        /// store into it, and because this is a struct the cache lives only in the instance the
        /// call was made on.
        /// </summary>
        private int _HashCode;

        /// <summary>
        /// Never assigned, so it holds the default struct with `_Index` 0, for which `IsInvalid` is
        /// true.
        /// </summary>
        public static readonly Choice<T1, T2, T3, T4, T5, T6> Invalid;
        
        /// <summary>
        /// Each private constructor sets its own case number and value, assigns every other field
        /// its default, and sets `_HashCode` to 0 so the hash is computed on first use.
        /// </summary>
        private Choice(T1 value1)
        {
            _HashCode = 0;
            _Index = 1;
            _Value1 = value1;
            _Value2 = default(T2);
            _Value3 = default(T3);
            _Value4 = default(T4);
            _Value5 = default(T5);
            _Value6 = default(T6);
        }

        private Choice(T2 value2)
        {
            _HashCode = 0;
            _Index = 2;
            _Value2 = value2;
            _Value1 = default(T1);
            _Value3 = default(T3);
            _Value4 = default(T4);
            _Value5 = default(T5);
            _Value6 = default(T6);
        }

        private Choice(T3 value3)
        {
            _HashCode = 0;
            _Index = 3;
            _Value3 = value3;
            _Value1 = default(T1);
            _Value2 = default(T2);
            _Value4 = default(T4);
            _Value5 = default(T5);
            _Value6 = default(T6);
        }

        private Choice(T4 value4)
        {
            _HashCode = 0;
            _Index = 4;
            _Value4 = value4;
            _Value1 = default(T1);
            _Value2 = default(T2);
            _Value3 = default(T3);
            _Value5 = default(T5);
            _Value6 = default(T6);
        }

        private Choice(T5 value5)
        {
            _HashCode = 0;
            _Index = 5;
            _Value5 = value5;
            _Value1 = default(T1);
            _Value2 = default(T2);
            _Value3 = default(T3);
            _Value4 = default(T4);
            _Value6 = default(T6);
        }

        private Choice(T6 value6)
        {
            _HashCode = 0;
            _Index = 6;
            _Value6 = value6;
            _Value1 = default(T1);
            _Value2 = default(T2);
            _Value3 = default(T3);
            _Value4 = default(T4);
            _Value5 = default(T5);
        }

        public bool IsT1 => _Index == 1;

        public bool IsT2 => _Index == 2;

        public bool IsT3 => _Index == 3;

        public bool IsT4 => _Index == 4;

        public bool IsT5 => _Index == 5;

        public bool IsT6 => _Index == 6;

        /// <summary>
        /// True for any index outside 1 to 6, for example 0 from `default` or 7 read from a
        /// serialized stream.
        /// </summary>
        public bool IsInvalid => !IsT1 && !IsT2 && !IsT3 && !IsT4 && !IsT5 && !IsT6;

        /// <summary>
        /// Matches a struct to one of the available options used to define it
        /// </summary>
        /// <typeparam name="TResult">The output type of the functions</typeparam>
        /// <param name="f1">The function used if this struct represents T1</param>
        /// <param name="f2">The function used if this struct represents T2</param>
        /// <param name="f3">The function used if this struct represents T3</param>
        /// <param name="f4">The function used if this struct represents T4</param>
        /// <param name="f5">The function used if this struct represents T5</param>
        /// <param name="f6">The function used if this struct represents T6</param>
        /// <returns>The output type of the match in the given function</returns>
        [Pure]
        public TResult Match<TResult>([NotNull] Func<T1, TResult> f1, [NotNull] Func<T2, TResult> f2, [NotNull] Func<T3, TResult> f3, [NotNull] Func<T4, TResult> f4, [NotNull] Func<T5, TResult> f5, [NotNull] Func<T6, TResult> f6, [CanBeNull] Func<TResult> invalid = null)
        {
            // All six functions are checked even though only one runs, so a null function throws
            // `ArgumentNullException` whichever case is live.
            EnsureArg.IsNotNull(f1, nameof(f1));
            EnsureArg.IsNotNull(f2, nameof(f2));
            EnsureArg.IsNotNull(f3, nameof(f3));
            EnsureArg.IsNotNull(f4, nameof(f4));
            EnsureArg.IsNotNull(f5, nameof(f5));
            EnsureArg.IsNotNull(f6, nameof(f6));

            // The `invalid` fallback is not null-checked. It is used only when the index is
            // outside 1 to 6, and without it that case throws `InvalidException` naming the
            // struct.
            switch (_Index)
            {
                case 1:
                    return f1(_Value1);
                case 2:
                    return f2(_Value2);
                case 3:
                    return f3(_Value3);
                case 4:
                    return f4(_Value4);
                case 5:
                    return f5(_Value5);
                case 6:
                    return f6(_Value6);
                default:
                    if (invalid == null)
                        throw new InvalidException(nameof(Choice<T1, T2, T3, T4, T5, T6>));
                    return invalid();
            }
        }

        /// <summary>
        /// On a T1 this returns true with the value and a default (index 0) five-case Choice.
        /// Otherwise `t1` is default and the `Match` below rewraps the live value as the five-case
        /// Choice of the remaining types. No fallback is passed to `Match`, so an invalid instance
        /// throws `InvalidException` from there.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T1 t1, out Choice<T2, T3, T4, T5, T6> others) where TResult : T1
        {
            if (IsT1)
            {
                t1 = _Value1;
                others = default(Choice<T2, T3, T4, T5, T6>);
                return true;
            }

            t1 = default(T1);

            // The first lambda is never reached because the T1 case returned above; each `x => x`
            // converts the live value into the five-case Choice through its implicit conversion.
            others = Match(
                _ => default(Choice<T2, T3, T4, T5, T6>),
                x => x,
                x => x,
                x => x,
                x => x,
                x => x);

            return false;
        }

        /// <summary>
        /// Same pattern as the T1 overload with T2 removed; for example a Choice holding a T4
        /// returns false and `others` holds that T4.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T2 t2, out Choice<T1, T3, T4, T5, T6> others) where TResult : T2
        {
            if (IsT2)
            {
                t2 = _Value2;
                others = default(Choice<T1, T3, T4, T5, T6>);
                return true;
            }

            t2 = default(T2);

            others = Match(
                x => x,
                _ => default(Choice<T1, T3, T4, T5, T6>),
                x => x,
                x => x,
                x => x,
                x => x);

            return false;

        }

        /// <summary>
        /// Same pattern with T3 removed; a Choice holding a T1 yields false and `others` holding
        /// that T1.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T3 t3, out Choice<T1, T2, T4, T5, T6> others) where TResult : T3
        {
            if (IsT3)
            {
                t3 = _Value3;
                others = default(Choice<T1, T2, T4, T5, T6>);
                return true;
            }

            t3 = default(T3);

            others = Match(
                x => x,
                x => x,
                _ => default(Choice<T1, T2, T4, T5, T6>),
                x => x,
                x => x,
                x => x);

            return false;
        }

        /// <summary>
        /// Same pattern with T4 removed; an invalid instance throws from `Match` rather than
        /// returning false.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T4 t4, out Choice<T1, T2, T3, T5, T6> others) where TResult : T4
        {
            if (IsT4)
            {
                t4 = _Value4;
                others = default(Choice<T1, T2, T3, T5, T6>);
                return true;
            }

            t4 = default(T4);

            others = Match(
                x => x,
                x => x,
                x => x,
                _ => default(Choice<T1, T2, T3, T5, T6>),
                x => x,
                x => x);

            return false;
        }

        /// <summary>
        /// Same pattern with T5 removed; on success `others` is the default five-case Choice, not a
        /// wrapped value.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T5 t5, out Choice<T1, T2, T3, T4, T6> others) where TResult : T5
        {
            if (IsT5)
            {
                t5 = _Value5;
                others = default(Choice<T1, T2, T3, T4, T6>);
                return true;
            }

            t5 = default(T5);

            others = Match(
                x => x,
                x => x,
                x => x,
                x => x,
                _ => default(Choice<T1, T2, T3, T4, T6>),
                x => x);

            return false;
        }

        /// <summary>
        /// Same pattern with T6 removed, leaving a Choice over T1 to T5.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T6 t6, out Choice<T1, T2, T3, T4, T5> others) where TResult : T6
        {
            if (IsT6)
            {
                t6 = _Value6;
                others = default(Choice<T1, T2, T3, T4, T5>);
                return true;
            }

            t6 = default(T6);

            others = Match(
                x => x,
                x => x,
                x => x,
                x => x,
                x => x,
                _ => default(Choice<T1, T2, T3, T4, T5>));

            return false;
        }

        /// <summary>
        /// These conversions are the public way to build a valid instance; each one calls the
        /// private constructor for its case.
        /// </summary>
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T1 t1) => new Choice<T1, T2, T3, T4, T5, T6>(t1);
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T2 t2) => new Choice<T1, T2, T3, T4, T5, T6>(t2);
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T3 t3) => new Choice<T1, T2, T3, T4, T5, T6>(t3);
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T4 t4) => new Choice<T1, T2, T3, T4, T5, T6>(t4);
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T5 t5) => new Choice<T1, T2, T3, T4, T5, T6>(t5);
        public static implicit operator Choice<T1, T2, T3, T4, T5, T6>(T6 t6) => new Choice<T1, T2, T3, T4, T5, T6>(t6);

        [Pure]
        public override string ToString()
        {
            // The type name comes from `GetFriendlyName`, so an `int` held as T1 with value 5
            // prints "Int32: 5". The fallback makes an invalid instance print "invalid" instead of
            // throwing.
            return Match(
                input => $"{typeof(T1).GetFriendlyName()}: {input}",
                input => $"{typeof(T2).GetFriendlyName()}: {input}",
                input => $"{typeof(T3).GetFriendlyName()}: {input}",
                input => $"{typeof(T4).GetFriendlyName()}: {input}",
                input => $"{typeof(T5).GetFriendlyName()}: {input}",
                input => $"{typeof(T6).GetFriendlyName()}: {input}",
                () => "invalid"
            );
        }

        [Pure]
        public bool Equals(Choice<T1, T2, T3, T4, T5, T6> other)
        {
            // Different cases are never equal, even when the values match, for example the same
            // string held as T1 and as T2.
            if (_Index != other._Index)
                return false;

            switch (_Index)
            {
                case 1:
                    // This resolves to the static `object.Equals`, which treats two nulls as equal
                    // and otherwise defers to the value's own `Equals`.
                    return Equals(_Value1, other._Value1);
                case 2:
                    return Equals(_Value2, other._Value2);
                case 3:
                    return Equals(_Value3, other._Value3);
                case 4:
                    return Equals(_Value4, other._Value4);
                case 5:
                    return Equals(_Value5, other._Value5);
                case 6:
                    return Equals(_Value6, other._Value6);
                default:
                    // Any two invalid instances compare equal even if their raw indexes differ,
                    // for example 0 and 9.
                    return other.IsInvalid;
            }
        }

        [Pure]
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            // Only a boxed Choice with the same six type arguments can match; every other object
            // gives false.
            return obj is Choice<T1, T2, T3, T4, T5, T6> x && Equals(x);
        }

        public static bool operator ==(Choice<T1, T2, T3, T4, T5, T6> left, Choice<T1, T2, T3, T4, T5, T6> right) =>
            left.Equals(right);

        public static bool operator !=(Choice<T1, T2, T3, T4, T5, T6> left, Choice<T1, T2, T3, T4, T5, T6> right) =>
            !left.Equals(right);

        /// <summary>
        /// The hash is (1 + value hash) * 31, with a null value counting as 0; a value hash of 10
        /// gives 341. The index is not mixed in, which agrees with `Equals` since equal instances
        /// share a case.
        /// </summary>
        [Pure]
        public override int GetHashCode() {
            // A computed hash of 0 cannot be told apart from "not computed", so it is recomputed
            // on each call.
            if (_HashCode != 0) return _HashCode;
            var h = 1;
            switch (_Index) {
                case 1:
                    h += _Value1 == null ? 0 : _Value1.GetHashCode();
                    h *= 31;
                    break;
                case 2:
                    h += _Value2 == null ? 0 : _Value2.GetHashCode();
                    h *= 31;
                    break;
                case 3:
                    h += _Value3 == null ? 0 : _Value3.GetHashCode();
                    h *= 31;
                    break;
                case 4:
                    h += _Value4 == null ? 0 : _Value4.GetHashCode();
                    h *= 31;
                    break;
                case 5:
                    h += _Value5 == null ? 0 : _Value5.GetHashCode();
                    h *= 31;
                    break;
                case 6:
                    h += _Value6 == null ? 0 : _Value6.GetHashCode();
                    h *= 31;
                    break;
                default:
                    // Invalid instances return 0 without caching; this agrees with `Equals`, which
                    // treats all invalid instances as equal.
                    return 0;
            }
            _HashCode = h;
            return _HashCode;
        }
        
        /// <summary>
        /// Reads "Index" and, for cases 1 to 6 only, "Value" as the matching type. Any other index
        /// leaves every value at its default and keeps the raw index, producing an invalid
        /// instance.
        /// </summary>
        Choice(SerializationInfo info, StreamingContext context)
        {
            _HashCode = 0;
            
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            var index = info.GetInt32("Index");
            _Index = index;
            
            switch (index) {
                case 1:
                    _Value1 = (T1)info.GetValue("Value", typeof(T1));
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    _Value6 = default(T6);
                    break;
                case 2:
                    _Value2 = (T2)info.GetValue("Value", typeof(T2));
                    _Value1 = default(T1);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    _Value6 = default(T6);
                    break;
                case 3:
                    _Value3 = (T3)info.GetValue("Value", typeof(T3));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    _Value6 = default(T6);
                    break;
                case 4:
                    _Value4 = (T4)info.GetValue("Value", typeof(T4));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value5 = default(T5);
                    _Value6 = default(T6);
                    break;
                case 5:
                    _Value5 = (T5)info.GetValue("Value", typeof(T5));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value6 = default(T6);
                    break;
                case 6:
                    _Value6 = (T6)info.GetValue("Value", typeof(T6));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    break;
                default:
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    _Value6 = default(T6);
                    break;
            }
        }
        
        /// <summary>
        /// Writes "Index" always and "Value" only for a valid case, which mirrors what the
        /// serialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));
            info.AddValue("Index", _Index);
            // An invalid instance stores no "Value" entry, and the constructor's default branch
            // never asks for one.
            if (IsInvalid) return;
            if (IsT1)
                info.AddValue("Value", _Value1);
            else if (IsT2)
                info.AddValue("Value", _Value2);
            else if (IsT3)
                info.AddValue("Value", _Value3);
            else if (IsT4)
                info.AddValue("Value", _Value4);
            else if (IsT5)
                info.AddValue("Value", _Value5);
            else if (IsT6)
                info.AddValue("Value", _Value6);
        }
    }
}
