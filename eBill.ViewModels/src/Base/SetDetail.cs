/*
 * Handles a message that makes a given view model type the detail page of the main flyout. The
 * handler queues a set-current command for MainFlyoutViewModel followed by a reset of it, and
 * stores the type as AppRoot, so later pushes and pops from NavigationMsgs target that page.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using eBill.ViewModels.Initialization;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using static RaltaTix.Functional.Prelude;
using RaltaTix.Redux;

namespace eBill.ViewModels.Base {
    public static class SetDetail {
        public class Msg  : IMsg 
        {
            public Type Type { get; }

            public Msg(Type type) {
                Type = type;
            }
        }

        public class Handler : IMsgHandler<Msg, AppState> {
            public AppState Handle(AppState current, Msg msg) {
                return current
                    .With(i => i.NavMsgs, 
                        i => List<INavMsg>(
                            new SetCurrentMsg(typeof(MainFlyoutViewModel), msg.Type),
                            new ResetMsg(typeof(MainFlyoutViewModel))))
                    .With(i => i.AppConfigurationState.AppRoot, msg.Type);
            }
        }
    }
}
