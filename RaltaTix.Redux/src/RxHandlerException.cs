/*
 * Pairs a handler's Type with the Exception it raised and gives the pair value equality, so
 * records with the same type and exception compare equal. It does not derive from Exception.
 */
using System;

namespace RaltaTix.Redux
{
    public class RxHandlerException : IEquatable<RxHandlerException>
    {
        public Type RxHandlerType { get; }

        public Exception Exception { get; }

        public RxHandlerException(Type rxHandlerType, Exception exception)
        {
            RxHandlerType = rxHandlerType;
            Exception = exception;
        }

        public bool Equals(RxHandlerException other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return object.Equals(RxHandlerType, other.RxHandlerType) && object.Equals(Exception, other.Exception);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime-type check means a subclass instance never equals a base instance,
            // which keeps Equals symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }
        
            return Equals((RxHandlerException) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null part hashes as 0, and multiplying by 397 before the XOR keeps the two
                // parts' hashes from simply cancelling.
                return (RxHandlerType != null ? RxHandlerType.GetHashCode() : 0) * 397 ^ (Exception != null ? Exception.GetHashCode() : 0);
            }
        }

        public static bool operator ==(RxHandlerException left, RxHandlerException right)
        {
            // Static object.Equals returns true for two nulls and false for one null before
            // calling the overridden Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(RxHandlerException left, RxHandlerException right)
        {
            return !object.Equals(left, right);
        }
    }
}
