// Stand-in for FFImageLoading's CachedImage (package Xamarin.FFImageLoading.Forms): loads the bytes
// of its Source (address, data URL, file or stream), reads the picture's size from its header and
// reports it through Success and SuccessCommand. Nothing is drawn or cached.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    /// <summary>
    /// Only the original size is filled in here; FFImageLoading's ImageInformation also reports the
    /// image's current size after loading, along with more details of the loaded image.
    /// </summary>
    public class ImageInformation
    {
        public int OriginalWidth { get; set; }
        public int OriginalHeight { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) => ImageInformation = imageInformation;

            public ImageInformation ImageInformation { get; }
        }
    }

    /// <summary>
    /// An image given as a data URL ("data:image/png;base64,...").
    /// </summary>
    public class DataUrlImageSource : ImageSource
    {
        public DataUrlImageSource(string dataUrl) => DataUrl = dataUrl;

        public string DataUrl { get; }
    }

    public class CachedImage : View
    {
        static readonly HttpClient Http = new HttpClient();

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage),
                propertyChanged: (b, o, n) => ((CachedImage)b).Load((ImageSource)n));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        static readonly BindablePropertyKey IsLoadingPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsLoading), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty IsLoadingProperty = IsLoadingPropertyKey.BindableProperty;

        public static readonly BindableProperty SuccessCommandProperty =
            BindableProperty.Create(nameof(SuccessCommand), typeof(ICommand), typeof(CachedImage));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            private set => SetValue(IsLoadingPropertyKey, value);
        }

        public ICommand SuccessCommand
        {
            get => (ICommand)GetValue(SuccessCommandProperty);
            set => SetValue(SuccessCommandProperty, value);
        }

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        int _Loads;

        async void Load(ImageSource source)
        {
            // A newer source makes the result of an older load stale.
            var load = ++_Loads;
            if (source == null)
            {
                IsLoading = false;
                return;
            }

            IsLoading = true;
            ImageInformation information = null;
            try
            {
                information = ReadSize(await ReadBytes(source));
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is FormatException || e is TaskCanceledException)
            {
            }

            if (load != _Loads)
                return;
            IsLoading = false;
            // A load that fails raises no event in this stub, unlike FFImageLoading's CachedImage,
            // which raises its Error event and then Finish. Here a failed load only sets IsLoading
            // back to false.
            if (information == null)
                return;

            var args = new CachedImageEvents.SuccessEventArgs(information);
            Success?.Invoke(this, args);
            if (SuccessCommand?.CanExecute(args) == true)
                SuccessCommand.Execute(args);
        }

        static async Task<byte[]> ReadBytes(ImageSource source)
        {
            switch (source)
            {
                // As FFImageLoading's URL source: a data URL is decoded, any other address fetched.
                case DataUrlImageSource data when !data.DataUrl.StartsWith("data:"):
                    return await Http.GetByteArrayAsync(data.DataUrl);
                case DataUrlImageSource data:
                    return Convert.FromBase64String(data.DataUrl.Substring(data.DataUrl.IndexOf(',') + 1));
                case UriImageSource uri:
                    return await Http.GetByteArrayAsync(uri.Uri);
                case FileImageSource file:
                    return File.ReadAllBytes(file.File);
                case StreamImageSource stream:
                    using (var s = await stream.Stream(CancellationToken.None))
                    using (var copy = new MemoryStream())
                    {
                        await s.CopyToAsync(copy);
                        return copy.ToArray();
                    }
                default:
                    return null;
            }
        }

        // Width and height from a PNG, GIF or JPEG header; null for anything else.
        static ImageInformation ReadSize(byte[] b)
        {
            if (b == null || b.Length < 24)
                return null;
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return Size(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return Size(b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b[0] == 0xFF && b[1] == 0xD8)
            {
                for (var i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2, 2))
                {
                    var marker = b[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return Size(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                }
            }
            return null;
        }

        static int BigEndian(byte[] b, int offset, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++)
                value = value << 8 | b[offset + i];
            return value;
        }

        static ImageInformation Size(int width, int height) =>
            new ImageInformation { OriginalWidth = width, OriginalHeight = height };
    }
}
