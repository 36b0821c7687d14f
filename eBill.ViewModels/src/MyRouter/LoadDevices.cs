/*
 * Loads the user's router devices from the server through a message pipeline and records the
 * outcome in RouterState. Dispatching LoadDevices.Msg sets LoadingDevices to Loading, and Handler
 * passes the same message to TryWithRetry. Because Msg is also a request, RequestHandler answers
 * it with an authenticated JSON GET. Handler then turns the response into Succeeded.Msg, or any
 * error into Failed.Msg. Failed.RxHandler adds a RequestErrored message on top of the Errored
 * state.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using System.Security.Authentication;
using eBill.Models;

namespace eBill.ViewModels.MyRouter
{
	public static class LoadDevices
	{
		/// <summary>
		/// Doubles as the trigger message and as the request whose response type is
		/// GetRoutersResponse.
		/// </summary>
		public class Msg : IMsg, IRequest<GetRoutersResponse>
		{
		}

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			/// <summary>
			/// Runs when the load starts; only LoadingDevices changes, so any previously loaded
			/// devices stay in state.
			/// </summary>
			public AppState Handle(AppState current, Msg msg)
				=> current.With(i => i.RouterState.LoadingDevices, LoadState.Loading);
		}

		public class Handler : IRxHandler<AppState>
		{
			private ITryRx TryRx { get; }

			public Handler(ITryRx tryRx) => TryRx = tryRx;

			/// <summary>
			/// Each Msg starts its own retrying request; only the response's Devices list goes on
			/// in the Succeeded message.
			/// </summary>
			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				=> msgs.OfType<Msg>().SelectMany(msg => TryRx
						.TryWithRetry<GetRoutersResponse>(msg)
						.MapT(response => (IMsg)new Succeeded.Msg(response.Devices))
						.IfErrorT(ex => new Failed.Msg(ex)));
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public IEnumerable<Device> Devices { get; }

				public Msg(IEnumerable<Device> devices) => Devices = devices;
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// An empty device list counts as NotLoaded rather than Loaded, so a user with no
				/// routers is not shown a loaded picker.
				/// </summary>
				public AppState Handle(AppState current, Msg msg)
					=> current
						.With(i => i.RouterState.LoadingDevices, msg.Devices.Any() ? LoadState.Loaded : LoadState.NotLoaded)
						.With(i => i.RouterState.Devices, msg.Devices.Freeze());
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }

				/// <summary>
				/// Exception may be null, and it is passed on unchanged to RequestErrored.
				/// </summary>
				public Msg(Exception exception = null) => Exception = exception;
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				/// <summary>
				/// Clears Devices to an empty list, so a failed reload also drops devices from an
				/// earlier success.
				/// </summary>
				public AppState Handle(AppState current, Msg msg)
					=> current
						.With(i => i.RouterState.LoadingDevices, LoadState.Errored)
						.With(i => i.RouterState.Devices, Lst<Device>.Empty);
			}

			public class RxHandler : IRxHandler<AppState>
			{
				/// <summary>
				/// Converts every failure into a user-facing error message with a fixed text and
				/// title.
				/// </summary>
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
					=> msgs
						.OfType<Msg>()
						.Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to retrieve routers.", "Request Failed"));
			}
		}

		public class RequestHandler : IRequestHandler<Msg, GetRoutersResponse>
		{
			private IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings httpSettings) => HttpSettings = httpSettings;

			/// <summary>
			/// Requests the myrouter/devices segments on the authenticated base request and honours
			/// the caller's cancellation token.
			/// </summary>
			public Task<GetRoutersResponse> Handle(Msg request, CancellationToken cancellationToken)
				=> HttpSettings
						.GetAuthenticatedRequest()
						.AppendPathSegments("myrouter", "devices")
						.WithJsonAccept()
						.GetJsonAsync<GetRoutersResponse>(cancellationToken);
		}
	}
}
