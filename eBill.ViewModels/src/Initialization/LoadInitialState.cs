/*
 * Restores a saved company and login session from secure storage at startup and turns the outcome
 * into follow-up messages. LoadInitialState.Msg triggers Handler, which reads six stored keys and
 * emits either Succeeded.Msg or Failed.Msg. On success, Succeeded.Handler writes the values into
 * AppState, and Succeeded.RxHandler emits messages that apply the theme and pass the token onward.
 * On failure, Failed.RxHandler picks the next step from the configured application ID.
 */
using IS.Essentials;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Settings;
using eBill.ViewModels.Splash;
using eBill.ViewModels.Utilities;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace eBill.ViewModels.Initialization
{
    public static class LoadInitialState
    {
        public class Msg : IMsg { }

        public class Handler : IRxHandler<AppState>
        {
            private ISecureStorage Storage { get; }

            public Handler(
                ISecureStorage storage
            )
            {
                Storage = storage;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                return msgs
                    .OfType<Msg>()
                    .SelectMany(msg => Observable.FromAsync<IMsg>(async _ =>
                    {
                        // All six keys are requested in one call, and any key absent from the
                        // result makes TryGetValue below return false.
                        var v = await Storage.GetValues(new[]
                        {
                            "Name",
                            "ApiUrl",
                            "LightLogoUrl",
                            "DarkLogoUrl",
                            "LoginToken",
                            "ThemeOverride"
                        });

                        // Name, ApiUrl, both logo URLs and LoginToken are all required, while
                        // ThemeOverride is optional. If any required key is missing, the result is
                        // Failed. For example, a stored name and URLs with no LoginToken entry
                        // yields Failed.Msg.
                        if (
                            v.TryGetValue("Name", out var name) &&
                            v.TryGetValue("ApiUrl", out var url) &&
                            v.TryGetValue("LightLogoUrl", out var light) &&
                            v.TryGetValue("DarkLogoUrl", out var dark) &&
                            v.TryGetValue("LoginToken", out var token)
                        )
                        {
                            // A LoginToken entry that exists but is null or empty also counts as
                            // no session, so it yields Failed rather than Succeeded.
                            if (string.IsNullOrEmpty(token))
                            {
                                return new Failed.Msg();
                            }

                            // A missing or null override falls back to "System". An empty string
                            // is not null, so it is passed through unchanged.
                            if (!v.TryGetValue("ThemeOverride", out var theme) || theme == null)
                            {
                                theme = "System";
                            }

                            return new Succeeded.Msg(name, url, light, dark, token, theme);
                        }

                        return new Failed.Msg();
                    }));
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public string CompanyName { get; }

                public string ApiUrl { get; }

                public string LightLogoUrl { get; }

                public string DarkLogoUrl { get; }

                public string Token { get; }

                public string Theme { get; }

                public Msg(
                    string companyName,
                    string apiUrl,
                    string lightLogoUrl,
                    string darkLogoUrl,
                    string token,
                    string theme
                )
                {
                    CompanyName = companyName;
                    ApiUrl = apiUrl;
                    LightLogoUrl = lightLogoUrl;
                    DarkLogoUrl = darkLogoUrl;
                    Token = token;
                    Theme = theme;
                }
            }

            /// <summary>
            /// Returns the state with the restored values set through With, spread across the
            /// company info, user info and app configuration sections.
            /// </summary>
            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(
                    AppState current,
                    Msg msg
                ) =>
                    current
                        .With(i => i.CompanyInfoState.CompanyUrl, msg.ApiUrl)
                        .With(i => i.CompanyInfoState.CompanyName, msg.CompanyName)
                        .With(i => i.CompanyInfoState.LightCompanyLogoUrl, msg.LightLogoUrl)
                        .With(i => i.CompanyInfoState.DarkCompanyLogoUrl, msg.DarkLogoUrl)
                        .With(i => i.UserInfoState.Token, msg.Token)
                        .With(i => i.AppConfigurationState.OverriddenTheme, msg.Theme);
            }

            /// <summary>
            /// Each success emits exactly two messages in this order: first SetCurrentTheme with
            /// the chosen theme, then GatherInitialAppInfo with the restored token.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states
                ) =>
                    msgs
                        .OfType<Msg>()
                        .SelectMany(msg => new IMsg[]
                            {
                                new SetCurrentTheme.Msg(msg.Theme),
                                new GatherInitialAppInfo.Msg(msg.Token)
                            }
                        );
            }
        }

        public static class Failed
        {
            public class Msg : IMsg { }

            public class RxHandler : IRxHandler<AppState>
            {
                private IApplicationConfig AppConfig { get; }

                public RxHandler(
                    IApplicationConfig appConfig
                )
                {
                    AppConfig = appConfig;
                }

                /// <summary>
                /// When AppConfig.ID is Guid.Empty, ShowLocateCompany.Msg is emitted. Any other ID
                /// emits LocateCompanyByGuid.Msg carrying that ID. Exactly one message is produced
                /// per failure.
                /// </summary>
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states
                ) =>
                    msgs
                        .OfType<Msg>()
                        .SelectMany(msg => Observable.Return<IMsg>((AppConfig.ID == Guid.Empty) switch
                        {
                            false => (IMsg)new LocateCompanyByGuid.Msg(AppConfig.ID),
                            true => new ShowLocateCompany.Msg()
                        }));
            }
        }
    }
}
