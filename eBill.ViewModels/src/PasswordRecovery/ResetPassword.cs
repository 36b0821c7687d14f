/*
 * Posts a recovery session ID and the new password as JSON to v2/passwordrecovery/setpassword on
 * an anonymous request. AsyncRequestHandler gives the caller no value, so success shows only as
 * the task completing without an exception.
 */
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
    public static class ResetPassword
    {
        /// <summary>
        /// The untyped IRequest means the request yields MediatR's Unit rather than data.
        /// </summary>
        public class Request : IRequest
        {
            public Guid SessionID { get; }
            public string NewPassword { get; }

            public Request(Guid sessionId, string newPassword)
            {
                SessionID = sessionId;
                NewPassword = newPassword;
            }
        }

        public class RequestHandler : AsyncRequestHandler<Request>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            protected override Task Handle(Request request, CancellationToken cancellationToken)
            {
                // The HTTP response is discarded once the post completes.
                return HttpSettings.GetAnonymousRequest()
                    .AppendPathSegments("v2", "passwordrecovery", "setpassword")
                    .WithJsonContent()
                    .PostJsonAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }

}
