namespace eBill.ViewModels.LocateCompany
{
    using Models;
    using RaltaTix.Redux;
    using MediatR;
    using RaltaTix.Functional;
    using eBill.ViewModels.Extensions;
    using Flurl;
    using Flurl.Http;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using eBill.ViewModels.ReduxStates;
    using eBill.ViewModels.Utilities;
    using System.Threading;
    using System.Threading.Tasks;
    using Logging;

    /// <summary>
    /// Where do I Begin
    /// </summary>
    public static class FindLocalCompanies
    {
        /// <summary>
        /// Message
        /// </summary>
        public class Msg : IMsg, IRequest<Lst<CompanyInfo>>
        {
            /// <summary>
            /// Gets or sets the zip code.
            /// </summary>
            /// <value>
            /// The zip code.
            /// </value>
            public string? ZipCode { get; set; }

            /// <summary>
            /// Gets or sets the environment code.
            /// </summary>
            /// <value>
            /// The environment code.
            /// </value>
            public string? EnvironmentCode { get; set; }

            /// <summary>
            /// Gets or sets the domain.
            /// </summary>
            /// <value>
            /// The domain.
            /// </value>
            public string? Domain { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Msg"/> class.
            /// </summary>
            /// <param name="zipCode">The zip code.</param>
            public Msg(string zipCode)
            {
                // EnvironmentCode and Domain stay null with this constructor, and only ZipCode is
                // sent to the lookup request.
                ZipCode = zipCode;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Msg"/> class.
            /// </summary>
            /// <param name="environmentCode">The environment code.</param>
            /// <param name="domain">The domain.</param>
            public Msg(string environmentCode, string domain)
            {
                // ZipCode stays null here, so the request is sent with an unset zip code
                // parameter.
                EnvironmentCode = environmentCode;
                Domain = domain;
            }
        }

        /// <summary>
        /// Starting the Process
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "used at runtime dependency resolution")]
        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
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
                // Old results are cleared when a search starts, so a stale list is never shown
                // next to a loading indicator.
                return
                    current
                        .With(i => i.LoginState.LocalCompanies,     Lst<CompanyInfo>.Empty)
                        .With(state => state.LoginState.IsLoadingCompanies, true);
            }
        }

        /// <summary>
        /// Rx Handler
        /// </summary>
        /// <seealso cref="RaltaTix.Redux.IRxHandler{AppState}" />
        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Handler"/> class.
            /// </summary>
            /// <param name="tryRx">The Try functions with Exponent backoff.</param>
            public Handler(
                ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// Handles the specified messages.
            /// </summary>
            /// <param name="msgs">The messages.</param>
            /// <param name="states">The states.</param>
            /// <returns>
            /// A message based on how it went.
            /// </returns>
            public IObservable<IMsg> Handle(
                IObservable<IMsg> msgs,
                IObservable<AppState> states)
            {
                // SelectMany lets overlapping searches run at once, so results from an older
                // search can arrive after those from a newer one.
                return msgs
                    .OfType<Msg>()
                    .SelectMany(msg =>
                        TryRx.TryWithRetry(msg)
                            .MapT(result =>
                                result.Any() ?
                                    (IMsg)new Succeeded.Msg(result) :
                                    new Failed.Msg())
                            .IfErrorT(e => new Failed.Msg(e)));
            }
        }

        /// <summary>
        /// Stuff To do When the List of Companies are found
        /// </summary>
        public static class Succeeded
        {
            /// <summary>
            /// Succeeded
            /// </summary>
            public class Msg : IMsg
            {
                /// <summary>
                /// Gets the companies.
                /// </summary>
                /// <value>
                /// The companies.
                /// </value>
                public Lst<CompanyInfo> Companies { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg"/> class.
                /// </summary>
                /// <param name="companies">The companies.</param>
                public Msg(
                    Lst<CompanyInfo> companies)
                {
                    Companies = companies;
                }
            }

            /// <summary>
            /// Lookup Succeeded Handler
            /// </summary>
            /// <seealso cref="RaltaTix.Redux.IMsgHandler{Succeeded.Msg, AppState}" />
            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                /// <summary>
                /// Handles the specified current.
                /// </summary>
                /// <param name="current">The current.</param>
                /// <param name="msg">The MSG.</param>
                /// <returns>
                /// Our new state
                /// </returns>
                public AppState Handle(AppState current, Succeeded.Msg msg)
                {
                    return
                        current
                            .With(i => i.LoginState.LocalCompanies,     msg.Companies)
                            .With(state => state.LoginState.IsLoadingCompanies, false);
                }
            }
        }

        /// <summary>
        /// Stuff To do When no Companies are found
        /// </summary>
        public static class Failed
        {
            /// <summary>
            /// Failed
            /// </summary>
            /// <seealso cref="RaltaTix.Redux.IMsg" />
            public class Msg : IMsg
            {
                /// <summary>
                /// Gets the exception.
                /// </summary>
                /// <value>
                /// The exception.
                /// </value>
                public Exception? Exception { get; }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg"/> class.
                /// </summary>
                public Msg()
                {
                }

                /// <summary>
                /// Initializes a new instance of the <see cref="Msg"/> class.
                /// </summary>
                /// <param name="exception">The exception.</param>
                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }

            /// <summary>
            /// Lookup Failed Handler
            /// </summary>
            /// <seealso cref="RaltaTix.Redux.IMsgHandler{Failed.Msg, AppState}" />
            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// Handles the specified current.
                /// </summary>
                /// <param name="current">The current.</param>
                /// <param name="msg">The MSG.</param>
                /// <returns>
                /// Our new state
                /// </returns>
                public AppState Handle(AppState current, Failed.Msg msg)
                {
                    // Results are cleared on failure as well, so a failed search never leaves the
                    // previous search's companies on screen.
                    return
                        current
                            .With(i => i.LoginState.LocalCompanies,     Lst<CompanyInfo>.Empty)
                            .With(state => state.LoginState.IsLoadingCompanies, false);
                }
            }

            /// <summary>
            /// Lookup Failed Rx Handler
            /// </summary>
            /// <seealso cref="RaltaTix.Redux.IRxHandler{AppState}" />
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
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // A failure without an exception means the lookup returned an empty list,
                    // which is shown as a no-companies alert; a failure with an exception becomes
                    // a request error.
                    return msgs
                        .OfType<Failed.Msg>()
                        .Select(msg =>
                            msg.Exception == null ?
                                Observable.Return<IMsg>(new ShowAlert.Msg("No companies in the searched area. Please try again or contact your provider.", "Lookup Failed."))
                                :
                                Observable
                                    .Return<IMsg>(new RequestErrored.Msg(msg.Exception, "Could not locate nearby companies. Please try again", "Request Failed")))
                        .Switch();
                }
            }
        }

        /// <summary>
        /// Our Request Handler
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedType.Global", Justification = "Used at Runtime")]
        public class RequestHandler : IRequestHandler<Msg, Lst<CompanyInfo>>
        {
            private IApplicationConfig AppConfig { get; }

            public RequestHandler(IApplicationConfig appConfig)
            {
                AppConfig = appConfig;
            }

            /// <summary>
            /// Handles a request
            /// </summary>
            /// <param name="request">The request</param>
            /// <param name="cancellationToken">Cancellation token</param>
            /// <returns>Response from the request</returns>
            public async Task<Lst<CompanyInfo>> Handle(Msg request, CancellationToken cancellationToken)
            {
                // The zip code is the only query parameter; when ZipCode is null the parameter is
                // not set.
                var result = await AppConfig.CompanyLookupAddress
                    .SetQueryParam("zipCode", request.ZipCode)
                    .WithJsonAccept()
                    .WithMGApiKey()
                    .GetJsonAsync<ResultObject>(cancellationToken: cancellationToken);

                // A null body is treated as an empty list, which the Rx handler then reports as a
                // no-companies failure.
                return result != null ? Lst<CompanyInfo>.Create(result.Companies) : Lst<CompanyInfo>.Empty;
            }

            /// <summary>
            /// Matches the shape of the JSON body; only the Companies array is read.
            /// </summary>
            private class ResultObject
            {
                /// <summary>
                /// Gets or sets the companies.
                /// </summary>
                /// <value>
                /// The companies.
                /// </value>
                public List<CompanyInfo> Companies { get; set; } = default!;
            }
        }
    }
}
