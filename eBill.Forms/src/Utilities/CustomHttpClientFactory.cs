/*
 * Adds timing and size logging to Flurl's HTTP pipeline. The factory wraps the default message
 * handler in LoggingMessageHandler, which times each request, buffers the response to measure it,
 * and logs one line per call. An exception from the inner handler propagates before anything is
 * logged.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http.Configuration;
using eBill.ViewModels.Logging;

namespace eBill.Forms.Utilities
{
    public class CustomHttpClientFactory : DefaultHttpClientFactory
    {
        private readonly ILogger _Logger;

        public CustomHttpClientFactory(ILogger logger)
        {
            _Logger = logger;
        }

        public override HttpMessageHandler CreateMessageHandler()
        {
            return new LoggingMessageHandler(base.CreateMessageHandler(), _Logger);
        }
    }

    public class LoggingMessageHandler : DelegatingHandler
    {
        private readonly ILogger _Logger;

        public LoggingMessageHandler(HttpMessageHandler innerHandler, ILogger logger)
            : base(innerHandler)
        {
            _Logger = logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var requestTimer = Stopwatch.StartNew();
            var response = await base.SendAsync(request, cancellationToken);
            requestTimer.Stop();

            // Timed separately, so the logged request duration excludes the cost of buffering the
            // body for the size check.
            var sizeTimer = Stopwatch.StartNew();
            var responseSize = await GetResponseSizeAsync(response);
            sizeTimer.Stop();

            _Logger.Information(
                "HttpCall",
                "{RequestUrl} returned {StatusCode} in {Duration:0.000} ms ({ResponseSize} B calculated in {SizeDuration:0.000} ms)",
                request.RequestUri.AbsoluteUri,
                response.StatusCode,
                requestTimer.Elapsed.TotalMilliseconds,
                responseSize,
                sizeTimer.Elapsed.TotalMilliseconds
            );

            return response;
        }

        private static async Task<long?> GetResponseSizeAsync(HttpResponseMessage response)
        {
            // A response without content yields null, and that null is logged as the size.
            if (response.Content == null)
            {
                return null;
            }

            // Calculating Content-Length will read the entire content into memory, so buffer it first:
            await response.Content.LoadIntoBufferAsync();

            var contentSize = response.Content.Headers.ContentLength;
            // Counts characters of the response headers' text form, not bytes, and leaves out
            // content headers such as Content-Length itself. If ContentLength is null, the
            // nullable sum is null too; otherwise 1200 content bytes plus a 300-character header
            // string gives 1500.
            var headersSize = response.Headers.ToString().Length;

            return contentSize + headersSize;
        }
    }
}
