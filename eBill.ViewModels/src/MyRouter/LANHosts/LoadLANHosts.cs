/*
 * Loads the LAN hosts of a router device. StartedHandler marks loading and clears any previous
 * hosts. The rx handler calls TryRx.TryWithRetry for each Msg, turning a response into
 * Succeeded.Msg and an error into Failed.Msg. Msg is also a MediatR request, which RequestHandler
 * serves with an authenticated JSON GET to myrouter/devices/{id}/LANHosts. A failure sets the
 * Errored state and also raises a RequestErrored message with user-facing text.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Reactive.Bindings.Extensions;

namespace eBill.ViewModels.MyRouter.LANHosts
{
	public static class LoadLANHosts
	{
		public class Msg : IMsg, IRequest<GetDeviceHostsResponse>
		{
			public long DeviceID { get; }

			public Msg(long deviceID)
			{
				DeviceID = deviceID;
			}
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg) =>
				current.With(i => i.RouterState.LoadingLANHosts, LoadState.Loading)
						  .With(i => i.RouterState.LANHosts, Lst<LANDeviceHost>.Empty);
		}

		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
			{
				TryRx = tryRx;
			}

			/// <summary>
			/// Switch drops the subscription to an earlier request when a newer Msg arrives, so
			/// only the latest request's outcome is emitted.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
				msgs.OfType<Msg>()
						  .Select(msg => TryRx.TryWithRetry(msg)
											 .MapT(response => new Succeeded.Msg(response.Hosts.Freeze()) as IMsg)
											 .IfErrorT(ex => new Failed.Msg(ex)))
						  .Switch();
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public Lst<LANDeviceHost> Hosts { get; }

				public Msg(Lst<LANDeviceHost> hosts)
				{
					Hosts = hosts;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// An empty result gives None rather than Loaded. For example, 0 hosts leads to
				/// None and 3 hosts leads to Loaded.
				/// </summary>
				public AppState Handle(AppState current, Msg msg) =>
					current.With(i => i.RouterState.LoadingLANHosts, msg.Hosts.Count > 0 ? LoadState.Loaded : LoadState.None)
						   .With(i => i.RouterState.LANHosts, msg.Hosts);
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }

				/// <summary>
				/// Exception defaults to null, so a failure can be reported without one.
				/// </summary>
				public Msg(Exception exception = null)
				{
					Exception = exception;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// Only the load flag changes here; the host list stays empty, as StartedHandler
				/// left it.
				/// </summary>
				public AppState Handle(AppState current, Msg msg) =>
					current.With(i => i.RouterState.LoadingLANHosts, LoadState.Errored);
			}

			public class RxHandler : IRxHandler<AppState>
			{
				/// <summary>
				/// Each failure produces exactly one RequestErrored message, carrying the exception
				/// together with a fixed message and title.
				/// </summary>
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) =>
					msgs.OfType<Msg>()
						.Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to retrieve connected devices.", "Request Failed"));
			}
		}

		public class RequestHandler : IRequestHandler<Msg, GetDeviceHostsResponse>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings)
			{
				HttpSettings = httpSettings;
			}

			/// <summary>
			/// The cancellation token is passed through to the HTTP call, so cancelling the request
			/// aborts the GET.
			/// </summary>
			public Task<GetDeviceHostsResponse> Handle(Msg request, CancellationToken cancellationToken)
				=> HttpSettings.GetAuthenticatedRequest()
							   .AppendPathSegments("myrouter", "devices", request.DeviceID, "LANHosts")
							   .WithJsonAccept()
							   .GetJsonAsync<GetDeviceHostsResponse>(cancellationToken);
		}
	}
}
