/*
 * Checks a recovery code against the server for a recovery session. The handler posts the Request
 * as JSON to v2/passwordrecovery/validatecode on an anonymous request and deserializes the JSON
 * response into ValidateRecoveryCodeResponse.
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
    public static class ValidateRecoveryCode
    {
        /// <summary>
        /// SessionID and RecoveryCode become the JSON body, so their names are part of the request
        /// sent.
        /// </summary>
        public class Request : IRequest<ValidateRecoveryCodeResponse>
        {
            public Guid SessionID { get; }
            public string RecoveryCode { get; }

            public Request(Guid sessionId, string recoveryCode)
            {
                SessionID = sessionId;
                RecoveryCode = recoveryCode;
            }
        }

        public class RequestHandler : IRequestHandler<Request, ValidateRecoveryCodeResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<ValidateRecoveryCodeResponse> Handle(Request request, CancellationToken cancellationToken)
            {
                // The Content-Type and Accept headers are both set to JSON before posting, and
                // ReceiveJson reads the whole body into the typed response.
                return HttpSettings.GetAnonymousRequest()
                    .AppendPathSegments("v2", "passwordrecovery", "validatecode")
                    .WithJsonContent()
                    .WithJsonAccept()
                    .PostJsonAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<ValidateRecoveryCodeResponse>();
            }
        }
    }

}
