using System;
using System.Linq;
using System.Reactive;
using JetBrains.Annotations;

namespace RaltaTix.Functional
{
	/// <summary>
	/// Useful functions, functional style
	/// </summary>
	public static class Prelude
	{
		#region Function definitions

		/// <summary>
		/// Return an empty function
		/// This function exist just to help type inference
		/// If in a context the result of a funcion is well know and the compiler can find right data types, then
		/// it has not necessary to provide type arguments explicitly.
		/// However when a function is declared in a var cannot refer to other function by group name, ex. 
		/// var fun = Min;
		/// This cannot work because the Min belongs to a group of functions:
		/// Min(int, int)
		/// Min(double,double)
		/// Min(float,float)
		/// etc.
		/// Using the Fun() functions the programmer can express the function with essentially the same syntax, ex.
		/// var fun = Fun(Min);
		/// This works.
		/// Additionally one more type is added to each Fun() overload as the return value, so:
		/// Fun(int, int) (which had only 2) is here Func[int, int, int]
		/// </summary>
		/// <typeparam name="TResult"></typeparam>
		/// <param name="func"></param>
		/// <returns></returns>
		[NotNull]public static System.Func<TResult> Fun<TResult>([NotNull]System.Func<TResult> func)
		{
			// Only rejects null and returns the same delegate; the typed parameter is what lets a
			// method group be assigned to var.
			return func ?? throw new ArgumentNullException(nameof(func));
		}

		[NotNull]public static Func<T1, TResult> Fun<T1, TResult>([NotNull]System.Func<T1, TResult> func)
		{
			return func ?? throw new ArgumentNullException(nameof(func));
		}

		[NotNull] public static Func<T1, T2, TResult> Fun<T1, T2, TResult>([NotNull]System.Func<T1, T2, TResult> func)
		{
			return func ?? throw new ArgumentNullException(nameof(func));
		}

		[NotNull] public static Func<T1, T2, T3, TResult> Fun<T1, T2, T3, TResult>([NotNull]System.Func<T1, T2, T3, TResult> func)
		{
			return func ?? throw new ArgumentNullException(nameof(func));
		}

		[NotNull]
		public static Func<Unit> Fun([NotNull] System.Action act)
		{
			// Checked eagerly so a null action fails at wrapping time rather than on first call of
			// the returned Func.
			EnsureArg.IsNotNull(act, nameof(act));
			return () =>
			{
				// Runs the action and returns Unit.Default, so an Action can be used where a Func
				// is required.
				act();
				return Unit.Default;
			};
		}

		[NotNull]
		public static Func<T1, Unit> Fun<T1>([NotNull] System.Action<T1> act)
		{
			EnsureArg.IsNotNull(act, nameof(act));
			return a =>
			{
				act(a);
				return Unit.Default;
			};
		}

		[NotNull] public static Func<T1, T2, Unit> Fun<T1, T2>([NotNull]System.Action<T1, T2> act)
		{
			EnsureArg.IsNotNull(act, nameof(act));
			return (a, b) =>
			{
				act(a, b);
				return Unit.Default;
			};
		}

		[NotNull]
		public static Func<T1, T2, T3, Unit> Fun<T1, T2, T3>([NotNull] System.Action<T1, T2, T3> act)
		{
			EnsureArg.IsNotNull(act, nameof(act));
			return (a, b, c) =>
			{
				act(a, b, c);
				return Unit.Default;
			};
		}


		#endregion Function definitions
	
		#region Action definitions
		/// <summary>
		/// Works just like as Fun() above
		/// Somewhat opposite to Fun, Act converts Func to Action
		/// However void has no variants, therefore it has no entry
		/// </summary>
		/// <param name="act"></param>
		/// <returns></returns>
		[NotNull] public static Action Act([NotNull]Action act)
		{
			return act ?? throw new ArgumentNullException(nameof(act));
		}

		[NotNull] public static Action<T1> Act<T1>([NotNull]Action<T1> act)
		{
			return act ?? throw new ArgumentNullException(nameof(act));
		}

		[NotNull] public static Action<T1, T2> Act<T1, T2>([NotNull]Action<T1, T2> act)
		{
			return act ?? throw new ArgumentNullException(nameof(act));
		}

		[NotNull] public static Action<T1, T2, T3> Act<T1, T2, T3>([NotNull]Action<T1, T2, T3> act)
		{
			return act ?? throw new ArgumentNullException(nameof(act));
		}
		
