/*
 * Exposes the state of the invoice delivery preference screen by projecting parts of the store's
 * AppState into reactive properties that the view binds to. The loading flag, the updating flag
 * and the current delivery method follow the user info state. The list of choices is built from
 * the company's invoice preference settings. The user edits DeliveryMethod, and the save command
 * dispatches an update message with its value; the resulting state change flows back through the
 * same projections.
 */
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using RaltaTix.Functional;
using RaltaTix.Redux;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using static IS.Redux.Navigation.ReduxVmExtensions;
using static RaltaTix.Functional.EnumerableExtensions;
using static RaltaTix.Redux.StoreExtensions;

namespace eBill.ViewModels.Invoices
{
  public class InvoicePreferencesViewModel : BaseReduxVM
  {
    public IReadOnlyReactiveProperty<bool> IsLoadingAccountData { get; }

    public IReadOnlyReactiveProperty<bool> IsUpdatingPreference { get; }

    public IReadOnlyReactiveProperty<Lst<InvoicePreferenceWrapper>> Options { get; }

    public ReactiveProperty<InvoiceDeliveryMethod> DeliveryMethod { get; }

    public ReactiveCommand SaveInvoicePreferenceCommand { get; }

    public InvoicePreferencesViewModel(IStore<AppState> store) : base(store)
    {
      // True only while the account data load state is Loading, and false for every other state.
      // Repeated values are suppressed, so the view sees only transitions.
      IsLoadingAccountData =
        Store
          .Project(i => i.UserInfoState.AccountDataLoadState)
          .Select(i => i == LoadState.Loading)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      IsUpdatingPreference =
        Store
          .Project(i => i.UserInfoState.IsUpdatingInvoicePreference)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      Options =
        Store
          .Project(i => i.CompanyInfoState.InvoicePreferences)
          .Select(i =>
            {
              // Options are added in a fixed order (paper only, then web only, then paper and
              // web), and any method the company does not allow is skipped. If nothing is allowed,
              // the list is empty. For example, allowing web only and paper and web gives two
              // entries in that order.
              var options = new List<InvoicePreferenceWrapper>();
              if (i.AllowPaperOnlyInvoicePreference)
                options.Add(new InvoicePreferenceWrapper(InvoiceDeliveryMethod.PaperOnly, i.PaperOnlyDisplayText));
              if (i.AllowWebOnlyInvoicePreference)
                options.Add(new InvoicePreferenceWrapper(InvoiceDeliveryMethod.WebOnly, i.WebOnlyDisplayText));
              if (i.AllowPaperAndWebInvoicePreference)
                options.Add(new InvoicePreferenceWrapper(InvoiceDeliveryMethod.PaperAndWeb, i.PaperAndWebDisplayText));

              return options.Freeze();
            })
            .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      IsUpdatingPreference =
        Store
          .Project(i => i.UserInfoState.IsUpdatingInvoicePreference)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      // Two-way property seeded from the store. A later change to the stored method overwrites any
      // selection the user has not yet saved.
      DeliveryMethod =
        Store
          .Project(i => i.UserInfoState.InvoiceDeliveryMethod)
          .ToReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      // DeliveryMethod.Value is read when the command runs, so the message carries the latest
      // selection.
      SaveInvoicePreferenceCommand =
        this.CreateCommand(() => new UpdateInvoicePreference.Msg(DeliveryMethod.Value));

    }
  }

  /// <summary>
  /// Pairs a delivery method with the company-supplied text that is shown for it.
  /// </summary>
  public class InvoicePreferenceWrapper
  {
    public InvoiceDeliveryMethod Method { get; }
    public string Text { get; }

    public InvoicePreferenceWrapper(
      InvoiceDeliveryMethod method,
      string text
    )
    {
      Method = method;
      Text = text;
    }
  }
}
