/*
 * Switches the signed-in user to another account through a chain of messages. Dispatching Msg
 * marks account data as loading, and Handler runs the same Msg through TryRx with retry. Msg is
 * also a MediatR request, answered by RequestHandler with a POST to v3/account/change. A response
 * becomes Succeeded carrying its AuthKey, and an error becomes Failed. Succeeded stores the token,
 * clears the available accounts, reads the current account id from the token, and then emits
 * messages that save the login and reload account info. Failed marks the load as errored and
 * raises a request-error message with text for the user.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.Models.Account;
using eBill.ViewModels.Base;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.AccountOverview
{
  public static class ChangeAccount
  {
    public class Msg : IMsg, IRequest<ChangeAccountResponse>
    {
      public int AccountId { get; }

      public Msg(int accountId)
      {
        AccountId = accountId;
      }
    }

    public class StartedHandler : IMsgHandler<Msg, AppState>
    {
      public AppState Handle(AppState current, Msg msg) => current
        .With(i => i.UserInfoState.AccountDataLoadState, LoadState.Loading);
    }

    public class Handler : IRxHandler<AppState>
    {
      private ITryRx TryRx { get; }

      public Handler(ITryRx tryRx)
      {
        TryRx = tryRx;
      }

      /// <summary>
      /// Switch drops the result stream of an earlier request when a newer Msg arrives, so only the
      /// latest account change produces Succeeded or Failed. Two quick changes therefore end in a
      /// single outcome.
      /// </summary>
      public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
        .OfType<Msg>()
        .Select(msg => TryRx.TryWithRetry(msg)
          .MapT(response => new Succeeded.Msg(response.AuthKey) as IMsg)
          .IfErrorT(ex => new Failed.Msg(ex) as IMsg)
        )
        .Switch();
    }

    public class RequestHandler : IRequestHandler<Msg, ChangeAccountResponse>
    {
      private IHttpSettings HttpSettings { get; }

      public RequestHandler(IHttpSettings httpSettings)
      {
        HttpSettings = httpSettings;
      }

      /// <summary>
      /// The whole Msg, with its AccountId, is serialized as the JSON body. The reply is read as
      /// ChangeAccountResponse, and its AuthKey later becomes Succeeded.AuthToken.
      /// </summary>
      public Task<ChangeAccountResponse> Handle(Msg request, CancellationToken cancellationToken) => HttpSettings.GetAuthenticatedRequest()
        .AppendPathSegments("v3", "account", "change")
        .PostJsonAsync(request, cancellationToken)
        .ReceiveJson<ChangeAccountResponse>();
    }

    public static class Succeeded
    {
      public class Msg : IMsg
      {
        public string AuthToken { get; }

        public Msg(string authToken)
        {
          AuthToken = authToken;
        }
      }

      public class Handler : IMsgHandler<Msg, AppState>
      {
        private ITokenParser TokenParser { get; }

        public Handler(ITokenParser tokenParser)
        {
          TokenParser = tokenParser;
        }

        /// <summary>
        /// The current account id comes from parsing the returned token, not from the requested
        /// AccountId, so state follows what the server issued. Available accounts are reset to
        /// empty, and the loading state ends as Loaded.
        /// </summary>
        public AppState Handle(AppState current, Msg msg) => current
          .With(i => i.UserInfoState.AvailableAccounts, Lst<AvailableAccount>.Empty)
          .With(i => i.UserInfoState.Token, msg.AuthToken)
          .With(i => i.UserInfoState.AccountDataLoadState, LoadState.Loaded)
          .With(i => i.UserInfoState.CurrentAccountId, TokenParser.ParseToken(msg.AuthToken));
      }

      public class RxHandler : IRxHandler<AppState>
      {
        /// <summary>
        /// Each Succeeded yields two messages in order: first SaveLoginInfo with the new token,
        /// then RetrieveAccountInfo. Return wraps the list in a one-item observable, and the second
        /// SelectMany flattens the list into separate messages.
        /// </summary>
        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
          .OfType<Msg>()
          .SelectMany(msg => Prelude.List<IMsg>(new SaveLoginInfo.Msg(msg.AuthToken),
              new RetrieveAccountInfo.Msg()
            )
            .Return()
          )
          .SelectMany(i => i);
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

      public class Handler : IMsgHandler<Msg, AppState>
      {
        public AppState Handle(AppState current, Msg msg) => current
          .With(i => i.UserInfoState.AccountDataLoadState, LoadState.Errored);
      }

      public class RxHandler : IRxHandler<AppState>
      {
        /// <summary>
        /// Each Failed maps to one RequestErrored message with fixed user-facing text. Switch
        /// flattens the one-item observables that Return produces.
        /// </summary>
        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
          .OfType<Msg>()
          .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to change to new account. Please try again.",
              "Request Failed")
            .Return()
          )
          .Switch();
      }
    }
  }
}
