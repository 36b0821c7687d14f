/*
 * Registers a disposable with a CompositeDisposable and returns it, so a subscription can be
 * tracked inline at the end of a chain.
 */
using System;
using System.Reactive.Disposables;

namespace RaltaTix.Functional {
    static class RxCollectionExt {
        public static T AddTo<T>(this T source, CompositeDisposable cd) where T : IDisposable {
            cd.Add(source);
            return source;
        }
    }
}
