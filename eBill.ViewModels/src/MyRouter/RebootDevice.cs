/*
 * Reboots a router device through a chain of messages. Dispatching Msg makes StartedHandler set
 * RouterState.RebootingDevice to true, while Handler passes the same message to TryRx.TryWithRetry
 * and turns the outcome into a Succeeded.Msg or a Failed.Msg. Both outcome reducers set the flag
 * back to false. Failed's RxHandler also turns the failure into a RequestErrored message with a
 * fixed text. Msg is also a MediatR request, and RequestHandler sends it as an authenticated POST
 * to the device's reboot path.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using MediatR;
using static RaltaTix.Functional.GenExt;

namespace eBill.ViewModels.MyRouter
{
    public static class RebootDevice
    {
        public class Msg : IMsg, IRequest
        {
            public long DeviceID { get; }

            public Msg(long deviceID)
            {
                this.DeviceID = deviceID;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // The flag is raised as soon as the message is reduced, so the view can show
                // progress until a Succeeded or Failed message clears it.
                return current.With(i => i.RouterState.RebootingDevice, true);
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }

            public Handler(ITryRx tryRx)
            {
                this.TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // SelectMany flattens every inner observable, so a second reboot does not cancel
                // the first, and each request still reports its own outcome.
                return
                    msgs
                        .OfType<Msg>()
                        .Select(msg =>
                            this.TryRx.TryWithRetry(msg)
                                .MapT(success => (IMsg) new Succeeded.Msg())
                                .IfErrorT(ex => new Failed.Msg(ex) as IMsg))
                        .SelectMany(i => i);
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {

            }

            public class Handler : IMsgHandler<Succeeded.Msg, AppState>
            {
                public AppState Handle(AppState current, Succeeded.Msg msg)
                {
                    return current.With(i => i.RouterState.RebootingDevice, false);
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// The exception is optional and may be null; it is passed on to RequestErrored as
                /// it is.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Failed.Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.RouterState.RebootingDevice, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return
                        msgs
                            .OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to reboot router."));
                }
            }
        }

        public class RequestHandler : AsyncRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            protected override Task Handle(Msg request, CancellationToken cancellationToken)
            {
                // The POST has no body. For DeviceID 42 the segments myrouter/devices/42/reboot
                // are appended to the authenticated request, and the cancellation token is passed
                // through.
                return
                    this.HttpSettings.GetAuthenticatedRequest()
                        .AppendPathSegments("myrouter", "devices", $"{request.DeviceID}", "reboot")
                        .PostAsync(null, cancellationToken);
            }
        }
    }
}
