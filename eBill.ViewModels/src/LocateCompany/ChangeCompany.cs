namespace eBill.ViewModels.LocateCompany
{
    using ReduxStates;
    using RaltaTix.Redux;
    using RaltaTix.Functional;
    using Models;
    using System;
    using System.Reactive.Linq;

    /// <summary>
    /// Handlers for changing the company
    /// </summary>
    public static class ChangeCompany
    {
        /// <summary>
        /// Message
        /// </summary>
        public class Msg : IMsg
        {
            /// <summary>
            /// Gets the company.
            /// </summary>
            /// <value>
            /// The company.
            /// </value>
            public CompanyInfo Company { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Msg"/> class.
            /// </summary>
            /// <param name="company">The company.</param>
            public Msg(
                CompanyInfo company)
            {
                Company = company;
            }
        }

        /// <summary>
        /// Stuff to do when the company is changed
        /// </summary>
        public class Handler : IRxHandler<AppState>
        {
            private IS.Essentials.ISecureStorage Storage { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler"/> class.
            /// </summary>
            /// <param name="storage">The storage.</param>
            public Handler(IS.Essentials.ISecureStorage storage)
            {
                Storage = storage;
            }

            /// <summary>
            /// Handles the specified messages.
            /// </summary>
            /// <param name="msgs">The messages.</param>
            /// <param name="states">The states.</param>
            /// <returns>
            /// Response to the Message.
            /// </returns>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // Changing company only forwards to SetCompanyInfo; the state update and the
                // settings reload both hang off that message.
                return msgs
                    .OfType<Msg>()
                    .Select(msg => new SetCompanyInfo.Msg(msg.Company));
            }
        }

        /// <summary>
        /// Stuff To do When the Company Info is set
        /// </summary>
        public static class SetCompanyInfo
        {
            /// <summary>
            /// Company Changed
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Gets the company.
                /// </summary>
                /// <value>
                /// The company.
                /// </value>
                public CompanyInfo Company { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg"/> class.
                /// </summary>
                /// <param name="company">The company.</param>
                public Msg(
                    CompanyInfo company)
                {
                    Company = company;
                }
            }

            /// <summary>
            /// Company Changed Handler
            /// </summary>
            public class Handler : IMsgHandler<SetCompanyInfo.Msg, AppState>
            {
                /// <summary>
                /// Handles the specified current.
                /// </summary>
                /// <param name="current">The current.</param>
                /// <param name="msg">The MSG.</param>
                /// <returns>
                /// Our new state
                /// </returns>
                public AppState Handle(AppState current, SetCompanyInfo.Msg msg)
                {
                    // Only the four company fields change; the rest of the state, including any
                    // stored login token, is left untouched.
                    return
                        current
                            .With(x => x.CompanyInfoState.CompanyName,              msg.Company.Name)
                            .With(x => x.CompanyInfoState.CompanyUrl,               msg.Company.ApiUrl)
                            .With(x => x.CompanyInfoState.DarkCompanyLogoUrl,       msg.Company.DarkThemeLogoUrl)
                            .With(x => x.CompanyInfoState.LightCompanyLogoUrl,      msg.Company.LightThemeLogoUrl);
                }
            }

            /// <summary>
            /// Company Changed Rx Handler
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Handles the specified messages.
                /// </summary>
                /// <param name="msgs">The messages.</param>
                /// <param name="states">The states.</param>
                /// <returns>
                /// Message.
                /// </returns>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // Site settings are reloaded after every company change, so the settings
                    // always follow the newly selected company.
                    return msgs
                        .OfType<Msg>()
                        .Select(msg => (IMsg)new LoadSiteSettings.Msg());
                }
            }
        }
    }
}
