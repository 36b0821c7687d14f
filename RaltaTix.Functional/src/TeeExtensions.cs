/*
 * Runs a side effect on a value, then hands back that same value so the call can sit in the middle
 * of a chain. Overloads pair a plain value or a Task<T> with an action, a function whose result is
 * dropped, or an asynchronous function that is awaited before returning, and a null callback is
 * simply skipped.
 */
using System;
using System.Threading.Tasks;

namespace RaltaTix.Functional
{
  public static class TeeExtensions
  {
    public static T Tee<T>(this T @this, Action<T> action)
    {
      // A null action is allowed, and the input comes back unchanged.
      if (action == null)
        return @this;

      action(@this);
      return @this;
    }

    public static T Tee<T, TReturn>(this T @this, Func<T, TReturn> func)
    {
      if (func == null)
        return @this;

      func(@this);
      return @this;
    }

    public static async Task<T> Tee<T>(this Task<T> @this, Action<T> action)
    {
      if (action == null)
        return await @this.ConfigureAwait(false);

      // The source is awaited so the action gets its result, and ConfigureAwait(false) avoids
      // resuming on a captured synchronization context.
      var tmp = await @this.ConfigureAwait(false);
      action(tmp);
      // Awaiting the already completed task again yields the same result, or rethrows its fault.
      return await @this.ConfigureAwait(false);
    }

    public static async Task<T> Tee<T, TReturn>(this Task<T> @this, Func<T, TReturn> func)
    {
      if (func == null)
        return await @this.ConfigureAwait(false);

      var tmp = await @this.ConfigureAwait(false);
      func(tmp);
      return await @this.ConfigureAwait(false);
    }

    public static async Task<T> Tee<T>(this T @this, Func<T, Task> action)
    {
      if (action == null)
        return @this;

      // An exception from the awaited action propagates, so the input is returned only after the
      // action succeeds.
      await action(@this).ConfigureAwait(false);
      return @this;
    }

    public static async Task<T> Tee<T>(this Task<T> @this, Func<T, Task> action)
    {
      if (action == null)
        return await @this.ConfigureAwait(false);

      var tmp = await @this.ConfigureAwait(false);
      await action(tmp).ConfigureAwait(false);
      return await @this.ConfigureAwait(false);
    }

    public static async Task<T> Tee<T, TResult>(this T @this, Func<T, Task<TResult>> action)
    {
      if (action == null)
        return @this;

      await action(@this).ConfigureAwait(false);
      return @this;
    }

    public static async Task<T> Tee<T, TResult>(this Task<T> @this, Func<T, Task<TResult>> action)
    {
      if (action == null)
        return await @this.ConfigureAwait(false);

      var tmp = await @this.ConfigureAwait(false);
      await action(tmp).ConfigureAwait(false);
      return await @this.ConfigureAwait(false);
    }
  }
}
