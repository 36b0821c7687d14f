/*
 * Base view model bound to a Redux store of AppState: it takes the custom messages from the user
 * info state, keeps those aimed at any of the page IDs given to the constructor, orders them by
 * display index and turns each into an alert. The result is exposed as Messages, whose
 * subscription sits in Disposables, so Dispose must be called to release it.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using eBill.ViewModels.Alerts;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using eBill.Models;

namespace eBill.ViewModels.Base {
    public abstract class BaseReduxVM : IReduxVM<AppState>, IReduxVM, IDisposable {
        protected CustomMessageLocation[] PageId { get; }
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();
        protected IObservable<Lst<AlertWrapper>> _CustomMessages { get; }
        public ReadOnlyReactiveProperty<Lst<AlertWrapper>> Messages { get; protected set; }



        protected BaseReduxVM(
            IStore<AppState> store,
            params CustomMessageLocation[] pageID) {
            Store = store;
            PageId = pageID;
            // A message passes when any of its Pages has an EBillPageID in pageID; with a null or
            // empty pageID nothing passes and Messages stays an empty list.
            _CustomMessages = Store.Project(i => i.UserInfoState.CustomMessages)
                .Select(i => i
                    .Where(item => item.Pages.TryFirst(location => pageID?.Contains(location.EBillPageID) == true).IsSome)
                    .OrderBy(messages => messages.DisplayIndex)
                    .Freeze())
                .Select(i => i.Select(ConvertAlert));

            Messages = _CustomMessages.ToReadOnlyReactiveProperty()
                                        .AddTo(Disposables);
        }

        protected AlertWrapper ConvertAlert(CustomMessage msg) {
            // Severity is parsed by name, ignoring case; a text that names no AlertSeverity member
            // makes Enum.Parse throw inside the message pipeline.
            return new AlertWrapper(msg.Message, (AlertSeverity)Enum.Parse(typeof(AlertSeverity), msg.Severity, true));
        }

        public IStore<AppState> Store { get; }

        public virtual void Dispose() {
            Disposables.Dispose();
        }
    }
}
