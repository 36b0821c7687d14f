/*
 * Handles the Logout message in two places: the reducer Handler resets the app state, and
 * RxHandler carries out side effects on secure storage and pending operations. The reducer points
 * navigation back at the login page, adding the company locator when no company ID is configured,
 * and empties the token and the local company list. RxHandler does not read the state stream and
 * feeds no messages back.
 */
using eBill.Models;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using IS.AppBases.VM;
using RaltaTix.Redux;
using IS.Essentials;
using IS.Redux.Navigation;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Login
{
    public static class Logout
    {
        /// <summary>
        /// Carries no data; the handlers react to its type alone.
        /// </summary>
        public class Msg : IMsg
        {
        }

        public class RxHandler : IRxHandler<AppState>
        {
            public ISecureStorage SecureStorage { get; }

            public IOperationsHandler OperationsHandler { get;  }

            /// <summary>
            /// Both services come in through the constructor and are used only inside Handle.
            /// </summary>
            public RxHandler(ISecureStorage secureStorage, IOperationsHandler operationsHandler)
            {
                this.SecureStorage = secureStorage;
                this.OperationsHandler = operationsHandler;
            }

            /// <summary>
            /// Side effects only: removes the stored login token and cancels pending operations,
            /// emitting no messages.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs.OfType<Msg>()
                    .SelectMany(msg =>
                    {
                        this.SecureStorage.ClearValue("LoginToken");

                        OperationsHandler.CancelOutstandingOperations();

                        // Empty completes at once, so SelectMany adds nothing to the output while
                        // the handler keeps listening for later logouts.
                        return Observable.Empty<IMsg>();
                    });
        }

        public class Handler : IMsgHandler<Msg, AppState>
        {
            private IApplicationConfig AppConfig { get; }

            public Handler(IApplicationConfig appConfig)
            {
                this.AppConfig = appConfig;
            }

            /// <summary>
            /// Resets navigation to the login page and clears the token and cached company list.
            /// </summary>
            public AppState Handle(AppState current, Msg msg)
            {
                // The root message leads the list, and the optional insert below names
                // LoginViewModel as its root.
                var navigations = Prelude.List<INavMsg>(new SetAppRootMsg(typeof(LoginViewModel)));
                // With no configured company ID, the company locator page is inserted before login
                // so the user can pick a company.
                if(AppConfig.ID == Guid.Empty)
                {
                    // Add returns a new list, so the result is assigned back to navigations.
                    navigations = navigations.Add(new InsertBeforeMsg(root: typeof(LoginViewModel),
                                                                      before: typeof(LoginViewModel),
                                                                      viewModel: typeof(LocateCompanyViewModel)));
                }


                // Each With returns a new state that feeds the next; the token becomes an empty
                // string, not null.
                return current.With(i => i.NavMsgs, navigations)
                              .With(i => i.AppConfigurationState.AppRoot, typeof(LoginViewModel))
                              .With(i => i.UserInfoState.Token, string.Empty)
                              .With(i => i.LoginState.LocalCompanies, Lst<CompanyInfo>.Empty);
            }
        }
    }
}
