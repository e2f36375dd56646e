// Stand-in for ImageTools' JPEG encoder (ImageTools.IO.Jpeg.JpegEncoder): writes a baseline JFIF
// image (YCbCr, no subsampling, the standard tables of the JPEG specification at quality 75).
// The alpha of the pixels is dropped.
using System;
using System.IO;

namespace ImageTools.IO.Jpeg
{
    public class JpegEncoder
    {
        const int Quality = 75;

        static readonly int[] ZigZag =
        {
             0,  1,  8, 16,  9,  2,  3, 10, 17, 24, 32, 25, 18, 11,  4,  5,
            12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13,  6,  7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
            58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63,
        };

        static readonly int[] LuminanceQuantization =
        {
            16, 11, 10, 16,  24,  40,  51,  61, 12, 12, 14, 19,  26,  58,  60,  55,
            14, 13, 16, 24,  40,  57,  69,  56, 14, 17, 22, 29,  51,  87,  80,  62,
            18, 22, 37, 56,  68, 109, 103,  77, 24, 35, 55, 64,  81, 104, 113,  92,
            49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103,  99,
        };

        static readonly int[] ChrominanceQuantization =
        {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
            24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
        };

        static readonly byte[] DcLuminanceBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] DcChrominanceBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        static readonly byte[] DcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

        static readonly byte[] AcLuminanceBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        static readonly byte[] AcLuminanceValues =
        {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
            0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
            0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };

        static readonly byte[] AcChrominanceBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        static readonly byte[] AcChrominanceValues =
        {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
            0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
            0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
            0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
            0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
            0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa,
        };

        static readonly double[,] Cosines = MakeCosines();

        Stream output;
        int bitBuffer, bitCount;

        public void Encode(ExtendedImage image, Stream stream)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (image.Pixels == null)
                throw new ArgumentException("The image has no pixels.", "image");
            int width = image.PixelWidth, height = image.PixelHeight;
            int[] lumaQ = Scale(LuminanceQuantization), chromaQ = Scale(ChrominanceQuantization);
            var dcLuma = BuildCodes(DcLuminanceBits, DcValues);
            var dcChroma = BuildCodes(DcChrominanceBits, DcValues);
            var acLuma = BuildCodes(AcLuminanceBits, AcLuminanceValues);
            var acChroma = BuildCodes(AcChrominanceBits, AcChrominanceValues);

            output = stream;
            bitBuffer = 0;
            bitCount = 0;

