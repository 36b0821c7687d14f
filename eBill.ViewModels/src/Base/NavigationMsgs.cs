/*
 * Builds Redux messages for stack navigation and the handlers that turn them into navigation
 * commands. GetPush and GetPop create the messages, and each handler returns a new state whose
 * NavMsgs is a one-item list holding a push or a pop aimed at the current AppRoot. NavMsgs is
 * replaced rather than appended, so any commands still pending in it are dropped.
 */
using System;
using System.Linq.Expressions;
using eBill.ViewModels.ReduxStates;
using IS.Redux.Navigation.Navigation;
using IS.Redux.Navigation.Navigation.Msgs;
using RaltaTix.Functional;
using RaltaTix.Redux;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Base {
    public static class NavigationMsgs {
        public static Push.Msg GetPush<T>() {
            // The generic form only forwards typeof(T), so GetPush<SomeVM>() equals
            // GetPush(typeof(SomeVM)).
            return GetPush(typeof(T));
        }

        public static Push.Msg GetPush(Type type) {
            return new Push.Msg(type);
        }

        public static Pop.Msg GetPop() {
            return new Pop.Msg();
        }

        public static class Pop {
            public class Msg : IMsg {
                public Msg() {
                }
            }

            public class Handler : IMsgHandler<Pop.Msg, AppState> {
                public AppState Handle(AppState current, Pop.Msg msg) {
                    return current
                        .With(i => i.NavMsgs,
                            i => List<INavMsg>(
                                new PopMsg(i.AppConfigurationState.AppRoot)
                            ));
                }
            }
        }

        public static class Push {
            public class Msg : IMsg {
                public Type Type { get; }

                public Msg(Type type) {
                    Type = type;
                }
            }

            public class Handler : IMsgHandler<Push.Msg, AppState> {
                public AppState Handle(AppState current, Push.Msg msg) {
                    return current
                        .With(i => i.NavMsgs,
                            i => List<INavMsg>(
                                new PushMsg(i.AppConfigurationState.AppRoot, msg.Type, true)
                            ));
                }
            }
        }
    }
}
