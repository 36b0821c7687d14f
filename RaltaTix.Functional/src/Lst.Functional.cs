using JetBrains.Annotations;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RaltaTix.Functional
{
    public partial struct Lst<T> : IReadOnlyList<T>, IEquatable<Lst<T>>
    {
        /// <summary>
        /// Projects the value(s) of this to TResult in place of integration using Select.
        /// </summary>
        public Lst<TResult> Select<TResult>([NotNull] Func<T, TResult> selector) => Value.Select(selector).Freeze();

        /// <summary>
        /// Projects the value(s) of this to TResult in place of integration using Select.
        /// </summary>
        public Lst<TResult> Map<TResult>([NotNull] Func<T, TResult> selector) => Select(selector);
    }
}
