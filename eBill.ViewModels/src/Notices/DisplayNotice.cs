/*
 * Opens a notice PDF, reusing a cached copy when one exists and downloading it otherwise, while a
 * loading flag in app state tracks the work. Dispatching Msg sets the flag in StartedHandler, and
 * Handler, running alongside, either reports the cached path or fetches the bytes through TryRx.
 * Msg doubles as a MediatR request whose RequestHandler downloads from the notice's URL. Either
 * outcome becomes a Succeeded or Failed message, and both clear the flag. Succeeded then asks for
 * the document viewer and a notices update, while Failed raises a user-facing request error.
 */
using eBill.ViewModels.Document;
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using Flurl.Http;
using RaltaTix.Functional;
using RaltaTix.Redux;
using MediatR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using static RaltaTix.Functional.Prelude;

namespace eBill.ViewModels.Notices
{
    public static class DisplayNotice
    {
        /// <summary>
        /// One type serves both as the redux message that starts the flow and as the MediatR
        /// request that returns the raw PDF bytes.
        /// </summary>
        public class Msg : IMsg, IRequest<Byte[]>
        {
            public NoticeWrapper Wrapper { get; }

            public Msg(NoticeWrapper wrapper)
            {
                Wrapper = wrapper;
            }
        }

        public class StartedHandler : IMsgHandler<Msg, AppState>
        {
            public AppState Handle(AppState current, Msg msg)
            {
                // The flag stays true until the Succeeded or Failed handler sets it back to false,
                // so every path out of Handler must end in one of those two messages.
                return current.With(i => i.CompanyInfoState.LoadingBillStuffer, true);
            }
        }

        public class Handler : IRxHandler<AppState>
        {
            public ITryRx TryRx { get; }
            private IDocumentHandler DocumentHandler { get; }
            private IFileSystem FileSystem { get; }

            public Handler(ITryRx tryRx, IDocumentHandler documentHandler, IFileSystem fileSystem)
            {
                TryRx = tryRx;
                DocumentHandler = documentHandler;
                FileSystem = fileSystem;
            }

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
            {
                // The async lambda yields a Task of an observable for each message, and the second
                // SelectMany flattens it. Because SelectMany merges, several notices can be in
                // flight at once.
                return msgs.OfType<Msg>()
                    .SelectMany((async msg =>
                    {
                        // The name joins label and size with no separator, so label "Rates" and
                        // size 1024 give CacheDir/Notices/Rates1024.pdf. A notice whose size
                        // changes gets a new name and is downloaded again.
                        var filename = Path.Combine(FileSystem.CacheDir, "Notices", msg.Wrapper.Label + msg.Wrapper.SizeInBytes) + ".pdf";

                        // A cache hit skips the network entirely.
                        if (await DocumentHandler.CheckFileExistsAsync(filename))
                        {
                            // Uses the path-only constructor, so Bytes and Filename stay null and
                            // only ExistingFilePath is set.
                            return Observable.Return(new Succeeded.Msg(filename, msg.Wrapper));
                        }

                        // The successful byte array is paired with the intended cache filename,
                        // and any error is turned into Failed.Msg, so the stream emits a message
                        // in both outcomes.
                        return TryRx.TryWithRetry<Byte[]>(msg)
                            .MapT<Byte[], IMsg>(response => new Succeeded.Msg(response, filename, msg.Wrapper))
                            .IfErrorT<IMsg>(e =>
                            {
                                return new Failed.Msg(e);
                            });
                    }))
                    .SelectMany(i => i);
            }
        }

        public static class Succeeded
        {
            public class Msg : IMsg
            {
                /// <summary>
                /// Exactly one shape is filled: Bytes and Filename after a download, or
                /// ExistingFilePath after a cache hit.
                /// </summary>
                public Byte[] Bytes { get; }
                public String Filename { get; }
                public NoticeWrapper Wrapper { get; }
                public String ExistingFilePath { get; }

                public Msg(Byte[] bytes, String filename, NoticeWrapper wrapper)
                {
                    Bytes = bytes;
                    Filename = filename;
                    Wrapper = wrapper;
                }

                public Msg(String existingFilePath, NoticeWrapper wrapper)
                {
                    ExistingFilePath = existingFilePath;
                    Wrapper = wrapper;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.CompanyInfoState.LoadingBillStuffer, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<Msg>()
                        .SelectMany(msg =>
                        {
                            IMsg message;

                            // The branch is chosen only by ExistingFilePath, so a null or empty
                            // path is treated as a download result.
                            if (!String.IsNullOrEmpty(msg.ExistingFilePath))
                            {
                                message = new ViewDocument.LaunchDocumentViewer.Msg(msg.ExistingFilePath);
                            }
                            else
                            {
                                // Bytes and the cache filename go on together for the viewing step
                                // to use.
                                message = new ViewDocument.Msg(msg.Bytes, msg.Filename);
                            }

                            // Both branches also emit UpdateNotices with the same wrapper, so
                            // cached and freshly downloaded notices are updated alike.
                            return List(message, new UpdateNotices.Msg(msg.Wrapper));
                        });
                }
            }
        }

        public static class Failed
        {
            public class Msg : IMsg
            {
                public Exception Exception { get; }

                /// <summary>
                /// The exception is optional and may reach RequestErrored as null.
                /// </summary>
                public Msg(Exception exception = null)
                {
                    Exception = exception;
                }
            }

            public class Handler : IMsgHandler<Msg, AppState>
            {
                public AppState Handle(AppState current, Msg msg)
                {
                    return current.With(i => i.CompanyInfoState.LoadingBillStuffer, false);
                }
            }

            public class RxHandler : IRxHandler<AppState>
            {
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states)
                {
                    return msgs.OfType<Msg>()
                        .Select(msg =>
                        {
                            // Every failure shows the same fixed message and title, whatever the
                            // exception was.
                            return new RequestErrored.Msg(msg.Exception, "Failed to retrieve bill stuffer. Please try again.", "Request Failed");
                        });
                }
            }
        }

        public class RequestHandler : IRequestHandler<Msg, Byte[]>
        {
            private IHttpSettings HttpSettings { get; }

            public RequestHandler(IHttpSettings httpSettings)
            {
                HttpSettings = httpSettings;
            }

            /// <summary>
            /// The URL is taken from the wrapper as stored, and ResponseContentRead makes the task
            /// complete only after the whole body has been read.
            /// </summary>
            public Task<Byte[]> Handle(Msg request, CancellationToken cancellationToken)
            {
                return request.Wrapper.DownloadUrl
                    .GetBytesAsync(cancellationToken, HttpCompletionOption.ResponseContentRead);
            }
        }
    }
}
