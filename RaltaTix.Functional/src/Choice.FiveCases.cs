/*
 * Holds exactly one value out of five possible types, tagged by a case number from 1 to 5; 0 or
 * any other number marks an invalid value, such as the struct's default. Values are built through
 * the implicit conversions from each type. They are read through Match, which dispatches on the
 * case number, or through the TryPick overloads, which split one case off and rebuild the rest as
 * a four-case Choice. Equality, hashing and ToString all key off the same case number.
 * Serialization stores that number plus a single "Value" entry, so the deserializing constructor
 * restores the same case.
 */
using System;
using System.Reactive.Linq;
using JetBrains.Annotations;
using System.Runtime.Serialization;

namespace RaltaTix.Functional
{
    /// <summary>
    /// Implements ISerializable so the formatter goes through GetObjectData and the private
    /// (SerializationInfo, StreamingContext) constructor, storing only the live value instead of
    /// all five fields.
    /// </summary>
    [Serializable]
    public struct Choice<T1, T2, T3, T4, T5> : IEquatable<Choice<T1, T2, T3, T4, T5>>, ISerializable
    {
        /// <summary>
        /// Case number: 1 to 5 select which value field is live, and 0, which is what a default
        /// struct holds, means invalid.
        /// </summary>
        private readonly  int _Index;

        /// <summary>
        /// One slot per case; only the slot matching _Index is ever read by Match, Equals,
        /// GetHashCode or GetObjectData.
        /// </summary>
        private readonly T1 _Value1;
        private readonly T2 _Value2;
        private readonly T3 _Value3;
        private readonly T4 _Value4;
        private readonly T5 _Value5;
        /// <summary>
        /// Lazily cached hash, where 0 means not yet computed; it is not readonly because
        /// GetHashCode writes it.
        /// </summary>
        private int _HashCode;

        /// <summary>
        /// Never assigned, so it holds the default struct with _Index 0; IsInvalid is true for it,
        /// and Match sends it to the invalid callback or throws.
        /// </summary>
        public static readonly Choice<T1, T2, T3, T4, T5> Invalid;

        /// <summary>
        /// Private, like the other four case constructors, so callers reach them through the
        /// implicit conversions. A struct constructor has to assign every field, so the unused
        /// slots get their type defaults.
        /// </summary>
        Choice(T1 value1)
        {
            this._HashCode = 0;
            _Index = 1;
            this._Value1 = value1;
            this._Value2 = default(T2);
            this._Value3 = default(T3);
            this._Value4 = default(T4);
            this._Value5 = default(T5);
        }
        Choice(T2 value2)
        {
            this._HashCode = 0;
            _Index = 2;
            this._Value2 = value2;
            this._Value1 = default(T1);
            this._Value3 = default(T3);
            this._Value4 = default(T4);
            this._Value5 = default(T5);
        }
        Choice(T3 value3)
        {
            this._HashCode = 0;
            _Index = 3;
            this._Value3 = value3;
            this._Value1 = default(T1);
            this._Value2 = default(T2);
            this._Value4 = default(T4);
            this._Value5 = default(T5);
        }
        Choice(T4 value4)
        {
            this._HashCode = 0;
            _Index = 4;
            this._Value4 = value4;
            this._Value1 = default(T1);
            this._Value2 = default(T2);
            this._Value3 = default(T3);
            this._Value5 = default(T5);
        }
        Choice(T5 value5)
        {
            this._HashCode = 0;
            _Index = 5;
            this._Value5 = value5;
            this._Value1 = default(T1);
            this._Value2 = default(T2);
            this._Value3 = default(T3);
            this._Value4 = default(T4);
        }

        public bool IsT1 { get { return _Index == 1; } }
        public bool IsT2 { get { return _Index == 2; } }
        public bool IsT3 { get { return _Index == 3; } }
        public bool IsT4 { get { return _Index == 4; } }
        public bool IsT5 { get { return _Index == 5; } }
        /// <summary>
        /// True for _Index 0 and for any number outside 1 to 5, which the deserializing constructor
        /// can store as read.
        /// </summary>
        public bool IsInvalid { get { return !IsT1 && !IsT2 && !IsT3 && !IsT4 && !IsT5; } }

