/*
 * Tests the view-model rules: formatting and validation of typed input, reading an account from a
 * token, when TryRx retries a call, how a failed request becomes an alert, and how a conflict code
 * picks the next step. LocalServer stands up a loopback HTTP listener that gives every request one
 * fixed status and body and counts the calls, so the retry and error tests make real Flurl
 * requests. The handler tests push a single message into a Subject while the state stream never
 * emits. They then await the first message the handler sends out, with a timeout, so a missing
 * reply fails the test instead of hanging it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using eBill.ViewModels.Login;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Security;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using IS.AppBases.VM;
using RaltaTix.Redux;
using Xunit;

namespace eBill.Tests.ViewModels
{
    /// <summary> A loopback HTTP server answering every call with the status and body given. </summary>
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener _Listener = new HttpListener();
        /// <summary>
        /// Written by the listener loop on a pool thread and read by the test, hence the
        /// Interlocked increment.
        /// </summary>
        public int Calls;
        public string Url { get; }

        public LocalServer(HttpStatusCode status, string body = "")
        {
            // HttpListener only accepts a prefix that ends in a slash.
            Url = $"http://localhost:{FreePort()}/";
            _Listener.Prefixes.Add(Url);
            _Listener.Start();
            // The loop runs until Dispose closes the listener; the pending GetContextAsync then
            // throws and the catch ends the task.
            Task.Run(async () =>
            {
                while (_Listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _Listener.GetContextAsync(); } catch { return; }
                    Interlocked.Increment(ref Calls);
                    // With the default empty body the response carries zero bytes, which is the
                    // "no conflict message" and "not JSON" case the error tests rely on.
                    var bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = (int)status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Binding to port 0 makes the OS choose an unused port, which is read back and released
        /// for the caller to use.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() => _Listener.Close();
    }

    public class FormattingAndValidationTests
    {
        [Theory]
        [InlineData("  jane@example.com ", true)]
        [InlineData("jane..doe@example.com", false)]
        [InlineData(" ", false)]
        public void EmailAddresses(string address, bool valid) => Assert.Equal(valid, address.IsValidEmailAddress());

        [Theory]
        [InlineData("192.168.1.20", true)]
        [InlineData("192.168.1", false)]
        [InlineData("", false)]
        public void IpAddresses(string address, bool valid) => Assert.Equal(valid, address.IsIpAddress());

        [Theory]
        [InlineData("D0-C1-AA-AA-AA-AD", "D0:C1:AA:AA:AA:AD")]
        [InlineData("D0-C1-ZZAA", "D0:C1:AA")]
        public void MacAddressesAreFormattedAsColonPairs(string typed, string formatted)
        {
            Assert.Equal(formatted, typed.FormatMACAddress());
            // Only the full form of six pairs and five colons, 17 characters, counts as a MAC
            // address.
            Assert.Equal(formatted.Length == 17, FormattingAndValidation.IsMACAddress(formatted));
        }

        [Fact]
        public void MacAddressValidationGivesTheErrorText()
        {
            Assert.Null(FormattingAndValidation.ValidateMACAddress("D0:C1:AA:AA:AA:AD"));
            Assert.Equal(FormattingAndValidation.MACAddressError, FormattingAndValidation.ValidateMACAddress("D0:C1:AA"));
        }

        /// <summary>
        /// A number is formatted as far as it has been typed; "555.12" becomes "(555) 12" and two
        /// digits stay as they are.
        /// </summary>
        [Theory]
        [InlineData("5551234567", "(555) 123-4567")]
        [InlineData("555.12", "(555) 12")]
        [InlineData("55", "55")]
        public void PhoneNumbersAreFormattedAsTyped(string typed, string formatted) => Assert.Equal(formatted, typed.FormatPhone());

        [Theory]
        [InlineData("(555) 123-4567", true)]
        [InlineData("555-123-4567", false)]
        public void FormattedPhoneNumbers(string phone, bool valid) => Assert.Equal(valid, FormattingAndValidation.IsValidFormattedPhoneNumber(phone));
    }

    public class TokenParserTests
    {
        /// <summary>
        /// Builds an unsigned token with an "alg":"none" header and an empty signature part, so
        /// only the payload matters to the parser.
        /// </summary>
        static string Token(string payload)
        {
            // Base64url encoding: the '=' padding is removed and '+' and '/' are replaced with '-'
            // and '_'.
            string Part(string json) => Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Part(payload) + ".";
        }

        [Fact]
        public void ReadsTheAccountIdFromTheAidClaim()
        {
            var parser = new TokenParser();
            Assert.Equal(1001, parser.ParseToken(Token("{\"aid\":1001,\"sub\":\"jane\"}")));
            Assert.Equal(1001, parser.AccountID);
        }

        [Fact]
        public void ATokenWithoutAnIntegerAidThrowsAndKeepsTheAccount()
        {
            var parser = new TokenParser();
            parser.ParseToken(Token("{\"aid\":7}"));
            // Both a missing aid and a string aid must throw, and the assertion below checks that
            // AccountID still holds 7 from the first parse.
            Assert.ThrowsAny<Exception>(() => parser.ParseToken(Token("{\"sub\":\"jane\"}")));
            Assert.ThrowsAny<Exception>(() => parser.ParseToken(Token("{\"aid\":\"x\"}")));
            Assert.Equal(7, parser.AccountID);
        }
    }

    public class TryRxRetryTests
    {
        /// <summary>
        /// Turns the TryRx result into (ok, error), waits at most 60 seconds, and blocks until the
        /// observable yields.
        /// </summary>
        static (bool ok, Exception error) Run(LocalServer server, Func<Exception, bool> retryOnError = null)
        {
            var tryRx = new TryRx(null, new OperationsHandler());
            return tryRx.TryWithRetry(() => server.Url.GetStringAsync(), retryOnError)
                .Select(r => r.Match(_ => (true, (Exception)null), e => (false, e)))
                .Timeout(TimeSpan.FromSeconds(60))
                .Wait();
        }

        [Fact]
        public void ANotFoundIsRetriedThreeTimesWithBackoff()
        {
            using var server = new LocalServer(HttpStatusCode.NotFound);
            var started = DateTime.UtcNow;
            var (ok, error) = Run(server);
            Assert.False(ok);
            Assert.IsType<FlurlHttpException>(error);
            // One first attempt plus three retries.
            Assert.Equal(4, server.Calls);
            // The elapsed time shows the waits between attempts add up to at least 13 seconds.
            Assert.True(DateTime.UtcNow - started >= TimeSpan.FromSeconds(13));
        }

        [Fact]
        public void ABadRequestIsNeverRetriedEvenWhenTheCallerAsks()
        {
            using var server = new LocalServer(HttpStatusCode.BadRequest);
            // The retry predicate always answers yes, yet a 400 is still called only once.
            Assert.False(Run(server, _ => true).ok);
            Assert.Equal(1, server.Calls);
        }

        [Fact]
        public void OtherErrorsAreRetriedOnlyWhenTheCallerAsks()
        {
            using var server = new LocalServer(HttpStatusCode.InternalServerError);
            // No retry predicate is given, so a 500 is not retried.
            Assert.False(Run(server).ok);
            Assert.Equal(1, server.Calls);
        }

        [Fact]
        public void ASuccessIsReturnedAsIs()
        {
            using var server = new LocalServer(HttpStatusCode.OK, "done");
            Assert.True(Run(server).ok);
            Assert.Equal(1, server.Calls);
        }
    }

    // A 401 or 409 reaches the Flurl error handler that a started App sets process-wide, so these
    // run apart from the tests that start it.
    [Collection("Xamarin.Forms")]
    public class RequestErroredTests
    {
        /// <summary>
        /// Checks that the call throws a FlurlHttpException, then hands that exception to the
        /// RequestErrored handler and returns the text of the alert it shows.
        /// </summary>
        static async Task<string> Alert(Func<Task> call)
        {
            var exception = await Assert.ThrowsAnyAsync<FlurlHttpException>(call);
            var msgs = new Subject<IMsg>();
            // The subscription has to exist before the message is pushed, because a Subject does
            // not replay earlier messages to later subscribers.
            var shown = new RequestErrored.Handler().Handle(msgs, Observable.Never<AppState>())
                .OfType<ShowAlert.Msg>().FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
            msgs.OnNext(new RequestErrored.Msg(exception, "Fallback text.", "Title"));
            var alert = await shown;
            Assert.Equal("Title", alert.Title);
            return alert.Message;
        }

        static async Task<string> AlertFor(HttpStatusCode status, string body = "")
        {
            using var server = new LocalServer(status, body);
            return await Alert(() => server.Url.GetStringAsync());
        }

        const string Unavailable = "Server unavailable. Please try again or contact your provider for assistance.";

        [Fact]
        public async Task NotFoundOrNoResponseMeansTheServerIsUnavailable()
        {
            Assert.Equal(Unavailable, await AlertFor(HttpStatusCode.NotFound));
            // Nothing listens on a freshly freed port, so the request gets no response, which
            // shows the same alert as a 404.
            Assert.Equal(Unavailable, await Alert(() => $"http://localhost:{LocalServer.FreePort()}/".GetStringAsync()));
        }

        [Fact]
        public async Task AConflictShowsTheConflictMessageOrWithoutOneTheFallback()
        {
            // The Message from a 409 body is shown; an empty 409 body falls back to the caller's
            // text.
            Assert.Equal("Account already linked.", await AlertFor(HttpStatusCode.Conflict, "{\"ConflictCode\":3,\"Message\":\"Account already linked.\"}"));
            Assert.Equal("Fallback text.", await AlertFor(HttpStatusCode.Conflict));
        }

        /// <summary>
        /// Only a 400 with a non-zero ErrorCode shows its UserMessage. An ErrorCode of 0, a body
        /// that is not JSON, or a 401 all show the fallback.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.BadRequest, "{\"ErrorCode\":20000,\"UserMessage\":\"Amount is too large.\"}", "Amount is too large.")]
        [InlineData(HttpStatusCode.BadRequest, "{\"ErrorCode\":0,\"UserMessage\":\"Ignored.\"}", "Fallback text.")]
        [InlineData(HttpStatusCode.InternalServerError, "not json", "Fallback text.")]
        [InlineData(HttpStatusCode.Unauthorized, "{\"ErrorCode\":100,\"UserMessage\":\"Ignored.\"}", "Fallback text.")]
        public async Task ServerErrorsShowTheUserMessageOrTheFallback(HttpStatusCode status, string body, string shown) =>
            Assert.Equal(shown, await AlertFor(status, body));
    }

    public class HandleConflictsTests
    {
        static IMsg Next(string json)
        {
            var msgs = new Subject<IMsg>();
            // Subscribed before the push below for the same reason as in Alert; the handler's
            // first output is the step under test.
            var next = new HandleConflicts.Handler().Handle(msgs, Observable.Never<AppState>())
                .FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();
            msgs.OnNext(new HandleConflicts.Msg(json));
            // Result blocks the test thread until the handler answers or the ten-second timeout
            // fails the task.
            return next.Result;
        }

        /// <summary>
        /// Code 1 leads to the password reset and code 2 to the security question. Code 6,
        /// malformed JSON and an empty string all lead to logout.
        /// </summary>
        [Theory]
        [InlineData("{\"ConflictCode\":1,\"Message\":\"Reset\"}", typeof(HandleConflicts.HandlePasswordReset.Msg))]
        [InlineData("{\"ConflictCode\":2,\"Message\":\"Question\"}", typeof(HandleConflicts.HandleSecurityQuestionRequired.Msg))]
        [InlineData("{\"ConflictCode\":6,\"Message\":\"Duplicate\"}", typeof(Logout.Msg))]
        [InlineData("{not json", typeof(Logout.Msg))]
        [InlineData("", typeof(Logout.Msg))]
        public void ConflictCodesChooseTheNextStep(string json, Type next) => Assert.IsType(next, Next(json));
    }
}
