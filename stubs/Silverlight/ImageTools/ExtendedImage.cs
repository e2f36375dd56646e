// Stand-in for the ImageTools library for Silverlight (ImageTools): ExtendedImage, GifDecoder,
// BmpDecoder and JpegEncoder with the members src/ calls. SkiaSharp does the decoding and encoding.
using System;
using System.IO;
using SkiaSharp;

namespace ImageTools
{
    public class ExtendedImage
    {
        internal SKBitmap Bitmap;

        /// <summary>Decodes the rest of the stream, from its current position; throws unless it is an image of the format.</summary>
        internal static void Decode(ExtendedImage image, Stream stream, SKEncodedImageFormat format)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                data.Position = 0;
                using (SKCodec codec = SKCodec.Create(data))
                {
                    if (codec == null || codec.EncodedFormat != format)
                        throw new InvalidDataException("Not a " + format + " image.");
                    image.Bitmap = SKBitmap.Decode(codec);
                }
            }
            if (image.Bitmap == null)
                throw new InvalidDataException("The " + format + " image cannot be read.");
        }
    }
}

namespace ImageTools.IO.Gif
{
    public class GifDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            ExtendedImage.Decode(image, stream, SKEncodedImageFormat.Gif);
        }
    }
}

namespace ImageTools.IO.Bmp
{
    public class BmpDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            ExtendedImage.Decode(image, stream, SKEncodedImageFormat.Bmp);
        }
    }
}

namespace ImageTools.IO.Jpeg
{
    public class JpegEncoder
    {
        public void Encode(ExtendedImage image, Stream stream)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            if (image.Bitmap == null)
                throw new ArgumentException("The image has no pixels.", "image");
            using (SKData jpeg = image.Bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                jpeg.SaveTo(stream);
        }
    }
}
