/*
 * Sends an add-bank-account message to the server as a JSON POST to v2/payment/bank, appended to
 * the authenticated request built from the HTTP settings.
 */
using eBill.ViewModels.Extensions;
using eBill.ViewModels.Utilities;
using MediatR;
using Flurl.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace eBill.ViewModels.Payments
{
    public static partial class AddBankAccount
    {
        public class Request : AsyncRequestHandler<Msg>
        {
            private IHttpSettings HttpSettings { get; }
            public Request(IHttpSettings httpSettings) => HttpSettings = httpSettings;

            /// <summary>
            /// The whole Msg becomes the body, including its account and routing numbers. The
            /// returned task completes when the response arrives and carries any exception thrown.
            /// </summary>
            protected override Task Handle(Msg request, CancellationToken cancellationToken) =>
                HttpSettings
                    .GetAuthenticatedRequest()
                    .AppendPathSegments("v2", "payment", "bank")
                    .WithJsonContent()
                    .PostJsonAsync(request, cancellationToken);
        }
    }
}