        /// <summary>
        /// Calls exactly one of the five functions with the live value, so every case has to be
        /// handled. All five must be non-null even though only one runs. An invalid value goes to
        /// the optional invalid function; without one, Match throws InvalidException.
        /// </summary>
        [Pure]
        public TResult Match<TResult>([NotNull] Func<T1, TResult> f1,
                [NotNull] Func<T2, TResult> f2,
                [NotNull] Func<T3, TResult> f3,
                [NotNull] Func<T4, TResult> f4,
                [NotNull] Func<T5, TResult> f5,
                [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(f1, nameof(f1));
            EnsureArg.IsNotNull(f2, nameof(f2));
            EnsureArg.IsNotNull(f3, nameof(f3));
            EnsureArg.IsNotNull(f4, nameof(f4));
            EnsureArg.IsNotNull(f5, nameof(f5));

            // Dispatches on the stored case number rather than on field contents, so a live value
            // that is itself null or default still reaches its own function.
            switch (_Index)
            {
                case 1: return f1(_Value1);
                case 2: return f2(_Value2);
                case 3: return f3(_Value3);
                case 4: return f4(_Value4);
                case 5: return f5(_Value5);
                default:
                    if (invalid == null)
                    {
                        throw new InvalidException("Choice");
                    }

                    return invalid();
            }
        }

        /// <summary>
        /// Splits case 1 off. On success t1 gets the value and others is a default four-case
        /// Choice. Otherwise t1 is default and others carries the same value, tagged in the
        /// four-case Choice without T1. TResult has to be given explicitly, since no argument lets
        /// it be inferred.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T1 t1, out Choice<T2, T3, T4, T5> others) where TResult : T1
        {
            if (this.IsT1)
            {
                t1 = this._Value1;
                others = default(Choice<T2, T3, T4, T5>);
                return true;
            }

            t1 = default(T1);
            // This Match passes no invalid function, so calling TryPick on an invalid value throws
            // InvalidException instead of returning false. The T1 branch is unreachable here
            // because IsT1 was handled above.
            others =
                    this.Match(
                            (T1 _) => default(Choice<T2, T3, T4, T5>),
                            (T2 x) => (Choice<T2, T3, T4, T5>)x,
                            (T3 x) => (Choice<T2, T3, T4, T5>)x,
                            (T4 x) => (Choice<T2, T3, T4, T5>)x,
                            (T5 x) => (Choice<T2, T3, T4, T5>)x);
            return false;
        }
        /// <summary>
        /// Same pattern as the T1 overload, splitting off case 2; this and the following overloads
        /// keep the remaining types in their original order in the four-case Choice.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T2 t2, out Choice<T1, T3, T4, T5> others) where TResult : T2
        {
            if (this.IsT2)
            {
                t2 = this._Value2;
                others = default(Choice<T1, T3, T4, T5>);
                return true;
            }

            t2 = default(T2);
            others =
                    this.Match(
                            (T1 x) => (Choice<T1, T3, T4, T5>)x,
                            (T2 _) => default(Choice<T1, T3, T4, T5>),
                            (T3 x) => (Choice<T1, T3, T4, T5>)x,
                            (T4 x) => (Choice<T1, T3, T4, T5>)x,
                            (T5 x) => (Choice<T1, T3, T4, T5>)x);
            return false;
        }
        [Pure]
        public bool TryPick<TResult>(out T3 t3, out Choice<T1, T2, T4, T5> others) where TResult : T3
        {
            if (this.IsT3)
            {
                t3 = this._Value3;
                others = default(Choice<T1, T2, T4, T5>);
                return true;
            }

            t3 = default(T3);
            others =
                    this.Match(
                            (T1 x) => (Choice<T1, T2, T4, T5>)x,
                            (T2 x) => (Choice<T1, T2, T4, T5>)x,
                            (T3 _) => default(Choice<T1, T2, T4, T5>),
                            (T4 x) => (Choice<T1, T2, T4, T5>)x,
                            (T5 x) => (Choice<T1, T2, T4, T5>)x);
            return false;
        }
        [Pure]
        public bool TryPick<TResult>(out T4 t4, out Choice<T1, T2, T3, T5> others) where TResult : T4
        {
            if (this.IsT4)
            {
                t4 = this._Value4;
                others = default(Choice<T1, T2, T3, T5>);
                return true;
            }

            t4 = default(T4);
            others =
                    this.Match(
                            (T1 x) => (Choice<T1, T2, T3, T5>)x,
                            (T2 x) => (Choice<T1, T2, T3, T5>)x,
                            (T3 x) => (Choice<T1, T2, T3, T5>)x,
                            (T4 _) => default(Choice<T1, T2, T3, T5>),
                            (T5 x) => (Choice<T1, T2, T3, T5>)x);
            return false;
        }
        [Pure]
        public bool TryPick<TResult>(out T5 t5, out Choice<T1, T2, T3, T4> others) where TResult : T5
        {
            if (this.IsT5)
            {
                t5 = this._Value5;
                others = default(Choice<T1, T2, T3, T4>);
                return true;
            }

            t5 = default(T5);
            others =
                    this.Match(
                            (T1 x) => (Choice<T1, T2, T3, T4>)x,
                            (T2 x) => (Choice<T1, T2, T3, T4>)x,
                            (T3 x) => (Choice<T1, T2, T3, T4>)x,
                            (T4 x) => (Choice<T1, T2, T3, T4>)x,
                            (T5 _) => default(Choice<T1, T2, T3, T4>));
            return false;
        }

        /// <summary>
        /// The only public way to build a valid value: each conversion picks the private
        /// constructor for its source type, which sets the matching case number.
        /// </summary>
        public static implicit operator Choice<T1, T2, T3, T4, T5>(T1 t1) { return new Choice<T1, T2, T3, T4, T5>(t1); }
        public static implicit operator Choice<T1, T2, T3, T4, T5>(T2 t2) { return new Choice<T1, T2, T3, T4, T5>(t2); }
        public static implicit operator Choice<T1, T2, T3, T4, T5>(T3 t3) { return new Choice<T1, T2, T3, T4, T5>(t3); }
        public static implicit operator Choice<T1, T2, T3, T4, T5>(T4 t4) { return new Choice<T1, T2, T3, T4, T5>(t4); }
        public static implicit operator Choice<T1, T2, T3, T4, T5>(T5 t5) { return new Choice<T1, T2, T3, T4, T5>(t5); }

        /// <summary>
        /// Prints the friendly type name of the live case, a colon and the value's own text. An
        /// invalid value prints "invalid" rather than throwing, because an invalid callback is
        /// supplied.
        /// </summary>
        [Pure]
        public override string ToString()
        {
            return this.Match(
                    input => $"{typeof(T1).GetFriendlyName()}: {input}",
                    input => $"{typeof(T2).GetFriendlyName()}: {input}",
                    input => $"{typeof(T3).GetFriendlyName()}: {input}",
                    input => $"{typeof(T4).GetFriendlyName()}: {input}",
                    input => $"{typeof(T5).GetFriendlyName()}: {input}",
                    () => $"invalid");
        }

        /// <summary>
        /// Two values are equal only when they are in the same case and their live values compare
        /// equal through the static object.Equals. That call treats two nulls as equal and one null
        /// as unequal.
        /// </summary>
        [Pure]
        public bool Equals(Choice<T1, T2, T3, T4, T5> other)
        {
            if (this._Index != other._Index)
            {
                return false;
            }

            switch (this._Index)
            {
                case 1: return Equals(_Value1, other._Value1);
                case 2: return Equals(_Value2, other._Value2);
                case 3: return Equals(_Value3, other._Value3);
                case 4: return Equals(_Value4, other._Value4);
                case 5: return Equals(_Value5, other._Value5);
                // Reached only when both share the same out-of-range case number, so
                // other.IsInvalid holds and two invalid values compare equal.
                default: return other.IsInvalid;
            }
        }

        [Pure]
        public override bool Equals(object obj)
        {
            // A boxed Choice with different type arguments, or any other object, compares unequal.
            return obj is Choice<T1, T2, T3, T4, T5> && Equals((Choice<T1, T2, T3, T4, T5>)obj);
        }
        public static bool operator ==(Choice<T1, T2, T3, T4, T5> left, Choice<T1, T2, T3, T4, T5> right) { return left.Equals(right); }
        public static bool operator !=(Choice<T1, T2, T3, T4, T5> left, Choice<T1, T2, T3, T4, T5> right) { return !left.Equals(right); }

        /// <summary>
        /// The hash is (1 + value hash) * 31, with null counting as 0; a live value hashing to 5
        /// gives (1 + 5) * 31 = 186. The case number is not mixed in, so equal values in different
        /// cases share a hash and Equals tells them apart.
        /// </summary>
        [Pure]
        public override int GetHashCode()
        {
            // Only a nonzero hash is reused. A value whose hash is -1 gives (1 + -1) * 31 = 0, so
            // it is recomputed on every call.
            if (this._HashCode != 0) { return _HashCode; }

            // Keeps the addition and multiplication wrapping around even if the project compiles
            // with overflow checking on.
            unchecked
            {
                var h = 1;
                switch (_Index)
                {
                    case 1:
                        h += this._Value1 == null ? 0 : this._Value1.GetHashCode();
                        h *= 31;
                        break;
                    case 2:
                        h += this._Value2 == null ? 0 : this._Value2.GetHashCode();
                        h *= 31;
                        break;
                    case 3:
                        h += this._Value3 == null ? 0 : this._Value3.GetHashCode();
                        h *= 31;
                        break;
                    case 4:
                        h += this._Value4 == null ? 0 : this._Value4.GetHashCode();
                        h *= 31;
                        break;
                    case 5:
                        h += this._Value5 == null ? 0 : this._Value5.GetHashCode();
                        h *= 31;
                        break;
                    // Invalid values hash to 0 and leave the cache untouched.
                    default: return 0;
                }

                this._HashCode = h;
            }

            return this._HashCode;
        }

        /// <summary>
        /// Called by the formatter during deserialization. It reads "Index" first, because that
        /// decides which type the "Value" entry is read as.
        /// </summary>
        Choice(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            this._HashCode = 0;
            // The number is stored as read, so an out-of-range index yields an invalid value
            // rather than an error.
            var index = info.GetInt32("Index");
            this._Index = index;
            switch (index)
            {
                case 1:
                    _Value1 = (T1)info.GetValue("Value", typeof(T1));
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    break;
                case 2:
                    _Value2 = (T2)info.GetValue("Value", typeof(T2));
                    _Value1 = default(T1);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    break;
                case 3:
                    _Value3 = (T3)info.GetValue("Value", typeof(T3));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    break;
                case 4:
                    _Value4 = (T4)info.GetValue("Value", typeof(T4));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value5 = default(T5);
                    break;
                case 5:
                    _Value5 = (T5)info.GetValue("Value", typeof(T5));
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    break;
                // No "Value" entry is read here, matching GetObjectData, which writes none for an
                // invalid value.
                default:
                    _Value1 = default(T1);
                    _Value2 = default(T2);
                    _Value3 = default(T3);
                    _Value4 = default(T4);
                    _Value5 = default(T5);
                    break;
            }
        }

        /// <summary>
        /// Always writes "Index", and writes "Value" only for a live case; the deserializing
        /// constructor reads them back under the same names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            info.AddValue("Index", _Index);

            // Invalid values stop after the index, so a stored invalid value has no "Value" entry.
            if (IsInvalid) { return; }

            if (IsT1)
            {
                info.AddValue( "Value"
                             , this._Value1 );
            }
            else if (IsT2)
            {
                info.AddValue( "Value"
                             , this._Value2 );
            }
            else if (IsT3)
            {
                info.AddValue( "Value"
                             , this._Value3 );
            }
            else if (IsT4)
            {
                info.AddValue( "Value"
                             , this._Value4 );
            }
            else if (IsT5)
            {
                info.AddValue( "Value"
                             , this._Value5 );
            }
        }
    }
}
