/*
 * Runs a directory search through the same message pattern as the deposits fetch.
 * SearchDirectory.Msg carries the search fields. StartedHandler sets IsSearching, and Handler
 * sends the Msg through TryRx with retry. As a MediatR request, the Msg reaches RequestHandler,
 * which builds a GET to v2/directory/Search with query parameters. A result becomes Succeeded.Msg,
 * which stores the frozen listings. Any error becomes a Failed.Msg that empties the listings and
 * is then reported through RequestErrored.Msg. Both outcomes clear IsSearching.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.DirectorySearch
{
    public static class SearchDirectory
    {
        /// <summary>
        /// Any of the string fields may be null. RequestHandler then leaves that parameter out of
        /// the query.
        /// </summary>
        public class Msg : IMsg, IRequest<DirectorySearchResponse>
        {
            public ListingTypes ListingType { get; }
            public string LastNameOrBusiness { get; }
            public string FirstName { get; }
            public string City { get; }

            public Msg(ListingTypes listingType, string lastNameOrBusiness, string firstName, string city)
            {
                ListingType = listingType;
                LastNameOrBusiness = lastNameOrBusiness;
                FirstName = firstName;
                City = city;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg) => 
                // ReSharper disable once ConvertClosureToMethodGroup
                current.With(i => i.DirectorySearchState.IsSearching, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }
            
            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// SelectMany lets overlapping searches run at once. Whichever result arrives last sets
            /// DirectoryListings, whatever the order the searches were sent in.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs
                    .OfType<Msg>()
                    .SelectMany(
                        msg =>
                            TryRx
                                .TryWithRetry<DirectorySearchResponse>(msg)
                                .MapT(response => (IMsg) new Succeeded.Msg(response))
                                .IfErrorT(e=>new Failed.Msg()));
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public DirectorySearchResponse DirectorySearchResponse { get; }

                public Msg(DirectorySearchResponse directorySearchResponse)
                {
                    DirectorySearchResponse = directorySearchResponse;
                }
            }

            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                /// <summary>
                /// Here Freeze() is applied in the reducer, not in the Rx handler, so Succeeded.Msg
                /// carries the raw response.
                /// </summary>
                public AppState Handle(AppState current, Succeeded.Msg msg) => 
                    // ReSharper disable once ConvertClosureToMethodGroup
                    current
                        .With(i => i.DirectorySearchState.IsSearching, false)
                        .With(i=>i.DirectorySearchState.DirectoryListings, msg.DirectorySearchResponse.DirectoryListings.Freeze());
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// The parameter defaults to null because Handler builds Failed.Msg with no
                /// arguments.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// Empties the listings so that results from an earlier search do not remain after
                /// a failure.
                /// </summary>
                public AppState Handle(AppState current, Failed.Msg msg) => 
                    // ReSharper disable once ConvertClosureToMethodGroup
                    current
                        .With(i => i.DirectorySearchState.IsSearching, false)
                        .With(i=>i.DirectorySearchState.DirectoryListings, Lst<DirectoryListing>.Empty);
                
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs
                        .OfType<Msg>()
                        .Select(msg => new RequestErrored.Msg(
                            msg.Exception, "Failed to retrieve search results. Please try again.", "Request Failed"));
            }
        }

        public class RequestHandler : IRequestHandler<Msg, DirectorySearchResponse>
        {
            IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings settings) => HttpSettings = settings;

            /// <summary>
            /// With NullValueHandling.Ignore, a null value drops that parameter from the query. For
            /// example, Msg(type, "abc", null, null) sends SearchMode, LastName and PageSize but no
            /// FirstName or City. ListingType is an enum and PageSize is the constant 1000, so
            /// neither can be null and both are always sent. The request asks for JSON and honours
            /// the cancellation token.
            /// </summary>
            public Task<DirectorySearchResponse> Handle(
                Msg request,
                CancellationToken cancellationToken) => 
                
                    HttpSettings
                        .GetAuthenticatedRequest()
                        .AppendPathSegments("v2", "directory", "Search")
                        .SetQueryParam("SearchMode", request.ListingType, NullValueHandling.Ignore)
                        .SetQueryParam("LastName", request.LastNameOrBusiness, NullValueHandling.Ignore)
                        .SetQueryParam("FirstName", request.FirstName, NullValueHandling.Ignore)
                        .SetQueryParam("City", request.City, NullValueHandling.Ignore)
                        .SetQueryParam("PageSize",1000, NullValueHandling.Ignore)
                        .WithJsonAccept()
                        .GetJsonAsync<DirectorySearchResponse>(cancellationToken);
        }
    }
}
