/*
 * Submits an answer to the account's security question for a recovery session. The handler posts
 * the Request as JSON to v2/passwordrecovery/validaterecoveryquestion on an anonymous request and
 * deserializes the reply into PasswordRecoveryValidateSecurityQuestionResponse.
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
    public static class ValidateSecurityQuestion
    {
        /// <summary>
        /// SessionID and Answer become the JSON body, so the answer text goes to the server exactly
        /// as given.
        /// </summary>
        public class Request : IRequest<PasswordRecoveryValidateSecurityQuestionResponse>
        {
            public Guid SessionID { get; }
            public string Answer { get; }

            public Request(Guid sessionId, string answer)
            {
                SessionID = sessionId;
                Answer = answer;
            }
        }

        public class RequestHandler : IRequestHandler<Request, PasswordRecoveryValidateSecurityQuestionResponse>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            public Task<PasswordRecoveryValidateSecurityQuestionResponse> Handle(Request request, CancellationToken cancellationToken)
            {
                // The Content-Type and Accept headers are both JSON, and the typed result comes
                // only from ReceiveJson parsing the fully read response body.
                return HttpSettings.GetAnonymousRequest()
                    .AppendPathSegments("v2", "passwordrecovery", "validaterecoveryquestion")
                    .WithJsonContent()
                    .WithJsonAccept()
                    .PostJsonAsync(request, cancellationToken, HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<PasswordRecoveryValidateSecurityQuestionResponse>();
            }
        }
    }

}
