/*
 * Loads the directory city list. The Msg sets the loading flag in the store and, through Handler,
 * is also sent as a request that RequestHandler answers by calling the cities endpoint. A response
 * becomes Succeeded, which stores the cities, and an error becomes Failed, which clears them and
 * is then turned into a RequestErrored message.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;

namespace eBill.ViewModels.DirectorySearch
{
	public static class LoadCities
	{
		public class Msg : IMsg, IRequest<GetCitiesResponse> { }

		public class StartedHandler : IMsgHandler<Msg, AppState>
		{
			public AppState Handle(AppState current, Msg msg)
			{
				// Starting a load also clears any previously found DirectoryListings.
				return current
					.With(i => i.DirectorySearchState.LoadingCities, true)
					.With(i => i.DirectorySearchState.DirectoryListings, Lst<DirectoryListing>.Empty);
			}
		}

		public class Handler : IRxHandler<AppState>
		{
			public ITryRx TryRx { get; }

			public Handler(ITryRx tryRx)
			{
				TryRx = tryRx;
			}

			public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
			{
				// For each Msg, TryRx runs the request with retry. Success maps to Succeeded with
				// the cities frozen, and any error maps to a Failed message with no exception
				// attached.
				return
					from msg in msgs.OfType<Msg>()
					from result in TryRx
						.TryWithRetry<GetCitiesResponse>(msg)
						.MapT<GetCitiesResponse, IMsg>(response => new Succeeded.Msg(response.Cities.Freeze()))
						.IfErrorT(_ => new Failed.Msg())
					select result;
			}
		}

		public static class Succeeded
		{
			public class Msg : IMsg
			{
				public Lst<CityState> Cities { get; }

				public Msg(Lst<CityState> cities)
				{
					Cities = cities;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					return current
						.With(i => i.DirectorySearchState.LoadingCities, false)
						.With(i => i.DirectorySearchState.Cities, msg.Cities);
				}
			}
		}

		public static class Failed
		{
			public class Msg : IMsg
			{
				public Exception Exception { get; }

				public Msg(Exception exception = null)
				{
					Exception = exception;
				}
			}

			public class Handler : IMsgHandler<Msg, AppState>
			{
				public AppState Handle(AppState current, Msg msg)
				{
					// Failure resets the list to empty, so the view model's city picker then holds
					// only its All Cities entry.
					return current
						.With(i => i.DirectorySearchState.LoadingCities, false)
						.With(i => i.DirectorySearchState.Cities, Lst<CityState>.Empty);
				}
			}

			public class RxHandler : IRxHandler<AppState>
			{
				public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
				{
					// Emits one user-facing error per failure. Exception is null when the failure
					// came from Handler.
					return msgs
						.OfType<Msg>()
						.Select(msg => new RequestErrored.Msg(msg.Exception,
							"Failed to retrieve cities.", "Request Failed"));
				}
			}
		}

		public class RequestHandler : IRequestHandler<Msg, GetCitiesResponse>
		{
			IHttpSettings HttpSettings { get; }

			public RequestHandler(IHttpSettings settings)
			{
				HttpSettings = settings;
			}

			public async Task<GetCitiesResponse> Handle(Msg request, CancellationToken cancellationToken)
			{
				// GETs v2/directory/cities on the authenticated request taken from the settings,
				// asking for JSON and passing the cancellation token through.
				return await HttpSettings
					.GetAuthenticatedRequest()
					.AppendPathSegments("v2", "directory", "cities")
					.WithJsonAccept()
					.GetJsonAsync<GetCitiesResponse>(cancellationToken);
			}
		}
	}
}
