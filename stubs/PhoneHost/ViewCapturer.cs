// Stands in for eBill.Droid's ViewCapturer: nothing is drawn here, so the capture is a blank
// PNG as wide as the first element and as high as all of them stacked, in the theme's background.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using eBill.Forms.Plugins;
using Xamarin.Forms;

namespace PhoneHost
{
    public sealed class ViewCapturer : IViewCapturer
    {
        public byte[] Capture(params VisualElement[] elements)
        {
            var theme = Application.Current.UserAppTheme;
            if (theme == OSAppTheme.Unspecified)
                theme = Application.Current.RequestedTheme;

            // An element not laid out has nothing to capture, as a view with no renderer on a phone.
            if (elements.Length == 0 || elements.Any(element => element.Width <= 0 || element.Height <= 0))
                return null;
            return Png((int)elements[0].Width, (int)elements.Sum(element => element.Height), theme == OSAppTheme.Light ? (byte)255 : (byte)0);
        }

        /// <summary>An 8-bit greyscale PNG of one shade.</summary>
        static byte[] Png(int width, int height, byte shade)
        {
            var rows = new byte[(width + 1) * height];
            for (var y = 0; y < height; y++)
                rows.AsSpan(y * (width + 1) + 1, width).Fill(shade);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                zlib.Write(rows);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typed);
            var crc = 0xFFFFFFFFu;
            foreach (var b in typed)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }

            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }
}
