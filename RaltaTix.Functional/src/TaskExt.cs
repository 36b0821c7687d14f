using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace RaltaTix.Functional {
    public static class TaskExt {
        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        public static Task<TResult> Map<T, TResult>([NotNull] this Task<T> source,
                                                    [NotNull] Func<T, TResult> mapping) {
            // Arguments are checked before the async local function runs, so a null throws at the
            // call instead of faulting the returned task.
            EnsureArg.IsNotNull(mapping, nameof(mapping));
            EnsureArg.IsNotNull(source, nameof(source));

            return MapAsync();

            // ConfigureAwait(false) keeps the continuation off the caller's context, so blocking
            // on the result from that context does not deadlock.
            async Task<TResult> MapAsync() => mapping(await source.ConfigureAwait(false));
        }

        /// <summary>
        /// Named Select so that query syntax works on tasks, as in from x in task select f(x).
        /// </summary>
        public static Task<TResult> Select<T, TResult>([NotNull] this Task<T> source,
                                                       [NotNull] Func<T, TResult> mapping) {
            return Map(source, mapping);
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        public static Task<TResult> Bind<T, TResult>([NotNull] this Task<T> source,
                                                     [NotNull] Func<T, Task<TResult>> bind) {
            EnsureArg.IsNotNull(bind, nameof(bind));
            EnsureArg.IsNotNull(source, nameof(source));

            return BindAsync();

            // bind is called only after source completes, and a fault in either surfaces in the
            // returned task.
            async Task<TResult> BindAsync() {
                return await bind(await source.ConfigureAwait(false))
                       .ConfigureAwait(false);
            }
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        public static Task<TResult> SelectMany<T, TSecond, TResult>([NotNull] this Task<T> source,
                                                                    [NotNull] Func<T, Task<TSecond>> bind,
                                                                    [NotNull] Func<T, TSecond, TResult>
                                                                        project) {
            EnsureArg.IsNotNull(project, nameof(project));
            EnsureArg.IsNotNull(bind, nameof(bind));
            EnsureArg.IsNotNull(source, nameof(source));

            return SelectManyAsync();

            // Enables from a in t from b in bind(a) select project(a, b). The second task is
            // created only after the first completes.
            async Task<TResult> SelectManyAsync() {
                var val = await source.ConfigureAwait(false);
                var second = await bind(val)
                             .ConfigureAwait(false);
                return project(val, second);
            }
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        public static Task<Result<T>> ToResult<T>([NotNull] this Task<T> source) {
            EnsureArg.IsNotNull(source, nameof(source));

            return ToResultAsync();

            // Any exception from awaiting, including cancellation, becomes a Result holding it
            // instead of a faulted task.
            async Task<Result<T>> ToResultAsync() {
                try {
                    return await source.Map(Prelude.Try);
                }
                catch (Exception ex) {
                    return new Result<T>(ex);
                }
            }
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static Task<Lst<TResult>> Traverse<T, TResult>(this Lst<T> source,
                                                              [NotNull] Func<T, Task<TResult>> mapping) {
            EnsureArg.IsNotNull(mapping, nameof(mapping));

            // Maps one item at a time: each call starts only after the previous task completes,
            // and results keep source order. An empty list gives a completed task with an empty
            // list. A fault stops the chain, so later items are never mapped.
            return source.Aggregate(Task.FromResult(Lst<TResult>.Empty),
                                    (curr, next) => curr.Bind(lst => mapping(next)
                                                                    .Map(lst.Add)));
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static Task<IEnumerable<TResult>> Traverse<T, TResult>([NotNull] this IEnumerable<T> source,
                                                                      [NotNull] Func<T, Task<TResult>> mapping) {
            EnsureArg.IsNotNull(mapping, nameof(mapping));
            EnsureArg.IsNotNull(source, nameof(source));

            // The sequence is read once and passed to the sequential Lst overload.
            return source.Freeze()
                         .Traverse(mapping)
                         .Map(i => i.AsEnumerable());
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static IObservable<Task<Lst<TResult>>> Traverse<T, TResult>([NotNull] this IObservable<T> source,
                                                                           [NotNull] Func<T, Task<TResult>> mapping) {
            EnsureArg.IsNotNull(mapping, nameof(mapping));

            // ToList waits for the source to complete, so one task is emitted then, and none if
            // the source never completes.
            return source.ToList()
                         .Select(i => i.Freeze())
                         .Select(i => i.Traverse(mapping));
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static Task<Lst<T>> Sequence<T>(this Lst<Task<T>> source) { return source.Traverse(i => i); }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static Task<IEnumerable<T>> Sequence<T>([NotNull] this IEnumerable<Task<T>> source) {
            EnsureArg.IsNotNull(source, nameof(source));

            // Tasks are awaited one after another in list order, and the results keep that order.
            return source.Freeze()
                         .Sequence()
                         .Map(i => i.AsEnumerable());
        }

        /// <warning>DO NOT USE (but fixed to not deadlock like the one found in AsyncX)</warning>
        [Pure]
        public static IObservable<Task<Lst<T>>> Sequence<T>([NotNull] this IObservable<Task<T>> source) {
            // As with Traverse, a single task is emitted, and only once the source completes.
            return source.ToList()
                         .Select(i => i.Freeze())
                         .Select(i => i.Sequence());
        }
    }
}
