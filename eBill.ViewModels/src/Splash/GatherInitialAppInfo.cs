/*
 * Loads site settings at startup and records its progress in the store. A Msg reaches Handler,
 * which sends a LoadSiteSettings request through TryRx and turns the outcome into Succeeded.Msg or
 * Failed.Msg. Separately, StartedHandler marks CompanyInfoState.SiteSettingsLoadState as Loading
 * for the same start message. Each outcome has a reducer that sets that state to Loaded or
 * Errored, and an RxHandler that emits follow-up messages. On success these are the settings
 * payload and an account lookup; on failure it is a user-facing error.
 */
using IS.Redux.Navigation;
using eBill.Models;
using eBill.ViewModels.AccountOverview;
using eBill.ViewModels.Base;
using eBill.ViewModels.LocateCompany;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using MediatR;
using System;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;
using static RaltaTix.Functional.GenExt;
using RaltaTix.Functional;
using System.Reactive.Linq;

namespace eBill.ViewModels.Splash
{
    public static class GatherInitialAppInfo
    {
        public class Msg : IMsg, IRequest
        {
            public string Token { get; }

            public Msg(string token)
            {
                Token = token;
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// SelectMany gives every start message its own request stream and merges the results.
            /// A second start while one is pending therefore runs another request rather than
            /// cancelling the first.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // The success value is cast to IMsg so that it and the Failed.Msg produced on
                // error fit one result stream of messages.
                return msgs.OfType<Msg>()
                    .SelectMany(
                        msg => TryRx
                            .TryWithRetry(
                                new LoadSiteSettings.Msg()
                            ).MapT(
                                response => (IMsg) new Succeeded.Msg(response)
                            )
                            .IfErrorT(
                                ex => new Failed.Msg(ex)
                            )
                    );
            }

            /// <summary>
            /// Reducer for the same start message as Handle, so the stored load state reads Loading
            /// once the start message has been reduced.
            /// </summary>
            public class StartedHandler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(
                        i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Loading
                    );
                }
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public SiteSettingsResponse SiteSettingsResponse { get; }

                public Msg(SiteSettingsResponse siteSettingsResponse)
                {
                    SiteSettingsResponse = siteSettingsResponse;
                }
            }

            /// <summary>
            /// Only the load state changes here; the settings payload itself is passed on by
            /// RxHandler below.
            /// </summary>
            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Succeeded.Msg msg)
                {
                    return current.With(
                        i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Loaded
                    );
                }
            }

            /// <summary>
            /// For each success this emits two messages in order. First the payload is forwarded as
            /// LoadSiteSettings.Succeeded so its own handlers can take it, then account info is
            /// requested with navigation turned on.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<Msg>()
                        .SelectMany(
                            msg =>
                                List<IMsg>(
                                    new LoadSiteSettings.Succeeded.Msg(
                                        msg.SiteSettingsResponse
                                    ),
                                    new RetrieveAccountInfo.Msg(
                                        shouldNavigate: true
                                    )
                                )
                        );
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// The exception defaults to null, so a failure can be reported without one, and
                /// RxHandler forwards whatever is held.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                public AppState Handle(AppState current, Failed.Msg msg)
                {
                    return current.With(
                        i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Errored
                    );
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    // Each failure becomes one RequestErrored message with a fixed text and title,
                    // carrying the original exception along.
                    return msgs.OfType<Msg>()
                        .Select(msg =>
                            new RequestErrored.Msg(
                                msg.Exception,
                                "Failed to load saved company information. Please try again.",
                                "Request Failed"
                            )
                        );
                }
            }
        }
    }
}