            WriteMarker(0xD8);
            // APP0: JFIF 1.1, no density, no thumbnail.
            WriteSegment(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            byte[] dqt = new byte[130];
            dqt[0] = 0;
            dqt[65] = 1;
            for (int k = 0; k < 64; k++)
            {
                dqt[1 + k] = (byte)lumaQ[ZigZag[k]];
                dqt[66 + k] = (byte)chromaQ[ZigZag[k]];
            }
            WriteSegment(0xDB, dqt);
            WriteSegment(0xC0, new byte[]
            {
                8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
                1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1,
            });
            WriteHuffmanTable(0x00, DcLuminanceBits, DcValues);
            WriteHuffmanTable(0x10, AcLuminanceBits, AcLuminanceValues);
            WriteHuffmanTable(0x01, DcChrominanceBits, DcValues);
            WriteHuffmanTable(0x11, AcChrominanceBits, AcChrominanceValues);
            WriteSegment(0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

            byte[] pixels = image.Pixels;
            double[] y = new double[64], cb = new double[64], cr = new double[64];
            int dcY = 0, dcCb = 0, dcCr = 0;
            for (int by = 0; by < height; by += 8)
            {
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int i = 0; i < 64; i++)
                    {
                        int px = Math.Min(bx + i % 8, width - 1), py = Math.Min(by + i / 8, height - 1);
                        int o = (py * width + px) * 4;
                        double r = pixels[o], g = pixels[o + 1], b = pixels[o + 2];
                        y[i] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
                        cb[i] = -0.168736 * r - 0.331264 * g + 0.5 * b;
                        cr[i] = 0.5 * r - 0.418688 * g - 0.081312 * b;
                    }
                    dcY = EncodeBlock(y, lumaQ, dcY, dcLuma, acLuma);
                    dcCb = EncodeBlock(cb, chromaQ, dcCb, dcChroma, acChroma);
                    dcCr = EncodeBlock(cr, chromaQ, dcCr, dcChroma, acChroma);
                }
            }
            // Pads the last byte with 1-bits.
            if (bitCount > 0)
                WriteBits((1 << (8 - bitCount)) - 1, 8 - bitCount);
            WriteMarker(0xD9);
            output = null;
        }

        int EncodeBlock(double[] samples, int[] quantization, int previousDc, int[][] dcCodes, int[][] acCodes)
        {
            // The two-dimensional DCT, one direction at a time, then quantization.
            double[] rows = new double[64];
            for (int yy = 0; yy < 8; yy++)
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int xx = 0; xx < 8; xx++)
                        sum += samples[yy * 8 + xx] * Cosines[xx, u];
                    rows[yy * 8 + u] = sum;
                }
            int[] coefficients = new int[64];
            for (int v = 0; v < 8; v++)
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int yy = 0; yy < 8; yy++)
                        sum += rows[yy * 8 + u] * Cosines[yy, v];
                    double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
                    coefficients[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / quantization[v * 8 + u]);
                }

            int dc = coefficients[0];
            WriteCoefficient(dc - previousDc, 0, dcCodes);
            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int value = coefficients[ZigZag[k]];
                if (value == 0)
                {
                    run++;
                    continue;
                }
                while (run > 15)
                {
                    WriteBits(acCodes[0xF0][0], acCodes[0xF0][1]);
                    run -= 16;
                }
                WriteCoefficient(value, run, acCodes);
                run = 0;
            }
            if (run > 0)
                WriteBits(acCodes[0x00][0], acCodes[0x00][1]);
            return dc;
        }

        // Writes the Huffman code of (run, size) and then the value's size bits.
        void WriteCoefficient(int value, int run, int[][] codes)
        {
            int magnitude = Math.Abs(value), size = 0;
            while (magnitude > 0)
            {
                size++;
                magnitude >>= 1;
            }
            int[] code = codes[run << 4 | size];
            WriteBits(code[0], code[1]);
            if (size > 0)
                WriteBits(value < 0 ? value + (1 << size) - 1 : value, size);
        }

        void WriteBits(int bits, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                bitBuffer = bitBuffer << 1 | (bits >> i) & 1;
                if (++bitCount == 8)
                {
                    output.WriteByte((byte)bitBuffer);
                    if (bitBuffer == 0xFF)
                        output.WriteByte(0);
                    bitBuffer = 0;
                    bitCount = 0;
                }
            }
        }

        void WriteMarker(int marker)
        {
            output.WriteByte(0xFF);
            output.WriteByte((byte)marker);
        }

        void WriteSegment(int marker, byte[] body)
        {
            WriteMarker(marker);
            output.WriteByte((byte)((body.Length + 2) >> 8));
            output.WriteByte((byte)(body.Length + 2));
            output.Write(body, 0, body.Length);
        }

        void WriteHuffmanTable(int classAndId, byte[] bits, byte[] values)
        {
            byte[] body = new byte[1 + 16 + values.Length];
            body[0] = (byte)classAndId;
            Array.Copy(bits, 0, body, 1, 16);
            Array.Copy(values, 0, body, 17, values.Length);
            WriteSegment(0xC4, body);
        }

        // code and length for each symbol, from a table's counts per length and its symbols.
        static int[][] BuildCodes(byte[] bits, byte[] values)
        {
            int[][] codes = new int[256][];
            int code = 0, index = 0;
            for (int length = 1; length <= 16; length++)
            {
                for (int i = 0; i < bits[length - 1]; i++)
                    codes[values[index++]] = new int[] { code++, length };
                code <<= 1;
            }
            return codes;
        }

        static int[] Scale(int[] table)
        {
            int factor = Quality < 50 ? 5000 / Quality : 200 - Quality * 2;
            int[] scaled = new int[64];
            for (int i = 0; i < 64; i++)
                scaled[i] = Math.Min(255, Math.Max(1, (table[i] * factor + 50) / 100));
            return scaled;
        }

        static double[,] MakeCosines()
        {
            double[,] c = new double[8, 8];
            for (int x = 0; x < 8; x++)
                for (int u = 0; u < 8; u++)
                    c[x, u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
            return c;
        }
    }
}
