/*
 * Fetches the company's site settings and spreads them over the app state through a chain of
 * messages. Dispatching Msg sets the load state to Loading, and Handler runs the request, turning
 * its result into Succeeded.Msg or Failed.Msg. On success, one reducer copies the response into
 * the company, router, security, contact and login state. A separate stream loads notices, stores
 * them, and then emits SiteSettings.Msg with the themes. On failure the load state becomes Errored
 * and a RequestErrored message carries a user-facing text, while RequestHandler answers Msg as a
 * MediatR request with an anonymous GET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using eBill.ViewModels.Base;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using static RaltaTix.Functional.GenExt;
using MediatR;
using eBill.Models;
using eBill.ViewModels.Notices;
using static RaltaTix.Functional.WithExtensions;
using static RaltaTix.Functional.EnumerableExtensions;

namespace eBill.ViewModels.LocateCompany
{
    public static class LoadSiteSettings
    { 
        /// <summary>
        /// Has no fields, because the request needs no parameters. It serves both as the redux
        /// message that starts a load and as the MediatR request whose answer is a
        /// SiteSettingsResponse.
        /// </summary>
        public class Msg : IMsg, IRequest<SiteSettingsResponse>
        { }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            /// <summary>
            /// Only marks the load as started. The fetch itself is done by Handler, which listens
            /// for the same message.
            /// </summary>
            public AppState Handle(AppState current, Msg msg) => current
                .With(i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Loading)
            ;
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public SiteSettingsResponse Response { get; }

                public Msg(SiteSettingsResponse response)
                {
                    Response = response;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                /// <summary>
                /// Copies every section of the response into state in one pass. CustomMenuOptions
                /// and MyRouterSettings fall back to empty lists when null,
                /// InvoicePreferenceSettings falls back to defaults, and OldNoticeFound records
                /// whether BillStuffer is present.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) => current
                    .With(i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Loaded)
                    .With(i => i.CompanyInfoState.CompanyHomePage, msg.Response.CompanyHomePageUrl)
                    .With(i => i.CompanyInfoState.CompanyECommSite, msg.Response.CompanyECommSite)
                    .With(i => i.CompanyInfoState.PhoneNumber, msg.Response.CompanyContact.PhoneNumber)
                    .With(i => i.CompanyInfoState.Address, msg.Response.CompanyContact.Address)
                    .With(i => i.CompanyInfoState.EmailAddress, msg.Response.CompanyContact.EmailAddress)
                    .With(i => i.CompanyInfoState.PasswordRegex, msg.Response.PasswordRequirements.RegexPattern)
                    .With(i => i.CompanyInfoState.PasswordExplanation, msg.Response.PasswordRequirements.PasswordRequirementText)
                    .With(i => i.CompanyInfoState.TroubleEnabled, msg.Response.TroubleTicketEnabled)
                    .With(i => i.CompanyInfoState.DirectoryEnabled, msg.Response.DirectoryEnabled)
                    .With(i => i.CompanyInfoState.Themes, msg.Response.StyleGuide.Themes.Freeze())
                    .With(i => i.CompanyInfoState.AdditionalMenuOptions, msg.Response.CustomMenuOptions?.Freeze() ?? Lst<CustomMenuOption>.Empty)
                    .With(i => i.CompanyInfoState.ContactsEnabled, msg.Response.AccountContactSettings.IsContactDisplayEnabled)
                    .With(i => i.CompanyInfoState.InvoicePreferences, i =>
                    {
                        // The server's settings are used only when they exist and at least one of
                        // the three display texts is non-empty. For example, settings whose three
                        // texts are all null or "" are replaced by the defaults below, whatever
                        // their Allow flags say.
                        if(msg.Response.InvoicePreferenceSettings != null)
                        {
                            if(!String.IsNullOrEmpty(msg.Response.InvoicePreferenceSettings.PaperAndWebDisplayText) ||
                               !String.IsNullOrEmpty(msg.Response.InvoicePreferenceSettings.WebOnlyDisplayText) ||
                               !String.IsNullOrEmpty(msg.Response.InvoicePreferenceSettings.PaperOnlyDisplayText))
                            {
                                return msg.Response.InvoicePreferenceSettings;
                            }
                        }

                        // Default used when the server sends no usable preferences: all three
                        // invoice options are allowed, with fixed labels.
                        return new InvoicePreferenceSettings
                        {
                            AllowWebOnlyInvoicePreference = true,
                            AllowPaperAndWebInvoicePreference = true,
                            AllowPaperOnlyInvoicePreference = true,
                            WebOnlyDisplayText = "Email Only",
                            PaperOnlyDisplayText = "Paper Bill Only",
                            PaperAndWebDisplayText = "Paper Bill and Email"
                        };
                    })
                    .With(i => i.RouterState.Applications, msg.Response.MyRouterSettings?.KnownPorts.Freeze() ?? Lst<MyRouterSettings.InternetApplication>.Empty)
                    .With(i => i.SecurityState.SecurityQuestions, msg.Response.RegistrationSettings.AvailableSecurityQuestions.Freeze())
                    .With(i => i.ContactState.ContactTypes, msg.Response.AccountContactSettings.ContactTypes.Freeze())
                    .With(i => i.ContactState.ContactPhoneTypes, msg.Response.AccountContactSettings.ContactPhoneTypes.Freeze())
                    .With(i => i.LoginState.InvoiceSampleUrl, msg.Response.RegistrationSettings.SampleInvoiceImageUrl)
                    .With(i => i.LoginState.AllowsPhoneRegistration, msg.Response.RegistrationSettings.PhoneRegistrationAllowed)
                    .With(i => i.LoginState.AllowsInvoiceRegistration, msg.Response.RegistrationSettings.InvoiceRegistrationAllowed)
                    .With(i => i.CompanyInfoState.OldNoticeFound, msg.Response.BillStuffer != null)
                    .With(i => i.CompanyInfoState.CustomMessages, msg.Response.CustomMessages.Freeze())
                ;
            }

            /// <summary>
            /// Runs after the success reducer and loads notices when the response names a
            /// BillStuffer. It always ends by emitting NoticesLoaded.Msg, so the theme step further
            /// on is reached.
            /// </summary>
            public class RxHandler : IRxHandler<AppState>
            {
                private INoticeManager NoticeManager { get; }

                public RxHandler(INoticeManager noticeManager)
                {
                    NoticeManager = noticeManager;
                }

                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                    .OfType<Succeeded.Msg>()
                    .Select(msg => Observable.FromAsync(async () =>
                    {
                        // Starts empty, so a response without BillStuffer, or a failed load, still
                        // yields NoticesLoaded with no notices.
                        var notices = new List<NoticeWrapper>();

                        if (msg.Response.BillStuffer != null)
                        {
                            try
                            {
                                notices = await NoticeManager.LoadNotices(msg.Response.BillStuffer);
                            }
                            catch (Exception)
                            {
                                // Notices stay empty when they cannot be loaded, so the themes still follow.
                            }
                        }

                        // The response travels along so that NoticesLoaded can read the themes
                        // from it.
                        return new NoticesLoaded.Msg(msg.Response, notices);
                    }))
                    .Switch()
                ;
            }
        }

        /// <summary>
        /// Turns each Msg into a request stream that ends in Succeeded.Msg or Failed.Msg. Because
        /// of Switch, a newer Msg replaces the stream of an older one still running, and the older
        /// result is dropped.
        /// </summary>
        public class Handler : IRxHandler<AppState>
        {
            private ITryRx TryRx { get; }


            public Handler(ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            /// <summary>
            /// Incoming Msgs pass through BufferWhen, which is driven by whether the current
            /// CompanyUrl is empty. Each one is then paired with the latest CompanyUrl before the
            /// request is built.
            /// </summary>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                .OfType<Msg>()
                .BufferWhen(states.Select(i => i.CompanyInfoState.CompanyUrl).Select(string.IsNullOrEmpty))
                .WithLatestFrom(states.Select(i => i.CompanyInfoState.CompanyUrl), (msg, url) =>
                    TryRx
                        .TryWithRetry<SiteSettingsResponse>(msg)
                        .MapT<SiteSettingsResponse, IMsg>(response => new Succeeded.Msg(response))
                        .IfErrorT(ex => new Failed.Msg(ex))
                )
                .Switch();
        }

        public static class NoticesLoaded
        {
            public class Msg : IMsg
            {
                public SiteSettingsResponse Response { get; }
                public List<NoticeWrapper> Notices { get; }

                public Msg(SiteSettingsResponse response, List<NoticeWrapper> notices)
                {
                    Response = response;
                    Notices = notices;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                /// <summary>
                /// Replaces the stored notices; the list is empty when none were loaded or loading
                /// failed.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) => current
                    .With(i => i.CompanyInfoState.Notices, msg.Notices.Freeze())
                ;
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Themes are emitted only here, after notice loading has finished or failed, so
                /// theme application always follows the notices.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                    .OfType<Msg>()
                    .Select(msg => new SiteSettings.Msg(msg.Response.StyleGuide.Themes.Freeze()))
                ;
            }
        }


        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// The exception is optional and may be null, so readers of Exception must allow
                /// for that.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                /// <summary>
                /// Only the load state changes, so values from an earlier successful load stay in
                /// state.
                /// </summary>
                public AppState Handle(AppState current, Msg msg) => current
                    .With(i => i.CompanyInfoState.SiteSettingsLoadState, LoadState.Errored)
                ;
            }

            public class RxHandler : IRxHandler<AppState>
            {
                /// <summary>
                /// Adds a fixed message and title, so the user sees the same text whatever the
                /// exception was.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                        .OfType<Msg>()
                        .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to load company information.", "Request Failed"))
                ;
            }
        }

        public class RequestHandler : IRequestHandler<Msg, SiteSettingsResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            /// <summary>
            /// Uses the anonymous request from IHttpSettings, so no login is needed to read site
            /// settings. The cancellation token is passed to the HTTP call, and the JSON body is
            /// read as SiteSettingsResponse.
            /// </summary>
            public Task<SiteSettingsResponse> Handle(Msg request, CancellationToken cancellationToken) => HttpSettings.GetAnonymousRequest()
                .AppendPathSegments("v2", "sitesettings")
                .WithJsonAccept()
                .GetJsonAsync<SiteSettingsResponse>(cancellationToken);
        }
        
    }
}
