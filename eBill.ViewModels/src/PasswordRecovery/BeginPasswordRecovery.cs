/*
 * Fetches password-recovery lookup data for an email address: a MediatR Request carrying the email
 * is routed to RequestHandler, which issues an anonymous JSON GET and returns the deserialized
 * PasswordRecoveryLookupResponse.
 */
using eBill.Models.PasswordRecovery;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using Flurl;
using Flurl.Http;
using MediatR;
using static System.Net.Http.HttpCompletionOption;
using System.Threading;
using System.Threading.Tasks;


namespace eBill.ViewModels.PasswordRecovery
{
    public static class BeginPasswordRecovery
    {
        public class Request : IRequest<PasswordRecoveryLookupResponse>
        {
            public Request(string email) =>
                Email = email;

            public string Email { get; }
        }

        public class RequestHandler : IRequestHandler<Request, PasswordRecoveryLookupResponse>
        {
            public RequestHandler(IHttpSettings httpSettings) =>
                HttpSettings = httpSettings;


            private IHttpSettings HttpSettings { get; }


            /// <summary>
            /// Builds GET v2/passwordrecovery/lookup?Email=...; the false flag lets Flurl encode
            /// the email, a null email drops the parameter, and ResponseContentRead makes the call
            /// complete only after the full body is read.
            /// </summary>
            public Task<PasswordRecoveryLookupResponse> Handle(Request request, CancellationToken cancellationToken) =>
                HttpSettings
                    .GetAnonymousRequest()
                    .AppendPathSegments("v2", "passwordrecovery", "lookup")
                    .SetQueryParam("Email", request.Email, false, NullValueHandling.Ignore)
                    .WithJsonAccept()
                    .GetJsonAsync<PasswordRecoveryLookupResponse>(cancellationToken, ResponseContentRead);
        }
    }
}
