/*
 * Downloads one invoice's bytes and passes them on in a ViewDocument message with a path under the
 * cache directory. StartedHandler raises InvoiceState.LoadingInvoice, and Handler sends the Msg
 * through TryRx to RequestHandler. The bytes become Succeeded.Msg with a file name built from the
 * invoice ID. Succeeded.RxHandler then emits ViewDocument.Msg with the bytes and a full path under
 * FileSystem.CacheDir. Failure clears the flag and emits a RequestErrored message that keeps the
 * original exception.
 */
using Flurl.Http;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using eBill.ViewModels.Document;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using eBill.Models;
using eBill.ViewModels.Extensions;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;

namespace eBill.ViewModels.Invoices
{
    public static class ViewInvoice
    {
        // message
        public class Msg : IMsg,
            IRequest<byte[]>
        {
            /// <summary>
            /// The invoice whose InvoiceID sets both the URL segment and the file name.
            /// </summary>
            public Invoice Invoice { get; }

            public Msg(
                Invoice invoice)
            {
                Invoice = invoice;
            }
        }

        public class StartedHandler
            : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // Uses LoadingInvoice, a flag separate from the list's LoadingInvoices, so opening
                // one invoice does not mark the list as loading.
                return current.With(i => i.InvoiceState.LoadingInvoice, true);
            }
        }

        // handler
        public class Handler
            : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }

            public Handler(
                ITryRx tryRx)
            {
                TryRx = tryRx;
            }

            public IObservable<IMsg> Handle(
                IObservable<IMsg> msgs,
                IObservable<AppState> states)
            {
                // One download per Msg, named after the invoice ID plus .pdf; for example, ID 42
                // gives 42.pdf. The caught exception is passed into Failed.Msg.
                return
                    msgs.OfType<Msg>()
                        .SelectMany(msg =>
                            TryRx
                                .TryWithRetry<byte[]>(msg)
                                .MapT(response => (IMsg)new Succeeded.Msg(response, $"{msg.Invoice.InvoiceID}.pdf"))
                                .IfErrorT(e => (IMsg)new Failed.Msg(e)));
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                public byte[] Bytes { get; }
                public string Filename { get; }

                public Msg(
                    byte[] bytes,
                    string filename)
                {
                    Bytes = bytes;
                    // The name is stored already prefixed with an Invoices folder. With
                    // Path.Combine, 42.pdf becomes Invoices/42.pdf, using the platform's
                    // separator.
                    Filename = System.IO.Path.Combine("Invoices", filename);
                }
            }

            public class Handler
                : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Only clears the flag; the bytes are not kept in AppState and travel on to
                    // RxHandler instead.
                    return current.With(i => i.InvoiceState.LoadingInvoice, false);
                }
            }

            public class RxHandler
                : IRxHandler<AppState>
            {
                private IFileSystem FileSystem { get; }

                public RxHandler(
                    IFileSystem fileSystem)
                {
                    FileSystem = fileSystem;
                }

                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // Joins CacheDir with the already prefixed name, for example
                    // CacheDir/Invoices/42.pdf, and hands that path and the bytes to a
                    // ViewDocument message. Nothing in this handler writes the file itself.
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new ViewDocument.Msg(msg.Bytes, System.IO.Path.Combine(FileSystem.CacheDir, msg.Filename)));
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public System.Exception Exception { get; }

                public Msg(
                    System.Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler
                : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    // Clears the flag; nothing else in the state changes on failure.
                    return current.With(i => i.InvoiceState.LoadingInvoice, false);
                }
            }

            public class RxHandler
                : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(
                    IObservable<IMsg> msgs,
                    IObservable<AppState> states)
                {
                    // Maps each failure, with its exception, to a RequestErrored message with a
                    // fixed title and text.
                    return
                        msgs.OfType<Msg>()
                            .Select(msg => new RequestErrored.Msg(msg.Exception, "Failed to retrieve invoice. Please try again.", "Request Failed"));
                }
            }
        }

        public class RequestHandler
            : IRequestHandler<Msg, byte[]>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(
                IHttpSettings settings)
            {
                HttpSettings = settings;
            }

            /// <summary>
            /// Sends an authenticated GET to v3/account/invoice/{InvoiceID}. Although a JSON Accept
            /// header is sent, the body is returned as raw bytes, and the task finishes only once
            /// the body is fully read.
            /// </summary>
            public Task<byte[]> Handle(Msg request, CancellationToken cancellationToken)
            {
                return
                    HttpSettings
                        .GetAuthenticatedRequest()
                        .AppendPathSegments("v3", "account", "invoice", request.Invoice.InvoiceID.ToString())
                        .WithJsonAccept()
                        .GetBytesAsync(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
