/*
 * View-model contracts: each one owns a CompositeDisposable, and the generic one also exposes an
 * IStore over TAppState.
 */
using RaltaTix.Redux;
using System;
using System.Reactive.Disposables;

namespace IS.Redux.Navigation
{
    public interface IReduxVM : IDisposable
    {
        CompositeDisposable Disposables { get; }
    }

    public interface IReduxVM<TAppState> : IReduxVM
    {
        IStore<TAppState> Store { get; }
    }
}
