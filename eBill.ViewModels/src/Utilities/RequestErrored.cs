/*
 * Turns a failed request into a user-facing alert. Each Msg carries an exception, fallback text
 * and a title. The Handler maps each Msg to an async step that tries to pull a message out of a
 * Flurl HTTP error, then emits a ShowAlert.Msg with that message or the fallback. The steps are
 * joined with Switch, so an error arriving while an earlier response body is still being read
 * drops the earlier step, and only the newest alert is emitted.
 */
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using System;
using System.Net;
using System.Reactive.Linq;
using System.Threading.Tasks;
using eBill.Models;
using eBill.ViewModels.ReduxStates;
using Newtonsoft.Json;

namespace eBill.ViewModels.Utilities
{
    public static class RequestErrored
    {
        public class Msg : IMsg
        {
            public Exception Exception { get; }
            public string FallbackErrorMessage { get; }
            public string Title { get; }

            public Msg(Exception exception, string fallbackErrorMessage, string title = "Request Failed")
            {
                Exception = exception;
                FallbackErrorMessage = fallbackErrorMessage;
                Title = title;
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            /// <summary>
            /// Webapi Request Error Handler.
            /// <para />
            /// Attempts to parse a Flurl exception for the error message returned from the server.
            /// </summary>
            /// <param name="msgs"></param>
            /// <param name="state"></param>
            /// <returns></returns>
            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> state) =>
                msgs
                .OfType<Msg>()
                .Select(msg =>
                {
                    return Observable.FromAsync(async _ =>
                    {
                        // Stays empty unless a status branch finds usable text. Any other status
                        // code, and any exception that is not a FlurlHttpException, falls through
                        // to the fallback.
                        var exceptionResponse = "";
                        switch (msg.Exception)
                        {
                            // A call that never completed has no response to read, so it shares
                            // the fixed "Server unavailable" text with 404.
                            case FlurlHttpException flurlException:
                                // Host not available
                                if (flurlException.Call.HttpStatus == HttpStatusCode.NotFound || !flurlException.Call.Completed)
                                {
                                    exceptionResponse = "Server unavailable. Please try again or contact your provider for assistance.";
                                }
                                // Account is already mapped 
                                else if (flurlException.Call.HttpStatus == HttpStatusCode.Conflict)
                                {
                                    // A 409 body is read as a ConflictMessage; a parse failure
                                    // here leaves the fallback message to be shown.
                                    try
                                    {
                                        exceptionResponse = await ParseErrorCodes(flurlException);
                                    }
                                    catch
                                    {
                                        // Silently fail
                                    }
                                }
                                else if (flurlException.Call.HttpStatus == HttpStatusCode.BadRequest ||
                                    flurlException.Call.HttpStatus == HttpStatusCode.InternalServerError)
                                {
                                    // A 400 or 500 body is read as the server's error model. Its
                                    // UserMessage is used only when ErrorCode is above zero and
                                    // the text is non-empty, so an ErrorCode of 0 keeps the
                                    // fallback. Read and parse failures are swallowed, which also
                                    // leaves the fallback.
                                    try
                                    {
                                        var m = await flurlException.GetResponseJsonAsync<EBillError>();
                                        if (m.ErrorCode > 0 && !string.IsNullOrEmpty(m.UserMessage))
                                        {
                                            exceptionResponse = m.UserMessage;
                                        }
                                    }
                                    catch
                                    {
                                        // Silently fail
                                    }
                                }
                                break;
                        }


                        // An empty result from any branch, including a parsed Message that is null
                        // or empty, shows the caller's fallback text.
                        return new ShowAlert.Msg(string.IsNullOrEmpty(exceptionResponse) ? msg.FallbackErrorMessage : exceptionResponse, msg.Title);
                    });
                })
                .Switch();

            /// <summary>
            /// Reads the raw body and deserializes it as a ConflictMessage. A body that
            /// deserializes to null makes the Message access throw, and the caller's empty catch
            /// absorbs that.
            /// </summary>
            private async Task<string> ParseErrorCodes(FlurlHttpException flurlException)
            {
                return JsonConvert.DeserializeObject<ConflictMessage>(
                    await flurlException.Call.Response.Content.ReadAsStringAsync()).Message;
            }
        }
    }
}