		/// <summary>
		/// The discarding overloads drop the function's return value; the function still runs on
		/// every call.
		/// </summary>
		[NotNull] public static Action Act<TResult>([NotNull]Func<TResult> func)
		{
			EnsureArg.IsNotNull(func, nameof(func));
			return () => func();
		}

		[NotNull] public static Action<T1> Act<T1, TResult>([NotNull]Func<T1, TResult> func)
		{
			EnsureArg.IsNotNull(func, nameof(func));
			return arg1 => func(arg1);
		}

		[NotNull] public static Action<T1, T2> Act<T1, T2, TResult>([NotNull]Func<T1, T2, TResult> func)
		{
			EnsureArg.IsNotNull(func, nameof(func));
			return (arg1, arg2) => func(arg1, arg2);
		}

		[NotNull] public static Action<T1, T2, T3> Act<T1, T2, T3, TResult>([NotNull]Func<T1, T2, T3, TResult> func)
		{
			EnsureArg.IsNotNull(func, nameof(func));
			return (arg1, arg2, arg3) => func(arg1, arg2, arg3);
		}
		#endregion Action definitions

		#region List Dictionary definitions

		[Pure]
		public static Lst<T> List<T>(T item, params T[] items)
		{
			// The first item is a separate parameter, so a call with no arguments does not
			// compile; List(1, 2, 3) yields 1, 2, 3 in that order.
			return Lst<T>.Create(items.Prepend(item));
		}

		[Pure]
		public static Map<TKey, TValue> Map<TKey, TValue>((TKey, TValue) item, params (TKey, TValue)[] items)
		{
			// Pairs are handed to FreezeMap in call order, the first argument ahead of the params
			// array.
			return items.Prepend(item).FreezeMap();
		}
		#endregion

		#region Option definitions

		public static Option<T> Optional<T>(T value)
		{
			// A null value gives None instead of an exception, unlike Some.
			return ObjectExt.IsNull(value)
				? Option<T>.None
				: new Option<T>(value, true);
		}

		public static Option<T> Optional<T>(T? value) where T: struct
		{
			// An empty nullable maps to None; a filled one is unwrapped so the Option holds T, not
			// T?.
			return value.HasValue
				? new Option<T>(value.Value, true)
				: Option<T>.None;
		}

		public static Option<T> Some<T>(T value)
		{
			// Some refuses null, so a Some built here always carries a value.
			return ObjectExt.IsNull(value)
				? throw new ArgumentNullException(nameof(value))
				: new Option<T>(value, true);
		}

		public static Option<T> Some<T>(T? value) where T : struct
		{
			// An empty nullable is an error here, matching the reference-type Some.
			return value.HasValue
				? new Option<T>(value.Value, true)
				: throw new ArgumentNullException(nameof(value));
		}

		public static OptionNone None => OptionNone.Default;

		#endregion Option definitions


		#region Result definitions

		/// <summary>
		/// Wrap either a value or an exception inside an Result
		/// </summary>
		/// <typeparam name="T">A type to be wrapped inside the result</typeparam>
		/// <param name="func">Provides either a value or an exception, who knows?</param>
		/// <returns></returns>
		public static Result<T> Try<T>(Func<T> func)
		{
			// Any exception thrown by func is caught and stored in the Result instead of being
			// rethrown.
			try
			{
				return new Result<T>(func());
			}
			catch (Exception ex)
			{
				return new Result<T>(ex);
			}
		}

		/// <summary>
		/// Make an Result filled with a result
		/// </summary>
		/// <typeparam name="T">A type to be wrapped inside the result</typeparam>
		/// <param name="value">A lame value will create an valid Result, what a nasty fella it is!</param>
		/// <returns></returns>
		public static Result<T> Try<T>(T value)
		{
			// The value is wrapped as it is, even when it is null.
			return new Result<T>(value);
		}

		/// <summary>
		/// Make an empty Result with an Exception
		/// </summary>
		/// <typeparam name="T">A type to be wrapped inside the result</typeparam>
		/// <param name="ex">If any we strore it in the Result</param>
		/// <returns></returns>
		public static Result<T> Try<T>(Exception ex)
		{
			return new Result<T>(ex);
		}
		#endregion Result definitions
	}
}
