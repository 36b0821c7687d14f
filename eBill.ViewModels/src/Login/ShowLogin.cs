namespace eBill.ViewModels.Login
{
    using RaltaTix.Functional;
    using RaltaTix.Redux;
    using IS.Redux.Navigation;
    using IS.Redux.Navigation.Navigation;
    using System;
    using ReduxStates;
    using Utilities;

    /// <summary>
    /// Show Our login
    /// </summary>
    public static class ShowLogin
    {
        /// <summary>
        /// The Message
        /// </summary>
        /// <seealso cref="RaltaTix.Redux.IMsg" />
        public class Msg : IMsg
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Msg"/> class.
            /// </summary>
            public Msg()
            {
            }
        }

        /// <summary>
        /// Message Handler
        /// </summary>
        public class Handler : IMsgHandler<Msg, AppState>
        {
            private IApplicationConfig AppConfig { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler"/> class.
            /// </summary>
            /// <param name="appConfig">The application configuration.</param>
            public Handler(
                IApplicationConfig appConfig)
            {
                AppConfig = appConfig;
            }

            /// <summary>
            /// Handles the specified current.
            /// </summary>
            /// <param name="current">The current.</param>
            /// <param name="msg">The MSG.</param>
            /// <returns>
            /// Our new state
            /// </returns>
            public AppState Handle(AppState current, Msg msg)
            {
                // An empty ID pushes the login page onto the existing root, so the user can
                // navigate back; any other ID replaces the root with the login page.
                return AppConfig.ID == Guid.Empty ?
                    current
                        .With(i => i.NavMsgs, Prelude.List<INavMsg>(new IS.Redux.Navigation.Navigation.Msgs.PushMsg(current.AppConfigurationState.AppRoot, typeof(LoginViewModel), true)))
                    :
                    current
                        .With(i => i.NavMsgs, Prelude.List<INavMsg>(new IS.Redux.Navigation.Navigation.Msgs.SetAppRootMsg(typeof(LoginViewModel))))
                        .With(i => i.AppConfigurationState.AppRoot, typeof(LoginViewModel));
            }
        }
    }
}
