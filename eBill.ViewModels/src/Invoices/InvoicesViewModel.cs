/*
 * Backs the bill list screen. It projects the invoice loading flags and the invoice list from the
 * store and exposes commands to reload the list and to open one invoice. It also reloads the list
 * by itself after an account change succeeds. The commands only dispatch messages, and their
 * results reach the view only through the projected state.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Linq;
using System.Reactive.Linq;
using static IS.Redux.Navigation.ReduxVmExtensions;
using static RaltaTix.Functional.EnumerableExtensions;
using static RaltaTix.Redux.StoreExtensions;

namespace eBill.ViewModels.Invoices
{
  public class InvoicesViewModel : BaseReduxVM
  {
    #region Properties
    //-------------------------------- Properties --------------------------------
    public IReadOnlyReactiveProperty<bool> LoadingInvoices { get; }

    public IReadOnlyReactiveProperty<bool> LoadingInvoice { get; }

    public IReadOnlyReactiveProperty<Lst<Invoice>> Invoices { get; }

    #endregion Properties

    #region Commands
    //-------------------------------- Commands --------------------------------
    public ReactiveCommand RefreshInvoicesCommand { get; }

    public ReactiveCommand<Invoice> ViewInvoiceCommand { get; }

    #endregion Commands

    public InvoicesViewModel(IStore<AppState> store) : base(store, CustomMessageLocation.Bills_TopOfList)
    {
      LoadingInvoices =
        Store
          .Project(i => i.InvoiceState.LoadingInvoices)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      LoadingInvoice =
        Store
          .Project(i => i.InvoiceState.LoadingInvoice)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      // Keeps only invoices that have an online version and sorts them newest first, by year and
      // then by month. A later year therefore outranks every month of an earlier year.
      Invoices =
        Store
          .Project(i => i.InvoiceState.Invoices)
          .Select(i => i
            .Where(invoice => invoice.IsOnlineVersionAvailable)
            .OrderByDescending(invoice => invoice.BillingYear)
            .ThenByDescending(invoice => invoice.BillingMonth)
            .Freeze())
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      // Reloads the list each time the active account changes successfully, so the invoices shown
      // belong to the newly selected account.
      Store
        .Msgs
        .OfType<AccountOverview.ChangeAccount.Succeeded.Msg>()
        .Subscribe(msg => RefreshInvoicesCommand.Execute())
        .AddTo(Disposables);

      RefreshInvoicesCommand = this.CreateCommand(() => new LoadInvoices.Msg());

      // The command can run only while neither the list nor a single invoice is loading, which
      // prevents opening a second invoice while one is still loading.
      ViewInvoiceCommand =
        this.CreateCommand<Invoice>(
          invoice => Store.Dispatch(new ViewInvoice.Msg(invoice)),
          LoadingInvoices.CombineLatest(LoadingInvoice, (loadingInvoices, loadingInvoice) => !loadingInvoice && !loadingInvoices));
    }
  }
}
