/*
 * Factory helpers that create ReactiveCommands for a view model and register each one in
 * vm.Disposables, so it is disposed along with the rest. The overloads either run a supplied
 * action or dispatch an IMsg to vm.Store when the command executes, optionally gated by a
 * canExecute observable.
 */
using System;
using System.Reactive.Linq;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace IS.Redux.Navigation
{
    public static class ReduxVmExtensions
    {
        public static ReactiveCommand CreateCommand(this IReduxVM vm, Action act)
        {
            // AddTo registers the command before WithSubscribe attaches the action, and the
            // command itself is returned.
            return new ReactiveCommand().AddTo(vm.Disposables).WithSubscribe(act);
        }

        public static ReactiveCommand CreateCommand(this IReduxVM vm, Action act, IObservable<bool> canExecuteSource)
        {
            return new ReactiveCommand(canExecuteSource).AddTo(vm.Disposables).WithSubscribe(act);
        }

        public static ReactiveCommand<T> CreateCommand<T>(this IReduxVM vm, Action<T> act)
        {
            return new ReactiveCommand<T>().AddTo(vm.Disposables).WithSubscribe(act);
        }

        public static ReactiveCommand<T> CreateCommand<T>(this IReduxVM vm, Action<T> act, IObservable<bool> canExecuteSource)
        {
            return new ReactiveCommand<T>(canExecuteSource).AddTo(vm.Disposables).WithSubscribe(act);
        }

        public static ReactiveCommand CreateCommand<TAppState>(this IReduxVM<TAppState> vm, Func<IMsg> func)
        {
            // func runs on every execution, so each dispatch gets a freshly built message.
            return new ReactiveCommand().AddTo(vm.Disposables).WithSubscribe(() => vm.Store.Dispatch(func()));
        }

        public static ReactiveCommand CreateCommand<TAppState>(this IReduxVM<TAppState> vm, Func<IMsg> func,
            IObservable<bool> canExecuteSource)
        {
            return new ReactiveCommand(canExecuteSource).AddTo(vm.Disposables).WithSubscribe(() => vm.Store.Dispatch(func()));
        }

        public static ReactiveCommand CreateCommand<TAppState>(this IReduxVM<TAppState> vm, IObservable<IMsg> func)
        {
            // Each execution blocks on the observable's first value through FirstAsync().Wait();
            // if the observable completes without a value, Wait throws.
            return new ReactiveCommand().AddTo(vm.Disposables).WithSubscribe(() => vm.Store.Dispatch(func.FirstAsync().Wait()));
        }

        public static ReactiveCommand<T> CreateCommand<TAppState, T>(this IReduxVM<TAppState> vm, Func<T, IMsg> func)
        {
            // The execution parameter is passed to func to build the message.
            return new ReactiveCommand<T>().AddTo(vm.Disposables).WithSubscribe(i => vm.Store.Dispatch(func(i)));
        }
    }
}
