/*
 * Looks up a company by a branding token made from a GUID and turns the outcome into follow-up
 * store messages. Handler passes each Msg to TryRx with retry; RequestHandler is the MediatR
 * handler that queries the configured branding lookup address and returns the first company. A
 * non-null company becomes Succeeded, which dispatches ChangeCompany. A null result or an error
 * becomes Failed, which marks site settings as errored and dispatches a request-error message.
 */
using eBill.ViewModels.Base;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using static eBill.ViewModels.Extensions.FlurlExtensions;
using static RaltaTix.Functional.GenExt;
using static RaltaTix.Functional.Prelude;
using static RaltaTix.Functional.WithExtensions;
using CI = eBill.Models.CompanyInfo;

namespace eBill.ViewModels.LocateCompany
{
  public static class LocateCompanyByGuid
  {
    public class Msg
      : IMsg, IRequest<CI>
    {
      public string ZipCode { get; }

      public string EnvironmentCode { get; }

      public string Domain { get; }

      public string BrandingToken { get; }

      public Msg(Guid id)
      {
        // The "N" format gives 32 hex digits without hyphens, and that form is sent as the
        // BrandingToken query value.
        BrandingToken = id.ToString("N");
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
      /// Switch drops the pending result of an earlier lookup as soon as a newer Msg arrives, so
      /// only the latest lookup produces Succeeded or Failed.
      /// </summary>
      public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
        => msgs
          .OfType<Msg>()
          .Select(
            msg => TryRx
                    .TryWithRetry<CI>(msg)
                    .MapT(info => info != null ? new Succeeded.Msg(info) : new Failed.Msg() as IMsg)
                    .IfErrorT(ex => new Failed.Msg(ex))
          )
          .Switch();
    }

    public static class Succeeded
    {
      public class Msg : IMsg
      {
        public CI Info { get; }

        public Msg(CI info)
        {
          Info = info;
        }
      }

      public class RxHandler : IRxHandler<AppState>
      {
        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
          => msgs.OfType<Msg>()
            .Select(msg => new ChangeCompany.Msg(msg.Info));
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
        /// <summary>
        /// Only the site settings load state changes; the rest of the company info state is kept as
        /// it was.
        /// </summary>
        public AppState Handle(AppState current, Msg msg)
          => current.With(i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Errored);
      }

      public class RxHandler : IRxHandler<AppState>
      {
        public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
          => msgs.OfType<Msg>()
            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to load company information.", "Request Failed"));
      }
    }

    public class RequestHandler : IRequestHandler<Msg, CI>
    {
      private IApplicationConfig AppConfig { get; }

#pragma warning disable IDE0022 // Use expression body for methods
      public RequestHandler(IApplicationConfig appConfig)
      {
        AppConfig = appConfig;
      }
#pragma warning restore IDE0022 // Use expression body for methods
      public async Task<CI> Handle(Msg request, CancellationToken cancellationToken)
      {
        // If the token is null, the query parameter is left out instead of being sent empty.
        var url =
          AppConfig.BrandingLookupAddress
            .SetQueryParam("BrandingToken", request.BrandingToken, false, NullValueHandling.Remove)
            .WithJsonAccept();

        var resp =
          await url
            .WithMGApiKey()
            .GetJsonAsync<ResultObject>(cancellationToken);

        // Returns null when the list is empty, and Handler maps null to Failed. If Companies
        // itself is null, this line throws, and the error reaches Failed through IfErrorT.
        return resp.Companies.FirstOrDefault();
      }

      private class ResultObject
      {
        public List<CI> Companies { get; set; }
      }
    }
  }
}
