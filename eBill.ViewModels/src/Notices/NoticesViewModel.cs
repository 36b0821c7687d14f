/*
 * Exposes the notices part of the Redux app state to a view: a loading flag and the notice list,
 * each projected from the store, plus a command that sends a DisplayNotice message carrying
 * whichever notice wrapper it is executed with.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings.Extensions;
using IS.Redux.Navigation;

namespace eBill.ViewModels.Notices
{
    public class NoticesViewModel : BaseReduxVM
    {
        public ReadOnlyReactiveProperty<Boolean> LoadingBillStuffer { get; }
        public ReadOnlyReactiveProperty<Lst<NoticeWrapper>> Notices { get; }
        public ReactiveCommand<NoticeWrapper> ShowBillStufferCommand { get; }

        public NoticesViewModel(IStore<AppState> store) : base(store, CustomMessageLocation.NoticeList)
        {
            // Added to Disposables, like Notices, so the store subscription ends when that
            // collection is disposed.
            LoadingBillStuffer = Store.Project(i => i.CompanyInfoState.LoadingBillStuffer).ToReadOnlyReactiveProperty().AddTo(Disposables);
            // The sort happens here for display only; stored notices keep their incoming order.
            Notices = Store.Project(i => i.CompanyInfoState.Notices)
                .Select(i => i.OrderBy(x => x.DisplayOrder).Freeze()).ToReadOnlyReactiveProperty().AddTo(Disposables);
            ShowBillStufferCommand =
                this.CreateCommand<AppState, NoticeWrapper>(wrapper => new DisplayNotice.Msg(wrapper));

        }
    }
}
