using System;
using System.Reactive.Linq;

namespace RaltaTix.Redux
{
    public static class StoreExtensions
    {
        /// <summary> One value as an observable (Observable.Return). </summary>
        public static IObservable<T> Return<T>(this T value) => Observable.Return(value);
    }
}
