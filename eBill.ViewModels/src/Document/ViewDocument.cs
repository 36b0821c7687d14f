/*
 * Turns downloaded document bytes into a file on the device and then into a viewer launch, in two
 * message steps. RxHandler writes the bytes through IDocumentHandler.SaveFileAsync and, when a
 * path comes back, dispatches LaunchDocumentViewer.Msg with it. LaunchDocumentViewer.RxHandler
 * then asks the device to show that file as a PDF. A reported failure at either step produces a
 * ShowAlert message instead.
 */
using eBill.ViewModels.ReduxStates;
using eBill.ViewModels.Utilities;
using RaltaTix.Redux;
using System;
using System.Reactive.Linq;

namespace eBill.ViewModels.Document
{
    /// <summary>
    /// Saves a downloaded document under the given path and opens it in the device's viewer.
    /// </summary>
    public static class ViewDocument
    {
        /// <summary>
        /// Holds the file contents and the name to save them under. The name is handed to
        /// SaveFileAsync unchanged.
        /// </summary>
        public class Msg : IMsg
        {
            public byte[] Bytes { get; }
            public string Filename { get; }

            public Msg(byte[] bytes, string filename)
            {
                Bytes = bytes;
                Filename = filename;
            }
        }

        /// <summary>
        /// An empty path from SaveFileAsync means the file could not be written.
        /// </summary>
        public class RxHandler : IRxHandler<AppState>
        {
            private IDocumentHandler DocumentHandler { get; }

            public RxHandler(IDocumentHandler documentHandler) => DocumentHandler = documentHandler;

            public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                .OfType<Msg>()
                .SelectMany(async msg =>
                {
                    var path = await DocumentHandler.SaveFileAsync(msg.Filename, msg.Bytes);
                    // A null path is treated like an empty one. Either result shows the
                    // save-failed alert, and no viewer is opened.
                    return string.IsNullOrEmpty(path)
                        ? new ShowAlert.Msg("Failed to save the document.", "Error") as IMsg
                        : new LaunchDocumentViewer.Msg(path);
                });
        }

        /// <summary>
        /// Opens a document already on the device.
        /// </summary>
        public static class LaunchDocumentViewer
        {
            public class Msg : IMsg
            {
                public string Path { get; }

                public Msg(string path) => Path = path;
            }

            public class RxHandler : IRxHandler<AppState>
            {
                private IDocumentHandler DocumentHandler { get; }

                public RxHandler(IDocumentHandler documentHandler) => DocumentHandler = documentHandler;

                /// <summary>
                /// The content type is always application/pdf, whatever the file. When ShowFile
                /// returns true the result is an empty observable, so nothing is dispatched; when
                /// it returns false the result is one ShowAlert.Msg. The trailing SelectMany
                /// flattens these inner observables into the message stream.
                /// </summary>
                public IObservable<IMsg> Handle(IObservable<IMsg> msgs, IObservable<AppState> states) => msgs
                    .OfType<Msg>()
                    .SelectMany(async msg => await DocumentHandler.ShowFile(msg.Path, "application/pdf")
                        ? Observable.Empty<IMsg>()
                        : Observable.Return<IMsg>(new ShowAlert.Msg("Failed to open the document.", "Error")))
                    .SelectMany(i => i);
            }
        }
    }
}
