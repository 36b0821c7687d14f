/*
 * Asks the server to send a password recovery code for a recovery session by the chosen contact
 * method. The handler posts the Request object as JSON to v2/passwordrecovery/sendcode on an
 * anonymous request and returns the raw HTTP response, leaving the caller to read its status or
 * body.
 */
using eBill.Models.PasswordRecovery;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using Serilog;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace eBill.ViewModels.PasswordRecovery
{
    public static class RequestRecoveryCode
    {
        /// <summary>
        /// SessionID and ContactMethod are serialized as the JSON body, so renaming them changes
        /// what the server receives.
        /// </summary>
        public class Request : IRequest<HttpResponseMessage>
        {
            public Guid SessionID { get; }
            public PasswordRecoveryCodeMethod ContactMethod { get; }

            public Request(Guid sessionId, PasswordRecoveryCodeMethod contactMethod)
            {
                SessionID = sessionId;
                ContactMethod = contactMethod;
            }
        }

        public class RequestHandler : IRequestHandler<Request, HttpResponseMessage>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<HttpResponseMessage> Handle(Request request, CancellationToken cancellationToken)
            {
                // Built from GetAnonymousRequest rather than an authenticated request, with the
                // path appended after the base settings.
                return HttpSettings.GetAnonymousRequest()
                    .AppendPathSegments("v2", "passwordrecovery", "sendcode")
                    .WithJsonContent()
                    .PostJsonAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }

}
