/*
 * Defines closed unions of two, three or four types held in one struct, plus a static helper that
 * builds them. Each Choice struct stores a case index and one slot per type. A private constructor
 * per type sets the index and fills only its own slot, and each type argument has a public
 * implicit conversion that calls it; default and Invalid leave the index at 0, which matches no
 * case. Match dispatches on the index to one caller-supplied function, and ToString and the three-
 * and four-way TryPick overloads are built on it. Equality and hashing read only the index and the
 * active slot, and serialization writes the index first, then the active value under one shared
 * key.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;
namespace RaltaTix.Functional
{
    /// <summary>
    /// Factory overloads that let a caller name all type arguments and pass one value. Each body
    /// just returns the argument, and the target struct's implicit conversion puts it in the case
    /// that matches the argument's static type. If two type arguments are the same type, the call
    /// is ambiguous and will not compile.
    /// </summary>
    public static class Choice
    {
        [Pure]
        public static Choice<T1, T2> From<T1, T2>(T1 t1) => t1;
        [Pure]
        public static Choice<T1, T2> From<T1, T2>(T2 t2) => t2;

        /// <summary>
        /// With three type arguments, the overload is chosen by the argument's static type, so
        /// passing a T2 value gives a Choice whose IsT2 is true.
        /// </summary>
        [Pure]
        public static Choice<T1, T2, T3> From<T1, T2, T3>(T1 t1) => t1;
        [Pure]
        public static Choice<T1, T2, T3> From<T1, T2, T3>(T2 t2) => t2;
        [Pure]
        public static Choice<T1, T2, T3> From<T1, T2, T3>(T3 t3) => t3;

        [Pure]
        public static Choice<T1, T2, T3, T4> From<T1, T2, T3, T4>(T1 t1) => t1;
        [Pure]
        public static Choice<T1, T2, T3, T4> From<T1, T2, T3, T4>(T2 t2) => t2;
        [Pure]
        public static Choice<T1, T2, T3, T4> From<T1, T2, T3, T4>(T3 t3) => t3;
        [Pure]
        public static Choice<T1, T2, T3, T4> From<T1, T2, T3, T4>(T4 t4) => t4;

        /// <summary>
        /// The five- and six-way overloads follow the same pattern and rely on the implicit
        /// conversions of those wider Choice types.
        /// </summary>
        [Pure]
        public static Choice<T1, T2, T3, T4, T5> From<T1, T2, T3, T4, T5>(T1 t1) => t1;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5> From<T1, T2, T3, T4, T5>(T2 t2) => t2;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5> From<T1, T2, T3, T4, T5>(T3 t3) => t3;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5> From<T1, T2, T3, T4, T5>(T4 t4) => t4;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5> From<T1, T2, T3, T4, T5>(T5 t5) => t5;

        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T1 t1) => t1;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T2 t2) => t2;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T3 t3) => t3;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T4 t4) => t4;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T5 t5) => t5;
        [Pure]
        public static Choice<T1, T2, T3, T4, T5, T6> From<T1, T2, T3, T4, T5, T6>(T6 t6) => t6;
    }

    /// <summary>
    /// Umbrella type Choice. Provides inline mechanism for 2 types in single container.
    /// Can be in 1 of states: T1, T2 or Invalid.
    /// </summary>
    /// <typeparam name="T1">First state possible type.</typeparam>
    /// <typeparam name="T2">Second state possible type.</typeparam>
    [Serializable]
    public struct Choice<T1, T2> : IEquatable<Choice<T1, T2>>, ISerializable
    {
        /// <summary>
        /// Case tags start at 1, so the zero index of a default-initialized struct, including
        /// Invalid, belongs to no case.
        /// </summary>
        private const int Index1 = 1;
        private const int Index2 = 2;

        /// <summary>
        /// _Index alone decides which slot holds data. Every constructor sets the other slot to
        /// default, so Equals and GetHashCode read only the slot the index names.
        /// </summary>
        private readonly int _Index;
        private readonly T1 _Value1;
        private readonly T2 _Value2;
        /// <summary>
        /// Caches the computed hash, with 0 meaning not yet computed, so a value whose hash comes
        /// out as 0 is recomputed on every call. The field is not readonly because GetHashCode
        /// writes to it; when the call runs on a copy of the struct, only that copy is updated.
        /// </summary>
        private int _HashCode;

        /// <summary>
        /// Never assigned, so it holds the default struct: index 0, both slots default, and
        /// IsInvalid true.
        /// </summary>
        public static readonly Choice<T1, T2> Invalid;

        /// <summary>
        /// Clears the hash cache so the first GetHashCode call computes it from the newly stored
        /// value.
        /// </summary>
        private Choice(T1 value1)
        {
            _HashCode = 0;
            _Index = Index1;
            _Value1 = value1;
            _Value2 = default;
        }

        private Choice(T2 value2)
        {
            _HashCode = 0;
            _Index = Index2;
            _Value2 = value2;
            _Value1 = default;
        }
        public bool IsT1 => _Index == Index1;
        public bool IsT2 => _Index == Index2;
        /// <summary>
        /// True for index 0 and for any other number besides 1 and 2, which the deserializing
        /// constructor can store as-is.
        /// </summary>
        public bool IsInvalid => !IsT1 && !IsT2;

        /// <summary>
        /// Calls exactly one function, chosen by _Index, and returns its result. Both case
        /// functions are checked for null up front, even though only one of them runs. For an
        /// Invalid value, a null handler causes InvalidException to be thrown; otherwise the
        /// handler's result is returned. For example, a Choice&lt;int, string&gt; built from "ab"
        /// with f2 = s =&gt; s.Length returns 2.
        /// </summary>
        [Pure]
        public TResult Match<TResult>(
            [NotNull] Func<T1, TResult> f1,
            [NotNull] Func<T2, TResult> f2,
            [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(f1, nameof(f1));
            EnsureArg.IsNotNull(f2, nameof(f2));

            switch (_Index)
            {
            case Index1:
                return f1(_Value1);
            case Index2:
                return f2(_Value2);
            default:
                if (invalid == null)
                {
                    throw new InvalidException("Choice");
                }

                return invalid();
            }
        }

        /// <summary>
        /// Returns true with t1 set when the value is in the T1 case. Otherwise it returns false
        /// with t2 set to the stored T2 slot, which is simply default(T2) for an Invalid value.
        /// TResult appears in no argument, so the caller must write it out explicitly.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T1 t1, out T2 t2) where TResult : T1
        {
            if (IsT1)
            {
                t1 = _Value1;
                t2 = default;
                return true;
            }

            t1 = default;
            t2 = _Value2;
            return false;
        }

        /// <summary>
        /// Mirror of the overload above with T2 placed first: true only in the T2 case, and
        /// otherwise false with t1 copied from its slot.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T2 t2, out T1 t1) where TResult : T2
        {
            if (IsT2)
            {
                t2 = _Value2;
                t1 = default;
                return true;
            }

            t2 = default;
            t1 = _Value1;
            return false;
        }

        /// <summary>
        /// These conversions are how values get into a Choice. Assigning a T1 value to a
        /// Choice&lt;T1, T2&gt; variable runs the private T1 constructor and sets index 1.
        /// </summary>
        public static implicit operator Choice<T1, T2>(T1 t1) => new Choice<T1, T2>(t1);
        public static implicit operator Choice<T1, T2>(T2 t2) => new Choice<T1, T2>(t2);

        #region ToString

        /// <summary>
        /// Uses Match with an invalid handler, so it returns "invalid" instead of throwing. A valid
        /// value is formatted as the name Ext.GetFriendlyName gives for its case type, then ": ",
        /// then the value through interpolation. A null stored value leaves nothing after the
        /// colon.
        /// </summary>
        [Pure]
        public override string ToString() =>
            Match(
                input => $"{Ext.GetFriendlyName(typeof(T1))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T2))}: {input}",
                () => "invalid");

        #endregion

        #region Equals

        /// <summary>
        /// Two values are equal only when their indices match and, for a valid case, object.Equals
        /// on the active slots returns true. A T1 value and a T2 value are never equal, even if the
        /// stored objects are.
        /// </summary>
        [Pure]
        public bool Equals(Choice<T1, T2> other)
        {
            if (_Index != other._Index)
            {
                return false;
            }

            switch (_Index)
            {
            case Index1:
                // With two arguments this resolves to the static object.Equals, so two null slots
                // count as equal and value-type slots are boxed before comparison.
                return Equals(_Value1, other._Value1);
            case Index2:
                return Equals(_Value2, other._Value2);
            default:
                // Reached only when both indices are equal and neither is 1 nor 2, so other is
                // invalid too and this always returns true.
                return other.IsInvalid;
            }
        }

        /// <summary>
        /// Any object that is not a boxed Choice&lt;T1, T2&gt; with the same type arguments, null
        /// included, is unequal.
        /// </summary>
        [Pure]
        public override bool Equals(object obj) => obj is Choice<T1, T2> choice && Equals(choice);

        /// <summary>
        /// Both operators forward to Equals, so Invalid == default(Choice&lt;T1, T2&gt;) is true.
        /// </summary>
        public static bool operator ==(Choice<T1, T2> left, Choice<T1, T2> right) => left.Equals(right);

        public static bool operator !=(Choice<T1, T2> left, Choice<T1, T2> right) => !left.Equals(right);

        #endregion Equals

        #region HashCode

        /// <summary>
        /// Adds the active slot's hash to a seed of 1 and multiplies by 31. For example, a stored
        /// value hashing to 10 gives (1 + 10) * 31 = 341, and a null value gives 31. The index is
        /// not mixed in, so different cases holding values with equal hashes get the same number,
        /// and Equals then tells them apart.
        /// </summary>
        [Pure]
        public override int GetHashCode()
        {
            if (_HashCode != 0)
            {
                return _HashCode;
            }
            var hashCode = 1;
            switch (_Index)
            {
            case Index1:
                // A null stored value contributes 0 to the hash.
                hashCode = (hashCode + (_Value1 == null ? 0 : _Value1.GetHashCode())) * 31;
                break;
            case Index2:
                hashCode = (hashCode + (_Value2 == null ? 0 : _Value2.GetHashCode())) * 31;
                break;
            default:
                // Invalid returns 0 straight away and never fills the cache.
                return 0;
            }

            // Storing the result lets later calls on the same variable return it without calling
            // the slot's GetHashCode again.
            _HashCode = hashCode;

            return _HashCode;
        }

        #endregion HashCode

        #region Serialization

        /// <summary> Deserialization constructor. </summary>
        /// <param name="info"> Serialization info object containing information required to deserialize the object.</param>
        /// <param name="context"> Describes source and destination of serialized stream specified by info. </param>
        private Choice(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            // The hash cache is not serialized, so it starts at 0 and is rebuilt when first
            // needed.
            _HashCode = 0;

            // The index is read first because it names the type the single "Value" entry must be
            // read as; GetObjectData writes under these same keys.
            var index = info.GetInt32("Index");
            _Index = index;

            switch (index)
            {
            case Index1:
                _Value1 = (T1)info.GetValue("Value", typeof(T1));
                _Value2 = default;
                break;
            case Index2:
                _Value2 = (T2)info.GetValue("Value", typeof(T2));
                _Value1 = default;
                break;
            // An index other than 1 or 2 reads no "Value" entry and leaves both slots default. The
            // result reports IsInvalid but keeps the raw index.
            default:
                _Value1 = default;
                _Value2 = default;
                break;
            }
        }

        /// <summary> Serialization support method.</summary>
        /// <param name="info">
        /// Serialization info object to populate with serialization state for the object referenced by this instance.
        /// </param>
        /// <param name="context">
        /// The destination for serialization to which the object referenced by this instance will be serialized.
        /// </param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            // "Index" is written in every state, Invalid included, so the deserializing
            // constructor can always read it; "Value" is written only for a valid case.
            info.AddValue("Index", _Index);

            // Invalid stops here with no "Value" entry, which matches the constructor's default
            // branch that never reads one.
            if (IsInvalid)
            {
                return;
            }

            if (IsT1)
            {
                info.AddValue("Value", _Value1);
                return;
            }

            if (IsT2)
            {
                info.AddValue("Value", _Value2);
            }
        }
        #endregion Serialization
    }

    /// <summary>
    /// Umbrella type Choice. Provides inline mechanism for 3 types in single container.
    /// Can be in 1 of states: T1, T2, T3 or Invalid.
    /// </summary>
    /// <typeparam name="T1">First state possible type.</typeparam>
    /// <typeparam name="T2">Second state possible type.</typeparam>
    /// <typeparam name="T3">Third state possible type.</typeparam>
    [Serializable]
    public struct Choice<T1, T2, T3> : IEquatable<Choice<T1, T2, T3>>, ISerializable
    {
        /// <summary>
        /// Same layout as the two-way form with a third case tag, and 0 still means invalid.
        /// </summary>
        private const int Index1 = 1;
        private const int Index2 = 2;
        private const int Index3 = 3;

        private readonly int _Index;
        private readonly T1 _Value1;
        private readonly T2 _Value2;
        private readonly T3 _Value3;
        /// <summary>
        /// Hash cache with the same rule: 0 means not computed, and GetHashCode writes back to this
        /// instance.
        /// </summary>
        private int _HashCode;

        public static readonly Choice<T1, T2, T3> Invalid;

        private Choice(T1 value1)
        {
            _HashCode = 0;
            _Index = Index1;
            _Value1 = value1;
            _Value2 = default;
            _Value3 = default;
        }
        private Choice(T2 value2)
        {
            _HashCode = 0;
            _Index = Index2;
            _Value2 = value2;
            _Value1 = default;
            _Value3 = default;
        }
        /// <summary>
        /// Each constructor sets all three slots and the cache, leaving only the slot for its own
        /// case non-default.
        /// </summary>
        private Choice(T3 value3)
        {
            _HashCode = 0;
            _Index = Index3;
            _Value3 = value3;
            _Value1 = default;
            _Value2 = default;
        }
        public bool IsT1 => _Index == Index1;
        public bool IsT2 => _Index == Index2;
        public bool IsT3 => _Index == Index3;
        /// <summary>
        /// Any index other than 1, 2 or 3 counts as invalid, including the 0 of Invalid.
        /// </summary>
        public bool IsInvalid => !IsT1 && !IsT2 && !IsT3;

        /// <summary>
        /// Same dispatch as the two-way Match, with all three case functions required to be
        /// non-null before the switch.
        /// </summary>
        [Pure]
        public TResult Match<TResult>(
            [NotNull] Func<T1, TResult> f1,
            [NotNull] Func<T2, TResult> f2,
            [NotNull] Func<T3, TResult> f3,
            [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(f1, nameof(f1));
            EnsureArg.IsNotNull(f2, nameof(f2));
            EnsureArg.IsNotNull(f3, nameof(f3));

            switch (_Index)
            {
            case Index1:
                return f1(_Value1);
            case Index2:
                return f2(_Value2);
            case Index3:
                return f3(_Value3);
            default:
                if (invalid == null)
                {
                    throw new InvalidException("Choice");
                }

                return invalid();
            }
        }

        /// <summary>
        /// On a T1 value, returns true with t1 set and others left as the default, Invalid
        /// Choice&lt;T2, T3&gt;. Otherwise it returns false and narrows the value into a two-way
        /// Choice without the T1 case; for example, a T3 value becomes a Choice&lt;T2, T3&gt; in
        /// its T3 case.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T1 t1, out Choice<T2, T3> others) where TResult : T1
        {
            if (IsT1)
            {
                t1 = _Value1;
                others = default;
                return true;
            }

            t1 = default;
            // The T1 lambda is never run here because IsT1 was false. Its default(Choice<T2, T3>)
            // is the one branch result already of the two-way type, and the T2 and T3 results
            // reach that type through its implicit conversions.
            others = Match(_ => default(Choice<T2, T3>), (T2 x) => x, (T3 x) => x);
            return false;
        }

        [Pure]
        public bool TryPick<TResult>(out T2 t2, out Choice<T1, T3> others) where TResult : T2
        {
            if (IsT2)
            {
                t2 = _Value2;
                others = default;
                return true;
            }

            t2 = default;
            // Same narrowing with T2 removed: T1 and T3 values keep their case in a Choice<T1,
            // T3>.
            others = Match((T1 x) => x, _ => default(Choice<T1, T3>), (T3 x) => x);
            return false;
        }

        [Pure]
        public bool TryPick<TResult>(out T3 t3, out Choice<T1, T2> others) where TResult : T3
        {
            if (IsT3)
            {
                t3 = _Value3;
                others = default;
                return true;
            }

            t3 = default;
            // Same narrowing with T3 removed: T1 and T2 values keep their case in a Choice<T1,
            // T2>.
            others = Match((T1 x) => x, (T2 x) => x, _ => default(Choice<T1, T2>));
            return false;
        }

        /// <summary>
        /// If two of the three type arguments are the same type, converting a value of that type is
        /// ambiguous and does not compile.
        /// </summary>
        public static implicit operator Choice<T1, T2, T3>(T1 t1) => new Choice<T1, T2, T3>(t1);
        public static implicit operator Choice<T1, T2, T3>(T2 t2) => new Choice<T1, T2, T3>(t2);
        public static implicit operator Choice<T1, T2, T3>(T3 t3) => new Choice<T1, T2, T3>(t3);

        #region ToString

        /// <summary>
        /// Same format as the two-way ToString, with a third branch for T3 and "invalid" for any
        /// other index.
        /// </summary>
        [Pure]
        public override string ToString() =>
            Match(
                input => $"{Ext.GetFriendlyName(typeof(T1))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T2))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T3))}: {input}",
                () => "invalid");

        #endregion

        #region Equals

        [Pure]
        public bool Equals(Choice<T1, T2, T3> other)
        {
            // Indices are compared first, so values in different cases are unequal before any slot
            // is read.
            if (_Index != other._Index)
            {
                return false;
            }

            switch (_Index)
            {
            case Index1:
                return Equals(_Value1, other._Value1);
            case Index2:
                return Equals(_Value2, other._Value2);
            case Index3:
                return Equals(_Value3, other._Value3);
            default:
                // Reached only when both indices are equal and outside 1 to 3, so both values are
                // invalid and this returns true.
                return other.IsInvalid;
            }
        }

        [Pure]
        public override bool Equals(object obj) => obj is Choice<T1, T2, T3> choice && Equals(choice);

        public static bool operator ==(
            Choice<T1, T2, T3> left, Choice<T1, T2, T3> right) => left.Equals(right);

        public static bool operator !=(
            Choice<T1, T2, T3> left, Choice<T1, T2, T3> right) => !left.Equals(right);

        #endregion Equals

        #region HashCode

        /// <summary>
        /// Same formula as the two-way form. For example, a T3 value hashing to 2 gives (1 + 2) *
        /// 31 = 93, the same number a T1 value hashing to 2 gets.
        /// </summary>
        [Pure]
        public override int GetHashCode()
        {
            if (_HashCode != 0)
            {
                return _HashCode;
            }
            var hashCode = 1;
            switch (_Index)
            {
            case Index1:
                hashCode = (hashCode + (_Value1 == null ? 0 : _Value1.GetHashCode())) * 31;
                break;
            case Index2:
                hashCode = (hashCode + (_Value2 == null ? 0 : _Value2.GetHashCode())) * 31;
                break;
            case Index3:
                hashCode = (hashCode + (_Value3 == null ? 0 : _Value3.GetHashCode())) * 31;
                break;
            default:
                return 0;
            }

            _HashCode = hashCode;

            return _HashCode;
        }

        #endregion HashCode

        #region Serialization

        /// <summary> Deserialization constructor. </summary>
        /// <param name="info"> Serialization info object containing information required to deserialize the object.</param>
        /// <param name="context"> Describes source and destination of serialized stream specified by info. </param>
        private Choice(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            _HashCode = 0;

            var index = info.GetInt32("Index");
            _Index = index;

            // Each case reads "Value" as its own type parameter and then casts it, so a stored
            // entry that is not of that type makes construction fail.
            switch (index)
            {
            case Index1:
                _Value1 = (T1)info.GetValue("Value", typeof(T1));
                _Value2 = default;
                _Value3 = default;
                break;
            case Index2:
                _Value2 = (T2)info.GetValue("Value", typeof(T2));
                _Value1 = default;
                _Value3 = default;
                break;
            case Index3:
                _Value3 = (T3)info.GetValue("Value", typeof(T3));
                _Value1 = default;
                _Value2 = default;
                break;
            // Any other index leaves all three slots default, so the instance reports IsInvalid.
            default:
                _Value1 = default;
                _Value2 = default;
                _Value3 = default;
                break;
            }
        }

        /// <summary> Serialization support method.</summary>
        /// <param name="info">
        /// Serialization info object to populate with serialization state for the object referenced by this instance.
        /// </param>
        /// <param name="context">
        /// The destination for serialization to which the object referenced by this instance will be serialized.
        /// </param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            // The index is written unconditionally, so every serialized state can be read back
            // through the switch in the deserializing constructor.
            info.AddValue("Index", _Index);

            if (IsInvalid)
            {
                return;
            }

            if (IsT1)
            {
                info.AddValue("Value", _Value1);
                return;
            }

            if (IsT2)
            {
                info.AddValue("Value", _Value2);
                return;
            }

            if (IsT3)
            {
                info.AddValue("Value", _Value3);
            }
        }
        #endregion Serialization
    }

    /// <summary>
    /// Umbrella type Choice. Provides inline mechanism for 4 types in single container.
    /// Can be in 1 of states: T1, T2, T3, T4 or Invalid.
    /// </summary>
    /// <typeparam name="T1">First state possible type.</typeparam>
    /// <typeparam name="T2">Second state possible type.</typeparam>
    /// <typeparam name="T3">Third state possible type.</typeparam>
    /// <typeparam name="T4">Fourth state possible type.</typeparam>
    [Serializable]
    public struct Choice<T1, T2, T3, T4> : IEquatable<Choice<T1, T2, T3, T4>>, ISerializable
    {
        /// <summary>
        /// Four case tags starting at 1, so a default-initialized struct, including Invalid, is in
        /// no case.
        /// </summary>
        private const int Index1 = 1;
        private const int Index2 = 2;
        private const int Index3 = 3;
        private const int Index4 = 4;

        /// <summary>
        /// Only the slot named by _Index carries data; the constructors set the other three slots
        /// to default.
        /// </summary>
        private readonly int _Index;
        private readonly T1 _Value1;
        private readonly T2 _Value2;
        private readonly T3 _Value3;
        private readonly T4 _Value4;
        /// <summary>
        /// Hash cache: 0 means not yet computed, and the field is written back by GetHashCode.
        /// </summary>
        private int _HashCode;

        public static readonly Choice<T1, T2, T3, T4> Invalid;

        private Choice(T1 value1)
        {
            _HashCode = 0;
            _Index = Index1;
            _Value1 = value1;
            _Value2 = default;
            _Value3 = default;
            _Value4 = default;
        }
        private Choice(T2 value2)
        {
            _HashCode = 0;
            _Index = Index2;
            _Value2 = value2;
            _Value1 = default;
            _Value3 = default;
            _Value4 = default;
        }
        private Choice(T3 value3)
        {
            _HashCode = 0;
            _Index = Index3;
            _Value3 = value3;
            _Value1 = default;
            _Value2 = default;
            _Value4 = default;
        }
        /// <summary>
        /// Like the other constructors, this one assigns every field, with only _Value4 taking the
        /// argument.
        /// </summary>
        private Choice(T4 value4)
        {
            _HashCode = 0;
            _Index = Index4;
            _Value4 = value4;
            _Value1 = default;
            _Value2 = default;
            _Value3 = default;
        }
        public bool IsT1 => _Index == Index1;
        public bool IsT2 => _Index == Index2;
        public bool IsT3 => _Index == Index3;
        public bool IsT4 => _Index == Index4;
        /// <summary>
        /// True for 0 and for any index other than 1 to 4, which can come from a deserialized
        /// stream.
        /// </summary>
        public bool IsInvalid => !IsT1 && !IsT2 && !IsT3 && !IsT4;

        /// <summary>
        /// Checks all four case functions for null, then runs only the one for the current case. An
        /// invalid index throws InvalidException unless an invalid handler is given.
        /// </summary>
        [Pure]
        public TResult Match<TResult>(
            [NotNull] Func<T1, TResult> f1,
            [NotNull] Func<T2, TResult> f2,
            [NotNull] Func<T3, TResult> f3,
            [NotNull] Func<T4, TResult> f4,
            [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(f1, nameof(f1));
            EnsureArg.IsNotNull(f2, nameof(f2));
            EnsureArg.IsNotNull(f3, nameof(f3));
            EnsureArg.IsNotNull(f4, nameof(f4));

            switch (_Index)
            {
            case Index1:
                return f1(_Value1);
            case Index2:
                return f2(_Value2);
            case Index3:
                return f3(_Value3);
            case Index4:
                return f4(_Value4);
            default:
                if (invalid == null)
                {
                    throw new InvalidException("Choice");
                }

                return invalid();
            }
        }

        /// <summary>
        /// Returns true with t1 set in the T1 case. Otherwise it returns false and gives the value
        /// as a three-way Choice in the same case as before; for example, a T4 value becomes
        /// Choice&lt;T2, T3, T4&gt; with IsT4 true.
        /// </summary>
        [Pure]
        public bool TryPick<TResult>(out T1 t1, out Choice<T2, T3, T4> others) where TResult : T1
        {
            if (IsT1)
            {
                t1 = _Value1;
                others = default;
                return true;
            }

            t1 = default;
            // The first branch cannot run after IsT1 was false. Its default(Choice<T2, T3, T4>) is
            // the only result already of the target type, and the other branches convert into it
            // implicitly.
            others = Match(
                _ => default(Choice<T2, T3, T4>),
                (T2 x) => x,
                (T3 x) => x,
                (T4 x) => x);

            return false;
        }

        [Pure]
        public bool TryPick<TResult>(out T2 t2, out Choice<T1, T3, T4> others) where TResult : T2
        {
            if (IsT2)
            {
                t2 = _Value2;
                others = default;
                return true;
            }

            t2 = default;
            // Narrows to Choice<T1, T3, T4>; the T2 branch is never run because IsT2 was false.
            others = Match(
                (T1 x) => x,
                _ => default(Choice<T1, T3, T4>),
                (T3 x) => x,
                (T4 x) => x);

            return false;
        }

        [Pure]
        public bool TryPick<TResult>(out T3 t3, out Choice<T1, T2, T4> others) where TResult : T3
        {
            if (IsT3)
            {
                t3 = _Value3;
                others = default;
                return true;
            }

            t3 = default;
            // Narrows to Choice<T1, T2, T4>; the T3 branch is never run because IsT3 was false.
            others = Match(
                (T1 x) => x,
                (T2 x) => x,
                _ => default(Choice<T1, T2, T4>),
                (T4 x) => x);

            return false;
        }

        [Pure]
        public bool TryPick<TResult>(out T4 t4, out Choice<T1, T2, T3> others) where TResult : T4
        {
            if (IsT4)
            {
                t4 = _Value4;
                others = default;
                return true;
            }

            t4 = default;
            // Narrows to Choice<T1, T2, T3>; the T4 branch is never run because IsT4 was false.
            others = Match(
                (T1 x) => x,
                (T2 x) => x,
                (T3 x) => x,
                _ => default(Choice<T1, T2, T3>));

            return false;
        }

        /// <summary>
        /// Each conversion runs the private constructor for its type. With repeated type arguments,
        /// converting a value of the repeated type is ambiguous.
        /// </summary>
        public static implicit operator Choice<T1, T2, T3, T4>(T1 t1) => new Choice<T1, T2, T3, T4>(t1);
        public static implicit operator Choice<T1, T2, T3, T4>(T2 t2) => new Choice<T1, T2, T3, T4>(t2);
        public static implicit operator Choice<T1, T2, T3, T4>(T3 t3) => new Choice<T1, T2, T3, T4>(t3);
        public static implicit operator Choice<T1, T2, T3, T4>(T4 t4) => new Choice<T1, T2, T3, T4>(t4);

        #region ToString

        /// <summary>
        /// Uses Match with an invalid handler, so it never throws and returns "invalid" for any
        /// index outside 1 to 4.
        /// </summary>
        [Pure]
        public override string ToString() =>
            Match(
                input => $"{Ext.GetFriendlyName(typeof(T1))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T2))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T3))}: {input}",
                input => $"{Ext.GetFriendlyName(typeof(T4))}: {input}",
                () => "invalid");

        #endregion

        #region Equals

        [Pure]
        public bool Equals(Choice<T1, T2, T3, T4> other)
        {
            // Index comparison comes first, so a T2 value and a T3 value are unequal even if the
            // stored objects are equal.
            if (_Index != other._Index)
            {
                return false;
            }

            switch (_Index)
            {
            case Index1:
                return Equals(_Value1, other._Value1);
            case Index2:
                return Equals(_Value2, other._Value2);
            case Index3:
                return Equals(_Value3, other._Value3);
            case Index4:
                return Equals(_Value4, other._Value4);
            // Both indices are equal and outside 1 to 4, so both sides are invalid and the result
            // is true.
            default:
                return other.IsInvalid;
            }
        }

        [Pure]
        public override bool Equals(object obj) => obj is Choice<T1, T2, T3, T4> choice && Equals(choice);

        public static bool operator ==(Choice<T1, T2, T3, T4> left, Choice<T1, T2, T3, T4> right) => left.Equals(right);

        public static bool operator !=(Choice<T1, T2, T3, T4> left, Choice<T1, T2, T3, T4> right) => !left.Equals(right);

        #endregion Equals

        #region HashCode

        /// <summary>
        /// Seed 1 plus the active slot's hash, times 31, with null counted as 0; a null T4 value
        /// therefore gives 31. The index is not mixed in, and Invalid returns 0 without caching.
        /// </summary>
        [Pure]
        public override int GetHashCode()
        {
            if (_HashCode != 0)
            {
                return _HashCode;
            }
            var hashCode = 1;
            switch (_Index)
            {
            case Index1:
                hashCode = (hashCode + (_Value1 == null ? 0 : _Value1.GetHashCode())) * 31;
                break;
            case Index2:
                hashCode = (hashCode + (_Value2 == null ? 0 : _Value2.GetHashCode())) * 31;
                break;
            case Index3:
                hashCode = (hashCode + (_Value3 == null ? 0 : _Value3.GetHashCode())) * 31;
                break;
            case Index4:
                hashCode = (hashCode + (_Value4 == null ? 0 : _Value4.GetHashCode())) * 31;
                break;
            default:
                return 0;
            }

            _HashCode = hashCode;

            return _HashCode;
        }

        #endregion HashCode

        #region Serialization

        /// <summary> Deserialization constructor. </summary>
        /// <param name="info"> Serialization info object containing information required to deserialize the object.</param>
        /// <param name="context"> Describes source and destination of serialized stream specified by info. </param>
        private Choice(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            _HashCode = 0;

            // The index chooses which type the "Value" entry is read as and which slot receives
            // it.
            var index = info.GetInt32("Index");
            _Index = index;

            switch (index)
            {
            case Index1:
                _Value1 = (T1)info.GetValue("Value", typeof(T1));
                _Value2 = default;
                _Value3 = default;
                _Value4 = default;
                break;
            case Index2:
                _Value2 = (T2)info.GetValue("Value", typeof(T2));
                _Value1 = default;
                _Value3 = default;
                _Value4 = default;
                break;
            case Index3:
                _Value3 = (T3)info.GetValue("Value", typeof(T3));
                _Value1 = default;
                _Value2 = default;
                _Value4 = default;
                break;
            case Index4:
                _Value4 = (T4)info.GetValue("Value", typeof(T4));
                _Value1 = default;
                _Value2 = default;
                _Value3 = default;
                break;
            // Any other index leaves all four slots default, so the instance reports IsInvalid.
            default:
                _Value1 = default;
                _Value2 = default;
                _Value3 = default;
                _Value4 = default;
                break;
            }
        }

        /// <summary> Serialization support method.</summary>
        /// <param name="info">
        /// Serialization info object to populate with serialization state for the object referenced by this instance.
        /// </param>
        /// <param name="context">
        /// The destination for serialization to which the object referenced by this instance will be serialized.
        /// </param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            EnsureArg.IsNotNull(info, nameof(info));
            EnsureArg.IsNotNull(context, nameof(context));

            // "Index" is always written, and at most one "Value" entry follows.
            info.AddValue("Index", _Index);

            if (IsInvalid)
            {
                return;
            }

            if (IsT1)
            {
                info.AddValue("Value", _Value1);
                return;
            }

            if (IsT2)
            {
                info.AddValue("Value", _Value2);
                return;
            }

            if (IsT3)
            {
                info.AddValue("Value", _Value3);
                return;
            }

            // The last valid case; any index not caught by the earlier checks already returned as
            // Invalid.
            if (IsT4)
            {
                info.AddValue("Value", _Value4);
            }
        }
        #endregion Serialization
    }
}
