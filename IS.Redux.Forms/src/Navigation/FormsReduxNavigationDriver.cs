using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;

namespace IS.Redux.Forms.Navigation
{
    /// <summary>
    /// Runs each new NavMsgs list of the state on the navigator, in list order, awaiting each call
    /// before the next; a list starts only when the one before it has finished. It subscribes when
    /// made and lives as long as the store's state stream.
    /// </summary>
    public class FormsReduxNavigationDriver<TAppState> where TAppState : IAppState
    {
        private readonly IFormsReduxNavigator _Navigator;

        public FormsReduxNavigationDriver(IStore<TAppState> store, IFormsReduxNavigator navigator)
        {
            _Navigator = navigator;
            // Reducers replace NavMsgs with a new list for each navigation; a state that keeps the
            // same list has nothing new to run.
            store.State.Select(state => state.NavMsgs)
                 .DistinctUntilChanged()
                 .Select(msgs => Observable.FromAsync(() => RunAsync(msgs)))
                 .Concat()
                 .Subscribe();
        }

        private async Task RunAsync(Lst<INavMsg> msgs)
        {
            foreach (var msg in msgs)
            {
                await NavigateAsync(msg);
            }
        }

        /// <summary>
        /// Modal and popup messages name their own type as the root, as the navigator expects.
        /// </summary>
        private Task NavigateAsync(INavMsg msg)
        {
            switch (msg)
            {
                case SetAppRootMsg setAppRoot:
                    _Navigator.SetAppRoot(setAppRoot.RootViewModel);
                    break;
                case SetCurrentMsg setCurrent:
                    _Navigator.SetCurrent(setCurrent.Root, setCurrent.ViewModel);
                    break;
                case PushMsg push:
                    return _Navigator.PushAsync(push.Root, push.ViewModel, push.Safe);
                case PushModalMsg pushModal:
                    return _Navigator.PushAsync(typeof(PushModalMsg), pushModal.ViewModel, pushModal.Safe);
                case PushPopupMsg pushPopup:
                    return _Navigator.PushAsync(typeof(PushPopupMsg), pushPopup.ViewModel, pushPopup.Safe);
                case PopMsg pop:
                    return _Navigator.PopAsync(pop.Root);
                case PopModalMsg _:
                    return _Navigator.PopAsync(typeof(PopModalMsg));
                case PopPopupMsg _:
                    return _Navigator.PopAsync(typeof(PopPopupMsg));
                case RemoveMsg remove:
                    _Navigator.RemovePage(remove.Root, remove.ViewModel);
                    break;
                case RemovePopupMsg removePopup:
                    _Navigator.RemovePage(typeof(RemovePopupMsg), removePopup.ViewModel);
                    break;
                case InsertBeforeMsg insertBefore:
                    _Navigator.InsertBefore(insertBefore.Root, insertBefore.Before, insertBefore.ViewModel);
                    break;
                case ResetMsg reset:
                    return _Navigator.Reset(reset.Root);
                case PopAllModalsMsg _:
                    return _Navigator.Reset(typeof(PopAllModalsMsg));
                case PopAllPopupMsg _:
                    return _Navigator.Reset(typeof(PopAllPopupMsg));
            }
            return Task.CompletedTask;
        }
    }
}
