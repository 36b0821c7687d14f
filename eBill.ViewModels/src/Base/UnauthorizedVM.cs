/*
 * Base view model whose Messages come from the company info state instead of the user info state,
 * using the same page filter and display-index ordering.
 */
using eBill.ViewModels.Alerts;
using eBill.ViewModels.ReduxStates;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using RaltaTix.Redux;
using System;
using System.Linq;
using System.Reactive.Linq;
using RaltaTix.Functional;
using eBill.Models;

namespace eBill.ViewModels.Base {
    public abstract class UnauthorizedVM : BaseReduxVM {

        protected UnauthorizedVM(IStore<AppState> store, params CustomMessageLocation[] pageID) : base(store, pageID) {
            // Filters on the PageId set by the base constructor, so a message passes when any of
            // its pages matches one of the IDs passed in.
            Messages = Store.Project(i => i.CompanyInfoState.CustomMessages)
                .Select(i => i
                   .Where(item => item.Pages.TryFirst(location => PageId?.Contains(location.EBillPageID) == true).IsSome)
                   .OrderBy(messages => messages.DisplayIndex)
                   .Freeze())
                 .Select(i => i.Select(ConvertAlert))
                 .ToReadOnlyReactiveProperty()
                 .AddTo(Disposables);
        }
    }
}
