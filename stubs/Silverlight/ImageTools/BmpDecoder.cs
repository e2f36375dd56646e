// Stand-in for ImageTools' BMP decoder (ImageTools.IO.Bmp.BmpDecoder): reads uncompressed Windows
// bitmaps of 1, 4, 8, 16 (5-5-5), 24 and 32 bits per pixel.
using System;
using System.IO;

namespace ImageTools.IO.Bmp
{
    public class BmpDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            byte[] data = ExtendedImage.ReadToEnd(stream);
            if (data.Length < 54 || data[0] != 'B' || data[1] != 'M')
                throw new InvalidDataException("Not a BMP image.");
            int dataOffset = BitConverter.ToInt32(data, 10);
            int headerSize = BitConverter.ToInt32(data, 14);
            if (headerSize < 40)
                throw new NotSupportedException("OS/2 bitmaps are not supported.");
            int width = BitConverter.ToInt32(data, 18);
            int height = BitConverter.ToInt32(data, 22);
            int bitsPerPixel = BitConverter.ToUInt16(data, 28);
            int compression = BitConverter.ToInt32(data, 30);
            int colorsUsed = BitConverter.ToInt32(data, 46);
            bool topDown = height < 0;
            height = Math.Abs(height);
            if (width <= 0 || height == 0)
                throw new InvalidDataException("The BMP image has no pixels.");
            // 0 = BI_RGB; 3 = BI_BITFIELDS is read only with the default masks of 16/32 bits.
            if (compression != 0 && !(compression == 3 && (bitsPerPixel == 16 || bitsPerPixel == 32)))
                throw new NotSupportedException("Compressed bitmaps are not supported.");

            byte[] palette = null;
            if (bitsPerPixel <= 8)
            {
                int colors = colorsUsed > 0 ? colorsUsed : 1 << bitsPerPixel;
                palette = new byte[colors * 4];
                Array.Copy(data, 14 + headerSize, palette, 0, Math.Min(palette.Length, data.Length - 14 - headerSize));
            }

            int stride = (bitsPerPixel * width + 31) / 32 * 4;
            byte[] pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int row = dataOffset + (topDown ? y : height - 1 - y) * stride;
                for (int x = 0; x < width; x++)
                {
                    int o = (y * width + x) * 4;
                    byte r, g, b, a = 255;
                    switch (bitsPerPixel)
                    {
                        case 1:
                        case 4:
                        case 8:
                            {
                                int bit = x * bitsPerPixel;
                                int index = (data[row + bit / 8] >> (8 - bitsPerPixel - bit % 8)) & ((1 << bitsPerPixel) - 1);
                                b = palette[index * 4];
                                g = palette[index * 4 + 1];
                                r = palette[index * 4 + 2];
                                break;
                            }
                        case 16:
                            {
                                int v = BitConverter.ToUInt16(data, row + x * 2);
                                r = (byte)(((v >> 10) & 31) * 255 / 31);
                                g = (byte)(((v >> 5) & 31) * 255 / 31);
                                b = (byte)((v & 31) * 255 / 31);
                                break;
                            }
                        case 24:
                            b = data[row + x * 3];
                            g = data[row + x * 3 + 1];
                            r = data[row + x * 3 + 2];
                            break;
                        case 32:
                            b = data[row + x * 4];
                            g = data[row + x * 4 + 1];
                            r = data[row + x * 4 + 2];
                            break;
                        default:
                            throw new NotSupportedException("Bitmaps of " + bitsPerPixel + " bits per pixel are not supported.");
                    }
                    pixels[o] = r;
                    pixels[o + 1] = g;
                    pixels[o + 2] = b;
                    pixels[o + 3] = a;
                }
            }
            image.SetPixels(width, height, pixels);
        }
    }
}
