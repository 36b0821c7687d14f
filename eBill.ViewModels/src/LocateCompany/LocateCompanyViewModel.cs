/*
 * Drives the company search screen, where the user enters a zip code, loads the local companies
 * for it and picks one. The search results and the loading flag come from the login state.
 * Choosing a company dispatches ChangeCompany. When site settings later load successfully, this
 * view model dispatches the message that shows the login screen.
 */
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
using CI = eBill.Models.CompanyInfo;

namespace eBill.ViewModels.LocateCompany
{
  public class LocateCompanyViewModel : BaseReduxVM
  {
    #region Properties

    public ReactiveProperty<string> ZipCode { get; }

    public ReadOnlyReactiveProperty<bool> IsLoadingCompanies { get; }

    public ReadOnlyReactiveProperty<Lst<CI>> Companies { get; }
    #endregion Properties

    #region  Commands
    public ReactiveCommand LoadCompaniesCommand { get; }
    public ReactiveCommand<CI> SelectCompanyCommand { get; }
    #endregion Commands
    public LocateCompanyViewModel(IStore<AppState> store)
      : base(store)
    {
      /// The zip code needs to be a 5-digit US zip
      /// But no additional verification will be done until the user tries to 
      /// load the bill pay sites
      ZipCode = new ReactiveProperty<string>()
                  .SetValidateNotifyError(zipCode =>
                  {
                    // Null, empty, non-digit and wrong-length input all give the same error text.
                    // For example, "1234a" fails the digit check and "123456" fails the length
                    // check.
                    if (string.IsNullOrEmpty(zipCode)) return $"Must have a 5 digit Zip Code";
                    if (!zipCode.All(char.IsDigit)) return $"Must have a 5 digit Zip Code";
                    if (zipCode.Length < 5 || zipCode.Length > 5) return $"Must have a 5 digit Zip Code";

                    return null;
                  })
                  .AddTo(Disposables);

      Companies =
        Store
          .Project(i => i.LoginState.LocalCompanies)
          .Select(companies => companies.OrderBy(c => c.Name).Freeze())
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged)
          .AddTo(Disposables);

      // RaiseLatestValueOnSubscribe gives each new subscriber, such as the CombineLatest in the
      // load command, the current flag at once.
      IsLoadingCompanies =
        Store
          .Project(i => i.LoginState.IsLoadingCompanies)
          .ToReadOnlyReactiveProperty(mode: ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe)
          .AddTo(Disposables);

      // Enabled only when the zip code has no validation error and no search is running.
      LoadCompaniesCommand =
        this.CreateCommand(
          () => new FindLocalCompanies.Msg(ZipCode.Value),
          ZipCode.ObserveHasErrors.CombineLatest(IsLoadingCompanies, (errored, loading) => !errored && !loading)
        );

      // A null selection is ignored instead of being dispatched.
      SelectCompanyCommand =
        this.CreateCommand<CI>(
          info => { if (info != null) Store.Dispatch(new ChangeCompany.Msg(info)); }
        );

      // Reacts to every successful site-settings load the store reports while this view model is
      // alive, including loads not started here.
      Store.Msgs.OfType<LoadSiteSettings.Succeeded.Msg>()
        .Subscribe(_ => Store.Dispatch(new Login.ShowLogin.Msg()))
        .AddTo(Disposables);
    }
  }
}
