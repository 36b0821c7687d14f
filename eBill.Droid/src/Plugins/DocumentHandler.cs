/*
 * Writes byte arrays to file paths, opens existing files in another app through a FileProvider
 * content URI, and checks whether a path exists. SaveFileAsync creates any missing parent
 * directories and returns the path it wrote, or an empty string after logging a warning. ShowFile
 * returns false for a missing file or an "application/html" content type. If opening the file
 * throws, it logs a warning and deletes that file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Webkit;
using AndroidX.Core.Content;
using eBill.ViewModels.Document;
using eBill.ViewModels.Logging;
using Net = Android.Net;
using Java.IO;

namespace eBill.Droid.Plugins
{
    public class DocumentHandler : IDocumentHandler
    {
        private ILogger Logger { get; }

        public DocumentHandler(ILogger logger)
        {
            Logger = logger;
        }

        public async Task<string> SaveFileAsync(string filename, byte[] bytes)
        {
            try
            {
                var file = new Java.IO.File(filename);
                // ParentFile is null for a bare file name, so no directory creation is attempted
                // in that case.
                file.ParentFile?.Mkdirs();
                var outputStream = new FileOutputStream(file);
                await outputStream.WriteAsync(bytes);
                await outputStream.FlushAsync();
                outputStream.Close();

                // Returning the input path lets a caller hand the result straight to ShowFile,
                // while an empty string marks a failed write.
                return filename;
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry(LogSeverity.Warning, "DocumentHandling", "Failed to save a file.", ex));
                return string.Empty;
            }
        }

        public async Task<bool> ShowFile(string filename, string contentType)
        {
            var file = new Java.IO.File(filename);
            try
            {
                // HTML content is never opened here; it returns false even when the file exists.
                if (file.Exists() && contentType != "application/html")
                {
                    // Create a Intent for the file
                    var fileExtension = MimeTypeMap.GetFileExtensionFromUrl(Net.Uri.FromFile(file).ToString());
                    var mimeType = MimeTypeMap.Singleton?.GetMimeTypeFromExtension(fileExtension);
                    var intent = new Intent(Intent.ActionView);
                    // GetUriForFile throws when the file is outside the paths configured for this
                    // authority, which sends control to the catch below.
                    var uri = FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".provider", file);
                    intent.SetDataAndType(uri, mimeType);
                    // GrantReadUriPermission lets the receiving app read the content URI, and
                    // NewTask is needed because the activity is started from the application
                    // context.
                    intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.ClearTop | ActivityFlags.NewTask);

                    // Start the Intent
                    Application.Context.StartActivity(intent);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry(LogSeverity.Warning, "DocumentHandling", "Failed to show a file.", ex));
                // A file that cannot be shown is removed, so a failed view also discards the copy
                // written by SaveFileAsync.
                if (file.Exists())
                {
                    file.Delete();
                }

                return false;
            }
        }

        public async Task<bool> CheckFileExistsAsync(string filename)
        {
            var file = new Java.IO.File(filename);
            return file.Exists();
        }
    }
}
