using System.Threading.Tasks;

namespace eBill.ViewModels.Document
{
    /// <summary>
    /// Saves documents on the device and opens them in the device's viewer.
    /// </summary>
    public interface IDocumentHandler
    {
        /// <summary> The saved path, or an empty string when saving failed. </summary>
        Task<string> SaveFileAsync(string filename, byte[] bytes);

        Task<bool> ShowFile(string filename, string contentType);

        Task<bool> CheckFileExistsAsync(string filename);
    }

    /// <summary> Where the device keeps cached files. </summary>
    public interface IFileSystem
    {
        string CacheDir { get; }
    }
}
