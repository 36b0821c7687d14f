/*
 * Handles the message that makes the company search screen the app root. It sets the navigation
 * messages to a single SetAppRootMsg for LocateCompanyViewModel and records that type as the app
 * root in the configuration state.
 */
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;

namespace eBill.ViewModels.LocateCompany
{
  public static class ShowLocateCompany
  {
    public class Msg : IMsg { }

    public class Handler : IMsgHandler<Msg, AppState>
    {
      public AppState Handle(AppState current, Msg msg)
        => current
            .With(i => i.NavMsgs,
                  List<INavMsg>(new SetAppRootMsg(typeof(LocateCompanyViewModel))))
            .With(i => i.AppConfigurationState.AppRoot, typeof(LocateCompanyViewModel));
    }
  }
}
