namespace eBill.ViewModels.Login
{
    using RaltaTix.Redux;
    using ReduxStates;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    /// <summary>
    /// What to do when we need to save secure info
    /// </summary>
    public static class SaveLoginInfo
    {
        /// <summary>
        /// Message
        /// </summary>
        public class Msg: IMsg
        {
            /// <summary>
            /// Gets the token.
            /// </summary>
            /// <value>
            /// The token.
            /// </value>
            public string Token { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Msg"/> class.
            /// </summary>
            /// <param name="token">The token.</param>
            public Msg(
                string token)
            {
                Token = token;
            }
        }

        /// <summary>
        /// Rx Handler
        /// </summary>
        /// <seealso cref="RaltaTix.Redux.IRxHandler{AppState}" />
        public class Handler : IRxHandler<AppState>
        {
            private IS.Essentials.ISecureStorage SecureStorage { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler"/> class.
            /// </summary>
            /// <param name="secureStorage">The secure storage.</param>
            public Handler(
                IS.Essentials.ISecureStorage secureStorage)
            {
                SecureStorage = secureStorage;
            }

            /// <summary>
            /// Handles the specified messages.
            /// </summary>
            /// <param name="msgs">The messages.</param>
            /// <param name="states">The states.</param>
            /// <returns>
            /// Something to do
            /// </returns>
            public IObservable<IMsg> Handle(
                IObservable<IMsg> msgs,
                IObservable<AppState> states)
            {
                // Each save pairs the message with the most recent company state, so a save that
                // arrives before any state has been published is dropped rather than written.
                return msgs
                    .OfType<Msg>()
                    .WithLatestFrom(
                        states.Select(i => i.CompanyInfoState),
                        (msg, companyInfoState) => (msg, companyInfoState))
                    .SelectMany(
                        msg => Observable
                            .FromAsync(
                                async _ =>
                                {
                                    // The company fields and the token are written together, so
                                    // stored login always matches the company that was current
                                    // when the message was handled.
                                    await SecureStorage
                                        .SaveValues(new Dictionary<string, string>
                                        {
                                            { "Name", msg.companyInfoState.CompanyName },
                                            { "ApiUrl", msg.companyInfoState.CompanyUrl },
                                            { "LightLogoUrl", msg.companyInfoState.LightCompanyLogoUrl },
                                            { "DarkLogoUrl", msg.companyInfoState.DarkCompanyLogoUrl },
                                            { "LoginToken", msg.msg.Token },
                                        });

                                    // Saving only has side effects: the inner observable is empty
                                    // and the handler never emits a follow-up message.
                                    return Observable.Empty<IMsg>();
                                }))
                    .SelectMany(msg => msg);
            }
        }
    }
}
