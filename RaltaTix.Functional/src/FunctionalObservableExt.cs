using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	/// <summary>
	/// Define useful extensions
	/// </summary>
	public static class FunctionalObservableExt
	{
		public static IObservable<IEnumerable<T>> DistinctT<T>(
			[NotNull] this IObservable<IEnumerable<T>> source)
		{
			EnsureArg.IsNotNull(source, nameof(source));
			// Each emitted sequence is deduplicated lazily; the Distinct runs whenever a
			// subscriber enumerates that element.
			return source.Select(s => s.Distinct());
		}

		public static IObservable<IObservable<T>> DistinctT<T>(
			[NotNull] this IObservable<IObservable<T>> source)
		{
			EnsureArg.IsNotNull(source, nameof(source));
			return source.Select(s => s.Distinct());
		}
		
		public static IObservable<Lst<T>> DistinctT<T>(
			[NotNull] this IObservable<Lst<T>> source)
		{
			EnsureArg.IsNotNull(source, nameof(source));
			// Deduplicates and then freezes the result, so every emission is a new Lst, and equal
			// items keep their first position.
			return source.Select(s => s.Distinct().Freeze());
		}

		/// <summary>
		/// Puts everything inside an Result
		/// A value or an exception is distributed
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="source"></param>
		/// <returns></returns>
		public static IObservable<Result<T>> ToResult<T>(
			[NotNull] this IObservable<T> source)
		{
			EnsureArg.IsNotNull(source, nameof(source));
			// Each value becomes a success Result; an error from the source becomes one final
			// failure Result, after which the stream completes instead of faulting.
			return source.Select(Prelude.Try).Catch((Exception e) => Observable.Return(new Result<T>(e)));
		}
		
		/// <summary>
		/// Consume a value and output an empty observable, nothing gets a value back
		/// </summary>
		/// <typeparam name="TResult"></typeparam>
		/// <param name="source"></param>
		/// <returns></returns>
		public static IObservable<TResult> ToEmpty<TResult>(
			[CanBeNull] this IObservable<object> source)
		{
			// A null source gives an empty stream instead of an exception; values are swallowed,
			// while an error or completion from the source still passes through.
			return source?.SelectMany(_ => Observable.Empty<TResult>()) ?? Observable.Empty<TResult>();
		}

		/// <summary>
		/// The witness is never read; it only lets the compiler infer TResult.
		/// </summary>
		public static IObservable<TResult> ToEmpty<TInput, TResult>(
			[CanBeNull] this IObservable<TInput> source,
			[CanBeNull] TResult witness)
		{
			return source?.SelectMany(_ => Observable.Empty<TResult>()) ?? Observable.Empty<TResult>();
		}

		/// <summary>
		/// Scan problem even with startWith() arises
		/// since the seed is published twice
		/// This implementation circumvents that
		/// </summary>
		/// <typeparam name="TSource"></typeparam>
		/// <typeparam name="TAccumulate"></typeparam>
		/// <param name="source"></param>
		/// <param name="seed"></param>
		/// <param name="accumulator"></param>
		/// <returns></returns>
		public static IObservable<TAccumulate> ScanImmediate<TSource, TAccumulate>(
			[NotNull] this IObservable<TSource> source,
			[CanBeNull] TAccumulate seed,
			[NotNull] Func<TAccumulate, TSource, TAccumulate> accumulator)
		{
			EnsureArg.IsNotNull(accumulator, nameof(accumulator));
			EnsureArg.IsNotNull(source, nameof(source));
			
			// The seed goes out first, then each accumulated value, so seed 0 and source 1, 2 with
			// addition yield 0, 1, 3.
			return source.Scan(seed, accumulator).StartWith(seed);
		}
		
		/// <summary>
		/// Execute the given handler function on each exception that is pushed by the source
		/// observable and replay (retry) its output elements thereafter, in case there is no exception.
		/// Notice that the handler agument is just there to execute desired side
		/// effects at any fault and upon request to the observer provides
		/// some, who knows, useful informations. There is no way to influence source, neither
		/// to publish elements manually, anything related to availability is out of the scope
		/// of the pattern once it's delegated what counts in the argument expression.  
		/// </summary>
		/// <typeparam name="TSource"></typeparam>
		/// <typeparam name="TException"></typeparam>
		/// <param name="source"></param>
		/// <param name="handler"></param>
		/// <returns></returns>
		public static IObservable<TSource> Retry<TSource, TException>(
			[NotNull] this IObservable<TSource> source, [NotNull] Action<TException> handler)
			where TException : Exception
		{
			EnsureArg.IsNotNull(handler, nameof(handler));
			EnsureArg.IsNotNull(source, nameof(source));
			// Only exceptions of type TException are caught; other errors still end the stream.
			return source.Catch((TException exception) =>
			{
				handler(exception);

				// Resubscribes to source with the same handler, so each matching failure runs the
				// handler once and retries with no upper limit.
				return source.Retry(handler);
			});
		}
		
		/// <summary>
		/// This is method is completely useless
		/// do not use it for anything serious
		/// It tracks just nothing
		/// </summary>
		/// <typeparam name="TSource"></typeparam>
		/// <param name="source"></param>
		/// <param name="opName"></param>
		/// <returns></returns>
		public static IObservable<TSource> Trace<TSource>([NotNull] this IObservable<TSource> source, [CanBeNull] string opName = "")
		{
			EnsureArg.IsNotNull(source, nameof(source));

			// The counter is shared by every subscription to the returned observable, so each
			// subscriber gets the next number.
			var id = 0;
			opName = opName ?? "IObservable";
			return Observable.Create<TSource>(obs =>
			{
				// Numbering starts at 1 for the first subscriber.
				var ident = ++id;
				string.Format("{0}{1}", opName, ident);
				try
				{
					// Every Do callback is empty, so the source's values, errors and completion
					// reach obs unchanged.
					var disposable = source
						.Do(x => {}, ex => {}, () => {})
						.Subscribe(obs);

					return new CompositeDisposable(
						disposable,
						Disposable.Create(() => {}));
				}
				finally
				{
				}
			});
		}
	}
}
