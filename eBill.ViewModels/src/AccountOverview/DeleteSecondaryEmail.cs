/*
 * Deletes a secondary email address from the web user's profile. Dispatching Msg raises
 * IsUpdatingEmail, and Handler runs the Msg through TryRx with retry. RequestHandler answers the
 * Msg as a MediatR request by sending a DELETE to v2/webuser/emails followed by the address.
 * Success and failure both clear IsUpdatingEmail. Success then shows a notification and asks for
 * fresh account info, while failure raises a request-error message.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.AccountOverview
{
  public static class DeleteSecondaryEmail
  {
    public class Msg : IMsg, IRequest
    {
      public string Email { get; }

      public Msg(string email)
      {
        Email = email;
      }
    }

    public class StartedHandler : IMsgHandler<Msg, AppState>
    {
      public AppState Handle(AppState current, Msg msg) => current
        .With(i => i.UserInfoState.IsUpdatingEmail, true);
    }

    public class Handler : IRxHandler<AppState>
    {
      public ITryRx TryRx { get; }

      public Handler(ITryRx tryRx)
      {
        TryRx = tryRx;
      }

      /// <summary>
      /// SelectMany keeps every deletion in flight, unlike the Switch in ChangeAccount. Each
      /// dispatched address therefore gets its own Succeeded or Failed, even when several overlap.
      /// </summary>
      public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
        .OfType<Msg>()
        .SelectMany(msg => TryRx.TryWithRetry(msg)
          .MapT(_ => new Succeeded.Msg() as IMsg)
          .IfErrorT(e => new Failed.Msg(e) as IMsg)
        );
    }

    public static class Succeeded
    {
      public class Msg : IMsg
      {}
      
      public class Handler : IMsgHandler<Msg, AppState>
      {
        public AppState Handle(AppState current, Msg msg) => current
          .With(i => i.UserInfoState.IsUpdatingEmail, false);
      }
      
      public class RxHandler : IRxHandler<AppState>
      {
        private IDisplayMessages DisplayMessages { get; }

        public RxHandler(IDisplayMessages displayMessages)
        {
          DisplayMessages = displayMessages;
        }

        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
          .OfType<Msg>()
          .Select(msg =>
          {
            // The notification is raised as a side effect inside Select, once for each Succeeded
            // message that reaches this handler.
            DisplayMessages.Notify("Secondary email deleted.", NotificationState.Success);
            // Nothing here removes the address from state, so reloading account info is what
            // refreshes the secondary email list after a delete.
            return new RetrieveAccountInfo.Msg();
          });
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
      
      /// <summary>
      /// Clearing the flag on failure matters, because IsUpdatingEmail feeds IsUpdating in
      /// ManageEmailsViewModel, and the email commands stay disabled while it is true.
      /// </summary>
      public class Handler : IMsgHandler<Msg, AppState>
      {
        public AppState Handle(AppState current, Msg msg) => current
          .With(i => i.UserInfoState.IsUpdatingEmail, false);
      }
      
      public class RxHandler : IRxHandler<AppState>
      {
        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
          .OfType<Msg>()
          .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to delete secondary email. Please try again.",
            "Request Failed"));
      }
    }

    public class RequestHandler : AsyncRequestHandler<Msg>
    {
      private IHttpSettings HttpSettings { get; }

      public RequestHandler(IHttpSettings settings)
      {
        HttpSettings = settings;
      }

      /// <summary>
      /// With fullyEncode false, Flurl encodes only characters that are illegal in a path, so
      /// reserved characters in the address go into the URL unencoded.
      /// </summary>
      protected override Task Handle(Msg request, System.Threading.CancellationToken cancellationToken) => HttpSettings.GetAuthenticatedRequest()
        .AppendPathSegments("v2", "webuser", "emails")
        .AppendPathSegment(request.Email, fullyEncode: false)
        .DeleteAsync(cancellationToken);
    }
  }
}
