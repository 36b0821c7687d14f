/*
 * Holds either a value or an exception, and _State says which one; the two constructors set Ok and
 * Error. Match and IfError branch on the state, and Select maps the value and turns any exception
 * the mapping throws into an error. Bind chains a function that returns a Result itself. Error
 * results pass their exception on to the new result type.
 */
using System;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
    /// <summary>
    /// A value or the exception that took its place. default(Result&lt;T&gt;) is an error
    /// (ResultState.Error is 0) holding InvalidException.Default.
    /// </summary>
    [Serializable]
    public struct Result<T>
    {
        readonly ResultState _State;
        readonly T _Value;
        /// <summary>
        /// Null for Ok results and for default(Result&lt;T&gt;); it is always read through Error.
        /// </summary>
        readonly Exception _Exception;

        public Result(T value)
        {
            _State = ResultState.Ok;
            _Value = value;
            _Exception = null;
        }

        /// <summary>
        /// A null ex is accepted, and Error then falls back to InvalidException.Default.
        /// </summary>
        public Result(Exception ex)
        {
            _State = ResultState.Error;
            _Value = default;
            _Exception = ex;
        }

        /// <summary>
        /// The fallback covers both default(Result&lt;T&gt;) and a Result built with a null
        /// exception.
        /// </summary>
        Exception Error => _Exception ?? InvalidException.Default;

        [Pure]
        public TResult Match<TResult>([NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error) =>
            _State == ResultState.Ok ? ok(_Value) : error(Error);

        /// <summary>
        /// This overload drops the exception; the other overload passes it to the callback.
        /// </summary>
        [Pure]
        public TResult Match<TResult>([NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error) =>
            _State == ResultState.Ok ? ok(_Value) : error();

        [Pure]
        public T IfError([NotNull] Func<T> error) => _State == ResultState.Ok ? _Value : error();

        [Pure]
        public T IfError([NotNull] Func<Exception, T> error) => _State == ResultState.Ok ? _Value : error(Error);

        /// <summary> An exception thrown by mapping becomes the error of the result. </summary>
        [Pure]
        public Result<TResult> Select<TResult>([NotNull] Func<T, TResult> mapping)
        {
            // An error skips mapping and carries the same exception into the new result type.
            if (_State != ResultState.Ok)
                return new Result<TResult>(Error);
            try
            {
                return new Result<TResult>(mapping(_Value));
            }
            catch (Exception ex)
            {
                // Every exception is caught here, whereas Bind has no catch, so an exception
                // thrown by a binder propagates to the caller.
                return new Result<TResult>(ex);
            }
        }

        [Pure]
        public Result<TResult> Bind<TResult>([NotNull] Func<T, Result<TResult>> binder) =>
            _State == ResultState.Ok ? binder(_Value) : new Result<TResult>(Error);
    }

    public static class Result
    {
        /// <summary>
        /// The result is Ok even when value is null.
        /// </summary>
        [Pure]
        public static Result<T> From<T>(T value) => new Result<T>(value);
    }
}
