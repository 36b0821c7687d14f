/*
 * Supplies the Xamarin.Essentials cache directory as the view models' IFileSystem cache path.
 */
using eBill.ViewModels.Document;

namespace eBill.Forms.Utilities
{
    public class FileSystem : IFileSystem {
        public string CacheDir => Xamarin.Essentials.FileSystem.CacheDirectory;
    }
}
