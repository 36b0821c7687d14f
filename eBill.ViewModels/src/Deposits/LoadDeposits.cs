/*
 * Fetches the deposit list through a chain of store messages. LoadDeposits.Msg goes to
 * StartedHandler, which raises the loading flag. The same Msg goes to Handler, which sends it
 * through TryRx with retry. Msg is also a MediatR request, and RequestHandler answers it with a
 * GET to v2/deposits. A response becomes Succeeded.Msg and an error becomes Failed.Msg. Both of
 * their reducers clear the loading flag. Failed.RxHandler then turns the failure into a
 * RequestErrored.Msg that carries user-facing text.
 */
using eBill.ViewModels.ReduxStates;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.DirectorySearch;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.Deposits
{
    public static class LoadDeposits
    {
        public class Msg : IMsg, IRequest<GetDepositDetailsResponse>
        {      
            public Msg()
            {
                
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// Only sets IsLoadingDeposits. The list already in state stays visible until Succeeded
            /// or Failed replaces it.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) =>
                // ReSharper disable once ConvertClosureToMethodGroup
                current.With(i => i.DepositState.IsLoadingDeposits, true);
        }

        public class Handler : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// SelectMany merges the inner results. Overlapping refreshes each run their own
            /// request, and their outcomes reach the store in arrival order, not in the order they
            /// were sent.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                msgs
                    .OfType<Msg>()
                    .SelectMany(
                        msg =>
                            TryRx
                                .TryWithRetry<GetDepositDetailsResponse>(msg)
                                .MapT(response => (IMsg)new Succeeded.Msg(response.Deposits.Freeze()))
                                .IfErrorT(e => new Failed.Msg(e)));
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public Lst<DepositDetail> Deposits { get; }

                public Msg(Lst<DepositDetail> deposits)
                {
                    Deposits = deposits;
                }
            }

            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                /// <summary>
                /// Clears the flag and replaces the stored list in a single reducer step, so the
                /// view never sees the new list while still loading.
                /// </summary>
                public AppState Handle(AppState current, Succeeded.Msg msg) =>
                    // ReSharper disable once ConvertClosureToMethodGroup
                    current
                        .With(i => i.DepositState.IsLoadingDeposits, false)
                        .With(i => i.DepositState.Deposits, msg.Deposits);
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                public Msg(Exception exception)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                /// <summary>
                /// On failure the list is emptied, not kept, so stale deposits are not shown after
                /// an error.
                /// </summary>
                public AppState Handle(AppState current, Failed.Msg msg) =>
                    // ReSharper disable once ConvertClosureToMethodGroup
                    current
                        .With(i => i.DepositState.IsLoadingDeposits, false)
                        .With(i => i.DepositState.Deposits, Lst<DepositDetail>.Empty);
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// This runs after Failed.Handler has reset state. It passes the exception on for
                /// display with a fixed title and message.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
                    msgs
                        .OfType<Msg>()
                        .Select(msg => new RequestErrored.Msg(
                            msg.Exception, "Failed to retrieve deposits. Please try again.", "Request Failed"));
            }
        }

        public class RequestHandler : IRequestHandler<Msg, GetDepositDetailsResponse>
        {
            IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings settings) => HttpSettings = settings;

            /// <summary>
            /// Starts from the request built by GetAuthenticatedRequest, appends v2/deposits, asks
            /// for JSON and passes the cancellation token to the GET.
            /// </summary>
            public Task<GetDepositDetailsResponse> Handle(
                Msg request,
                CancellationToken cancellationToken) =>

                HttpSettings
                    .GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "deposits")
                    .WithJsonAccept()
                    .GetJsonAsync<GetDepositDetailsResponse>(cancellationToken);
        }
    }
}
