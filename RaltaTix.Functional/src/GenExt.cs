using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using EnsureThat;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	/// <summary>
	/// Extension methods that apply an operation one layer down, inside an outer IEnumerable,
	/// IObservable, Task, Option, Result or Lst, so the caller does not have to unwrap the outer
	/// layer by hand. Each overload checks its reference arguments at call time with EnsureArg,
	/// which throws ArgumentNullException, and then passes the work to the outer container's
	/// Select. The outer layer is only mapped and never flattened, so the result keeps the outer
	/// shape of the source.
	/// </summary>
	public static class GenExt
	{
		#region Match

		[NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T1, T2, TResult>([NotNull] this IEnumerable<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
		{
			// These checks run when the method is called, not when the result is used. The method
			// is not an iterator, so a null source or handler fails here even if the returned
			// sequence is never enumerated. source is checked before the handlers, so if source
			// and a handler are both null, the exception names source.
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(t1, "t1");
			EnsureArg.IsNotNull(t2, "t2");

			// Enumerable.Select is deferred. Match runs for each element only while the result is
			// enumerated, and it runs again on every later enumeration, so handlers with side
			// effects repeat. invalid is not checked and is forwarded as is, so the meaning of a
			// null invalid rests with Choice.Match.
			return source.Select(i => i.Match(t1, t2, invalid));
		}

        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T1, T2, TResult>([NotNull] this IObservable<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");

            // Rx Select calls Match once per OnNext on each subscription. If a handler throws, the
            // exception reaches the subscriber as OnError and ends that subscription.
            return source.Select(i => i.Match(t1, t2, invalid));
        }

        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T1, T2, TResult>([NotNull] this Task<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");

            // The source Task is mapped through Select, not awaited here. The handlers see the
            // Choice only after the source has produced it.
            return source.Select(i => i.Match(t1, t2, invalid));
        }

        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T1, T2, TResult>(this Option<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
        {
            // The Option, Result and Lst overloads check only the handlers, never source. invalid
            // stays optional here as well.
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");

            // The Choice is consumed, but the outer Option is kept, so the result is still an
            // Option and not a bare TResult.
            return source.Select(i => i.Match(t1, t2, invalid));
        }

        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T1, T2, TResult>(this Result<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");

            // The outer Result is kept, and only the Choice inside it is matched. The return type
            // is Result<TResult>.
            return source.Select(i => i.Match(t1, t2, invalid));
        }

        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T1, T2, TResult>(this Lst<Choice<T1, T2>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");

            // Each Choice in the Lst is matched, and the result is a Lst of the matched values,
            // one per element.
            return source.Select(i => i.Match(t1, t2, invalid));
        }

		/// <summary>
		/// This follows the same rules as the two-case overloads. The three-case Choice adds t3,
		/// which must be non-null like t1 and t2, while invalid stays optional.
		/// </summary>
		[NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T1, T2, T3, TResult>([NotNull] this IEnumerable<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(t1, "t1");
			EnsureArg.IsNotNull(t2, "t2");
			EnsureArg.IsNotNull(t3, "t3");

			return source.Select(i => i.Match(t1, t2, t3, invalid));
		}

        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T1, T2, T3, TResult>([NotNull] this IObservable<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");

            return source.Select(i => i.Match(t1, t2, t3, invalid));
        }

        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T1, T2, T3, TResult>([NotNull] this Task<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");

            return source.Select(i => i.Match(t1, t2, t3, invalid));
        }

        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T1, T2, T3, TResult>(this Option<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");

            return source.Select(i => i.Match(t1, t2, t3, invalid));
        }

        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T1, T2, T3, TResult>(this Result<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");

            return source.Select(i => i.Match(t1, t2, t3, invalid));
        }

        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T1, T2, T3, TResult>(this Lst<Choice<T1, T2, T3>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");

            return source.Select(i => i.Match(t1, t2, t3, invalid));
        }

		/// <summary>
		/// This is the four-case form of the same pattern. t1 through t4 are required, and invalid
		/// may be omitted.
		/// </summary>
		[NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T1, T2, T3, T4, TResult>([NotNull] this IEnumerable<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(t1, "t1");
			EnsureArg.IsNotNull(t2, "t2");
			EnsureArg.IsNotNull(t3, "t3");
			EnsureArg.IsNotNull(t4, "t4");

			return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
		}

        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T1, T2, T3, T4, TResult>([NotNull] this IObservable<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");

            return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
        }

        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T1, T2, T3, T4, TResult>([NotNull] this Task<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");

            return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
        }

        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T1, T2, T3, T4, TResult>(this Option<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");

            return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
        }

        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T1, T2, T3, T4, TResult>(this Result<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");

            return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
        }

        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T1, T2, T3, T4, TResult>(this Lst<Choice<T1, T2, T3, T4>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");

            return source.Select(i => i.Match(t1, t2, t3, t4, invalid));
        }

		/// <summary>
		/// This is the five-case form. Every case handler t1 through t5 is checked before any
		/// Choice is matched.
		/// </summary>
		[NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T1, T2, T3, T4, T5, TResult>([NotNull] this IEnumerable<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(t1, "t1");
			EnsureArg.IsNotNull(t2, "t2");
			EnsureArg.IsNotNull(t3, "t3");
			EnsureArg.IsNotNull(t4, "t4");
			EnsureArg.IsNotNull(t5, "t5");

			return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
		}

        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T1, T2, T3, T4, T5, TResult>([NotNull] this IObservable<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
        }

        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T1, T2, T3, T4, T5, TResult>([NotNull] this Task<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
        }

        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T1, T2, T3, T4, T5, TResult>(this Option<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
        }

        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T1, T2, T3, T4, T5, TResult>(this Result<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
        }

        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T1, T2, T3, T4, T5, TResult>(this Lst<Choice<T1, T2, T3, T4, T5>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, invalid));
        }

		/// <summary>
		/// This is the six-case form, the widest one here. A Choice with more cases has no MatchT
		/// overload.
		/// </summary>
		[NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>([NotNull] this IEnumerable<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(t1, "t1");
			EnsureArg.IsNotNull(t2, "t2");
			EnsureArg.IsNotNull(t3, "t3");
			EnsureArg.IsNotNull(t4, "t4");
			EnsureArg.IsNotNull(t5, "t5");
			EnsureArg.IsNotNull(t6, "t6");

			return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
		}

        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>([NotNull] this IObservable<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");
            EnsureArg.IsNotNull(t6, "t6");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
        }

        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>([NotNull] this Task<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");
            EnsureArg.IsNotNull(t6, "t6");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
        }

        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>(this Option<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");
            EnsureArg.IsNotNull(t6, "t6");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
        }

        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>(this Result<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");
            EnsureArg.IsNotNull(t6, "t6");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
        }

        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T1, T2, T3, T4, T5, T6, TResult>(this Lst<Choice<T1, T2, T3, T4, T5, T6>> source, [NotNull] Func<T1, TResult> t1, [NotNull] Func<T2, TResult> t2, [NotNull] Func<T3, TResult> t3, [NotNull] Func<T4, TResult> t4, [NotNull] Func<T5, TResult> t5, [NotNull] Func<T6, TResult> t6, [CanBeNull] Func<TResult> invalid = null)
        {
            EnsureArg.IsNotNull(t1, "t1");
            EnsureArg.IsNotNull(t2, "t2");
            EnsureArg.IsNotNull(t3, "t3");
            EnsureArg.IsNotNull(t4, "t4");
            EnsureArg.IsNotNull(t5, "t5");
            EnsureArg.IsNotNull(t6, "t6");

            return source.Select(i => i.Match(t1, t2, t3, t4, t5, t6, invalid));
        }

        #endregion

        #region Map

        #region MapT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
		[Pure]
		public static IEnumerable<IEnumerable<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
		{
			// Both arguments are checked immediately, even though no mapping happens until the
			// nested sequences are enumerated.
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(mapping, "mapping");

			// Both Selects are deferred. Neither the outer sequence nor any inner sequence is
			// touched until it is enumerated, and each inner sequence reruns mapping on every
			// enumeration. For example, [[1, 2], [3]] mapped with x => x * 10 enumerates as [[10,
			// 20], [30]], and enumerating all of it twice calls mapping six times.
			return source.Select(i => i.Select(mapping));
		}

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<IEnumerable<TResult>> MapT<T, TResult>([NotNull] this IObservable<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each OnNext delivers a deferred query over the incoming sequence, not a copied list.
            // If the producer later changes that sequence, a subscriber that enumerates late sees
            // the change.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<IEnumerable<TResult>> MapT<T, TResult>([NotNull] this Task<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Task yields a deferred query, not a list. mapping runs only when the consumer
            // enumerates the inner sequence, not when the Task completes. An exception thrown by
            // mapping therefore surfaces at enumeration, outside the Task, and is not stored in
            // it.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<IEnumerable<TResult>> MapT<T, TResult>(this Option<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The inner sequence stays deferred inside the Option, so mapping runs only when the
            // caller enumerates it.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<IEnumerable<TResult>> MapT<T, TResult>(this Result<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The inner sequence stays deferred inside the Result. An exception from mapping
            // appears at enumeration and does not turn the Result into an error.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<IEnumerable<TResult>> MapT<T, TResult>(this Lst<IEnumerable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Every element of the Lst becomes a deferred query, so mapping runs per enumeration
            // of each element, not when this method returns.
            return source.Select(i => i.Select(mapping));
        }

        #endregion

        #region MapT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
		[NotNull]
		[Pure]
		public static IEnumerable<IObservable<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(mapping, "mapping");

			// The inner observables are wrapped, not subscribed. Nothing runs until something
			// subscribes to each one, and the streams are not merged into one.
			return source.Select(i => i.Select(mapping));
		}

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<IObservable<TResult>> MapT<T, TResult>([NotNull] this IObservable<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The outer and inner streams stay separate, and no Merge, Switch or Concat is
            // applied, so the caller chooses how to flatten them. mapping runs once per inner
            // OnNext, on each subscription to that inner stream.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<IObservable<TResult>> MapT<T, TResult>([NotNull] this Task<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The inner observable is wrapped once the Task produces it, but it is not subscribed.
            // Values flow only after the caller subscribes to it.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<IObservable<TResult>> MapT<T, TResult>(this Option<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Option holds a wrapped observable that nobody has subscribed to. mapping has not
            // run when this method returns.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<IObservable<TResult>> MapT<T, TResult>(this Result<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Result holds a wrapped observable. An exception thrown by mapping goes to that
            // observable's subscribers as OnError, not into the Result.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<IObservable<TResult>> MapT<T, TResult>(this Lst<IObservable<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each observable in the Lst is wrapped separately and left unsubscribed.
            return source.Select(i => i.Select(mapping));
        }

        #endregion

        #region MapT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
		[NotNull]
		[Pure]
		public static IEnumerable<Lst<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
		{
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(mapping, "mapping");

			// The outer Select is deferred, while each element is mapped with Lst's own Select.
			// Every element of the result is therefore a Lst<TResult>, not a lazy sequence.
			return source.Select(i => i.Select(mapping));
		}

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<Lst<TResult>> MapT<T, TResult>([NotNull] this IObservable<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each emitted Lst is mapped into a new Lst<TResult> per OnNext. A throw from mapping
            // ends the subscription with OnError.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<Lst<TResult>> MapT<T, TResult>([NotNull] this Task<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<Lst<TResult>> MapT<T, TResult>(this Option<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<Lst<TResult>> MapT<T, TResult>(this Result<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<Lst<TResult>> MapT<T, TResult>(this Lst<Lst<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Both layers are Lst, so the result has the same number of inner lists as the source,
            // each mapped in place.
            return source.Select(i => i.Select(mapping));
        }

        #endregion

        #region BindT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static IEnumerable<Option<TResult>> BindT<T, TResult>([NotNull] this IEnumerable<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // bind is applied inside each Option, and the outer sequence is only mapped. The
            // result has exactly one Option per source element, and empty Options are not filtered
            // out. For example, three elements in give three Option<TResult> out.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<Option<TResult>> BindT<T, TResult>([NotNull] this IObservable<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // Each emitted Option is bound on its own, so the stream emits the same number of
            // values as the source.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Task<Option<TResult>> BindT<T, TResult>([NotNull] this Task<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // Only the Option that the Task produces is bound. The Task layer is kept, and the
            // result is still Task<Option<TResult>>.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Option<Option<TResult>> BindT<T, TResult>(this Option<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // The result keeps both Option layers, and the outer Option is never joined with the
            // inner one. Collapsing them to one layer takes a bind on the outer Option as well.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Result<Option<TResult>> BindT<T, TResult>(this Result<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // The outer Result is kept as it is, and bind works on the Option inside it.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Lst<Option<TResult>> BindT<T, TResult>(this Lst<Option<T>> source, [NotNull] Func<T, Option<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // Each Option in the Lst is bound, so the Lst keeps its element count.
            return source.Select(i => i.Bind(bind));
        }

        #endregion

        #region IfNoneT

        [NotNull]
        [Pure]
        public static IEnumerable<T> IfNoneT<T>([NotNull] this IEnumerable<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // This removes the Option layer, so each element becomes a T. none is called for each
            // empty element in turn and may be called many times, once per empty element per
            // enumeration.
            return source.Select(i => i.IfNone(none));
        }

        [NotNull]
        [Pure]
        public static IObservable<T> IfNoneT<T>([NotNull] this IObservable<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // none may be called once per empty Option emitted. It runs on the thread that
            // delivers that OnNext.
            return source.Select(i => i.IfNone(none));
        }

        [NotNull]
        [Pure]
        public static Task<T> IfNoneT<T>([NotNull] this Task<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // The fallback applies to the Option inside the Task. The result is a Task<T> with no
            // Option left.
            return source.Select(i => i.IfNone(none));
        }

        [NotNull]
        [Pure]
        public static Option<T> IfNoneT<T>(this Option<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // Only the inner Option gets a fallback, so the result is a single Option<T>.
            return source.Select(i => i.IfNone(none));
        }

        [NotNull]
        [Pure]
        public static Result<T> IfNoneT<T>(this Result<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // Only the inner Option gets a fallback. The Result layer is kept, and the value type
            // becomes T.
            return source.Select(i => i.IfNone(none));
        }

        [NotNull]
        [Pure]
        public static Lst<T> IfNoneT<T>(this Lst<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // Every empty Option in the Lst is replaced by the value of none, and the length stays
            // the same.
            return source.Select(i => i.IfNone(none));
        }

        #endregion

        #region IfNoneUnsafeT

        [NotNull]
        [Pure]
        public static IEnumerable<T> IfNoneUnsafeT<T>([NotNull] this IEnumerable<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // This has the same shape and checks as IfNoneT. The only difference is that each
            // Option goes to IfNoneUnsafe instead of IfNone.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        [NotNull]
        [Pure]
        public static IObservable<T> IfNoneUnsafeT<T>([NotNull] this IObservable<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // This forwards to IfNoneUnsafe for each emitted Option. Apart from that, the
            // behaviour matches the IObservable IfNoneT.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        [NotNull]
        [Pure]
        public static Task<T> IfNoneUnsafeT<T>([NotNull] this Task<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(none, "none");

            // The Option produced by the Task goes to IfNoneUnsafe. The Task layer is kept.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        [NotNull]
        [Pure]
        public static Option<T> IfNoneUnsafeT<T>(this Option<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // The inner Option goes to IfNoneUnsafe, and the outer Option is kept.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        [NotNull]
        [Pure]
        public static Result<T> IfNoneUnsafeT<T>(this Result<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // The inner Option goes to IfNoneUnsafe, and the outer Result is kept.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        [NotNull]
        [Pure]
        public static Lst<T> IfNoneUnsafeT<T>(this Lst<Option<T>> source, [NotNull] Func<T> none)
        {
            EnsureArg.IsNotNull(none, "none");

            // Each Option in the Lst goes to IfNoneUnsafe, one result per element.
            return source.Select(i => i.IfNoneUnsafe(none));
        }

        #endregion

        #region MapT

        [NotNull]
        [Pure]
        public static IEnumerable<Option<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // mapping applies only to the value inside each Option. The element count is
            // unchanged, and the Select is deferred as with any Enumerable.Select.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static IObservable<Option<TResult>> MapT<T, TResult>([NotNull] this IObservable<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each emitted Option is mapped on its own. A throw from mapping reaches subscribers
            // as OnError.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Task<Option<TResult>> MapT<T, TResult>([NotNull] this Task<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Option from the Task is mapped, and both the Task and the Option layers stay in
            // the result.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Option<Option<TResult>> MapT<T, TResult>(this Option<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Both Option layers stay in the result, and mapping touches only the innermost value.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Result<Option<TResult>> MapT<T, TResult>(this Result<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The outer Result is kept, and mapping touches only the value inside the Option.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Lst<Option<TResult>> MapT<T, TResult>(this Lst<Option<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each Option in the Lst is mapped, and the Lst keeps its length.
            return source.Select(i => i.Select(mapping));
        }

        #endregion

        #region MatchT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
		[Pure]
		public static IEnumerable<TResult> MatchT<T, TResult>([NotNull] this IEnumerable<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
		{
			// some and none are both required, even for sources whose Options are known to hold a
			// value.
			EnsureArg.IsNotNull(source, "source");
			EnsureArg.IsNotNull(some, "some");
			EnsureArg.IsNotNull(none, "none");

			// This removes the Option layer: each element becomes some(value) or none(). The
			// Select is deferred, so both handlers run per enumeration.
			return source.Select(i => i.Match(some, none));
		}

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T, TResult>([NotNull] this IObservable<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(some, "some");
            EnsureArg.IsNotNull(none, "none");

            // Exactly one TResult is emitted per incoming Option. A throw from either handler ends
            // the subscription with OnError.
            return source.Select(i => i.Match(some, none));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T, TResult>([NotNull] this Task<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(some, "some");
            EnsureArg.IsNotNull(none, "none");

            // The Option produced by the Task is matched, so the result is a Task<TResult> with no
            // Option left.
            return source.Select(i => i.Match(some, none));
        }

        /// <summary>
        /// Lift pure functions into a container.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T, TResult>(this Option<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
        {
            EnsureArg.IsNotNull(some, "some");
            EnsureArg.IsNotNull(none, "none");

            // Only the inner Option is matched, and the outer Option stays in the result.
            return source.Select(i => i.Match(some, none));
        }

        /// <summary>
        /// Lift pure functions into a container.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T, TResult>(this Result<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
        {
            EnsureArg.IsNotNull(some, "some");
            EnsureArg.IsNotNull(none, "none");

            // Only the inner Option is matched, and the outer Result stays in the result.
            return source.Select(i => i.Match(some, none));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="some">Match some.</param>
        /// <param name="none">Match none.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T, TResult>(this Lst<Option<T>> source, [NotNull] Func<T, TResult> some, [NotNull] Func<TResult> none)
        {
            EnsureArg.IsNotNull(some, "some");
            EnsureArg.IsNotNull(none, "none");

            // Each Option in the Lst is matched, giving one TResult per element.
            return source.Select(i => i.Match(some, none));
        }

        #endregion

        #region BindT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static IEnumerable<Result<TResult>> BindT<T, TResult>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // bind runs inside each Result, so there is one Result per source element, and failed
            // elements are kept in the output.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<Result<TResult>> BindT<T, TResult>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // Each emitted Result is bound separately. The stream does not stop on an element that
            // holds an error.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Task<Result<TResult>> BindT<T, TResult>([NotNull] this Task<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // The Result from the Task is bound, and the Task layer stays.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Option<Result<TResult>> BindT<T, TResult>(this Option<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // The outer Option is kept, and bind works on the Result inside it.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Result<Result<TResult>> BindT<T, TResult>(this Result<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // Both Result layers stay in the result. bind reaches only the inner one, and the two
            // layers are never joined.
            return source.Select(i => i.Bind(bind));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="bind">Binding function.</param>
        /// <returns>Functional container representing value returned by bind function.</returns>
        [NotNull]
        [Pure]
        public static Lst<Result<TResult>> BindT<T, TResult>(this Lst<Result<T>> source, [NotNull] Func<T, Result<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // Each Result in the Lst is bound, and the Lst keeps its length.
            return source.Select(i => i.Bind(bind));
        }

        #endregion

        #region IfErrorT

        /// <summary>
        /// There are two IfErrorT overloads per container. A lambda with no parameters binds to
        /// Func&lt;T&gt;, and a lambda with one parameter binds to Func&lt;Exception, T&gt;. A bare
        /// null literal matches both and does not compile.
        /// </summary>
        [NotNull]
        [Pure]
        public static IEnumerable<T> IfErrorT<T>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // The Func<T> form ignores the error. Each failed Result becomes the fallback value,
            // and every element is kept.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static IEnumerable<T> IfErrorT<T>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // error receives the exception held by each failed inner Result, so one handler can
            // return a different fallback per error.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static IObservable<T> IfErrorT<T>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // The fallback is computed per failed Result emitted. The stream itself does not fault
            // because of it.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static IObservable<T> IfErrorT<T>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // The exception inside each failed Result is passed to error. If error throws, the
            // stream ends with OnError.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Task<T> IfErrorT<T>([NotNull] this Task<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // The Result produced by the Task is given a fallback. Any fault of the Task itself is
            // a separate matter and is not passed to error.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Task<T> IfErrorT<T>([NotNull] this Task<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(error, "error");

            // error sees only the exception inside the Result that the Task produced, not an
            // exception that faults the Task.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Option<T> IfErrorT<T>(this Option<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // The outer Option is kept, and the inner Result is resolved to a T.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Option<T> IfErrorT<T>(this Option<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // The outer Option is kept. error sees the exception of the inner Result only.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Result<T> IfErrorT<T>(this Result<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // Only the inner Result gets a fallback. The outer layer goes through Select and stays
            // a Result<T>.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Result<T> IfErrorT<T>(this Result<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // error sees only the inner Result's exception, and the outer Result is kept.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Lst<T> IfErrorT<T>(this Lst<Result<T>> source, [NotNull] Func<T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // Each failed Result in the Lst is replaced by the fallback, and the length stays the
            // same.
            return source.Select(i => i.IfError(error));
        }

        [NotNull]
        [Pure]
        public static Lst<T> IfErrorT<T>(this Lst<Result<T>> source, [NotNull] Func<Exception, T> error)
        {
            EnsureArg.IsNotNull(error, "error");

            // Each failed Result in the Lst is replaced by error applied to its exception.
            return source.Select(i => i.IfError(error));
        }

        #endregion

        #region MapT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IEnumerable<Result<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // mapping runs only on values inside the Results. The element count is unchanged, and
            // the Select is deferred.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<Result<TResult>> MapT<T, TResult>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each emitted Result is mapped on its own. A Result that holds an error is still
            // emitted as a Result.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<Result<TResult>> MapT<T, TResult>([NotNull] this Task<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Result from the Task is mapped, and both the Task and the Result layers stay.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<Result<TResult>> MapT<T, TResult>(this Option<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The outer Option is kept, and mapping touches only the value inside the Result.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<Result<TResult>> MapT<T, TResult>(this Result<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Both Result layers stay in the result, and mapping touches only the innermost value.
            return source.Select(i => i.Select(mapping));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="mapping">Mapping function.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<Result<TResult>> MapT<T, TResult>(this Lst<Result<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each Result in the Lst is mapped, and the Lst keeps its length.
            return source.Select(i => i.Select(mapping));
        }

        #endregion
		
        #region MatchT

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IEnumerable<TResult> MatchT<T, TResult>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // This removes the Result layer. Each element becomes ok(value) or error(exception),
            // so failures turn into ordinary TResult values.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IEnumerable<TResult> MatchT<T, TResult>([NotNull] this IEnumerable<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // This overload drops the exception: every failed Result maps to the same error()
            // value.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T, TResult>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Exactly one TResult is emitted per incoming Result, so a failed Result yields a
            // value, not OnError.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static IObservable<TResult> MatchT<T, TResult>([NotNull] this IObservable<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // The exception is not passed on, so every failed Result gives the value of error().
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T, TResult>([NotNull] this Task<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // The Result produced by the Task is matched. A fault of the Task itself never reaches
            // error.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Task<TResult> MatchT<T, TResult>([NotNull] this Task<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // error() takes no argument, so the exception inside a failed Result is discarded.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T, TResult>(this Option<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Only the inner Result is matched, and the outer Option stays in the result.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Option<TResult> MatchT<T, TResult>(this Option<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Only the inner Result is matched, and its exception is ignored. The outer Option
            // stays.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T, TResult>(this Result<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Only the inner Result is matched. The outer Result is kept, so its own error stays
            // visible in the returned value.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Result<TResult> MatchT<T, TResult>(this Result<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Only the inner Result is matched, without its exception, and the outer Result is
            // kept.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T, TResult>(this Lst<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<Exception, TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Each Result in the Lst becomes a TResult through ok or error, one per element.
            return source.Select(i => i.Match(ok, error));
        }

        /// <summary>
        /// Lift pure functions into a container and apply folding.
        /// </summary>
        /// <typeparam name="T">Source value type.</typeparam>
        /// <typeparam name="TResult">Output value type.</typeparam>
        /// <param name="source">Source value.</param>
        /// <param name="ok">Match ok.</param>
        /// <param name="error">Match error.</param>
        /// <returns>Functional container representing value returned by mapping function.</returns>
        [NotNull]
        [Pure]
        public static Lst<TResult> MatchT<T, TResult>(this Lst<Result<T>> source, [NotNull] Func<T, TResult> ok, [NotNull] Func<TResult> error)
        {
            EnsureArg.IsNotNull(ok, "ok");
            EnsureArg.IsNotNull(error, "error");

            // Each Result in the Lst becomes a TResult, and failed ones all map to error().
            return source.Select(i => i.Match(ok, error));
        }

        #endregion

        #region BindT

        [NotNull]
        [Pure]
        public static IEnumerable<Task<TResult>> BindT<T, TResult>([NotNull] this IEnumerable<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // The tasks are not awaited. The Select over each Task runs per enumeration of the
            // result, and the element count is unchanged.
            return source.Select(i => i.Bind(bind));
        }

        [NotNull]
        [Pure]
        public static IObservable<Task<TResult>> BindT<T, TResult>([NotNull] this IObservable<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // Each Task is passed on as soon as it is emitted, before it completes. The stream
            // does not wait for it, so the order of completion can differ from the order of
            // emission.
            return source.Select(i => i.Bind(bind));
        }

        [NotNull]
        [Pure]
        public static Task<Task<TResult>> BindT<T, TResult>([NotNull] this Task<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(bind, "bind");

            // The result is a Task of a Task. Awaiting it once gives the inner Task, not the
            // value, so the caller must await twice or call Unwrap. The outer Task is not awaited
            // by this method.
            return source.Select(i => i.Bind(bind));
        }

        [NotNull]
        [Pure]
        public static Option<Task<TResult>> BindT<T, TResult>(this Option<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // The Task inside the Option is bound but not awaited. The result is an Option that
            // holds a Task.
            return source.Select(i => i.Bind(bind));
        }

        [NotNull]
        [Pure]
        public static Result<Task<TResult>> BindT<T, TResult>(this Result<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // The Task inside the Result is bound but not awaited. A fault of that Task does not
            // change the Result.
            return source.Select(i => i.Bind(bind));
        }

        [NotNull]
        [Pure]
        public static Lst<Task<TResult>> BindT<T, TResult>(this Lst<Task<T>> source, [NotNull] Func<T, Task<TResult>> bind)
        {
            EnsureArg.IsNotNull(bind, "bind");

            // Each Task in the Lst is bound. None of them is awaited, and they are not ordered by
            // completion.
            return source.Select(i => i.Bind(bind));
        }

        #endregion

        #region MapT

        [NotNull]
        [Pure]
        public static IEnumerable<Task<TResult>> MapT<T, TResult>([NotNull] this IEnumerable<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // The tasks are not awaited. Each element of the result is a Task that completes after
            // its source Task.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static IObservable<Task<TResult>> MapT<T, TResult>([NotNull] this IObservable<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each Task is mapped and passed on at once, without waiting. Subscribers get tasks
            // that may still be running.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Task<Task<TResult>> MapT<T, TResult>([NotNull] this Task<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(source, "source");
            EnsureArg.IsNotNull(mapping, "mapping");

            // As with BindT on a Task of a Task, the result has two Task layers. One await yields
            // a Task<TResult>, and a second await or Unwrap is needed to reach the mapped value.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Option<Task<TResult>> MapT<T, TResult>(this Option<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Task inside the Option is mapped, not awaited, so the Option is decided before
            // the value exists.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Result<Task<TResult>> MapT<T, TResult>(this Result<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // The Task inside the Result is mapped. An exception from mapping ends up in that
            // Task, not in the Result.
            return source.Select(i => i.Select(mapping));
        }

        [NotNull]
        [Pure]
        public static Lst<Task<TResult>> MapT<T, TResult>(this Lst<Task<T>> source, [NotNull] Func<T, TResult> mapping)
        {
            EnsureArg.IsNotNull(mapping, "mapping");

            // Each Task in the Lst is mapped without being awaited, so the Lst keeps one Task per
            // source Task.
            return source.Select(i => i.Select(mapping));
        }

        #endregion
        #endregion
	}
}
