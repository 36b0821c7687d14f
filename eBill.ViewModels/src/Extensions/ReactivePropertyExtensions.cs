using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;

namespace eBill.ViewModels.Extensions
{
    public static class ReactivePropertyExtensions
    {
        /// <summary>
        /// True while any of the properties, including the first, has a validation error.
        /// </summary>
        public static IObservable<bool> CombineErrors(this IHasErrors first, params IHasErrors[] rest) =>
            new[] { first }.Concat(rest).CombineErrors();

        public static IObservable<bool> CombineErrors(this IEnumerable<IHasErrors> properties) =>
            properties
                .Select(i => i.ObserveHasErrors)
                .CombineLatest(errors => errors.Any(i => i));

        /// <summary> Whether any of the properties, including the first, has an error now. </summary>
        public static bool CombineHasErrors(this INotifyDataErrorInfo first, params INotifyDataErrorInfo[] rest) =>
            first.HasErrors || rest.Any(i => i.HasErrors);
    }
}
