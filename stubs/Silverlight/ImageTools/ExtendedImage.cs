// Stand-in for the ImageTools library for Silverlight (ImageTools): ExtendedImage (an image as RGBA
// pixels), which GifDecoder and BmpDecoder fill and JpegEncoder writes.
using System;
using System.IO;

namespace ImageTools
{
    public class ExtendedImage
    {
        /// <summary>The image's width in pixels.</summary>
        public int PixelWidth { get; private set; }

        /// <summary>The image's height in pixels.</summary>
        public int PixelHeight { get; private set; }

        /// <summary>The pixels, row by row from the top, four bytes each: red, green, blue, alpha.</summary>
        public byte[] Pixels { get; private set; }

        public void SetPixels(int width, int height, byte[] pixels)
        {
            if (width <= 0 || height <= 0)
                throw new ArgumentOutOfRangeException(width <= 0 ? "width" : "height");
            if (pixels == null)
                throw new ArgumentNullException("pixels");
            if (pixels.Length != width * height * 4)
                throw new ArgumentException("pixels must hold width * height * 4 bytes.", "pixels");
            PixelWidth = width;
            PixelHeight = height;
            Pixels = pixels;
        }

        /// <summary>Reads the rest of a stream, from its current position.</summary>
        internal static byte[] ReadToEnd(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
