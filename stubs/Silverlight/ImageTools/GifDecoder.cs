// Stand-in for ImageTools' GIF decoder (ImageTools.IO.Gif.GifDecoder): reads the first frame of a
// GIF87a/GIF89a image (LZW, global or local colour table, interlacing, transparency) onto a canvas
// of the image's logical screen size.
using System;
using System.IO;

namespace ImageTools.IO.Gif
{
    public class GifDecoder
    {
        public void Decode(ExtendedImage image, Stream stream)
        {
            if (image == null)
                throw new ArgumentNullException("image");
            byte[] data = ExtendedImage.ReadToEnd(stream);
            if (data.Length < 13 || data[0] != 'G' || data[1] != 'I' || data[2] != 'F')
                throw new InvalidDataException("Not a GIF image.");
            int screenWidth = data[6] | data[7] << 8;
            int screenHeight = data[8] | data[9] << 8;
            int packed = data[10];
            int pos = 13;
            byte[] globalTable = null;
            if ((packed & 0x80) != 0)
            {
                int size = 3 << ((packed & 7) + 1);
                globalTable = new byte[size];
                Array.Copy(data, pos, globalTable, 0, size);
                pos += size;
            }

            int transparent = -1;
            while (pos < data.Length)
            {
                int block = data[pos++];
                if (block == 0x21)
                {
                    int label = data[pos++];
                    if (label == 0xF9 && data[pos] >= 4)
                        transparent = (data[pos + 1] & 1) != 0 ? data[pos + 4] : -1;
                    pos = SkipSubBlocks(data, pos);
                }
                else if (block == 0x2C)
                {
                    int left = data[pos] | data[pos + 1] << 8;
                    int top = data[pos + 2] | data[pos + 3] << 8;
                    int width = data[pos + 4] | data[pos + 5] << 8;
                    int height = data[pos + 6] | data[pos + 7] << 8;
                    int flags = data[pos + 8];
                    pos += 9;
                    byte[] table = globalTable;
                    if ((flags & 0x80) != 0)
                    {
                        int size = 3 << ((flags & 7) + 1);
                        table = new byte[size];
                        Array.Copy(data, pos, table, 0, size);
                        pos += size;
                    }
                    if (table == null)
                        throw new InvalidDataException("The GIF image has no colour table.");
                    int minCodeSize = data[pos++];
                    MemoryStream compressed = new MemoryStream();
                    while (data[pos] != 0)
                    {
                        compressed.Write(data, pos + 1, data[pos]);
                        pos += data[pos] + 1;
                    }
                    byte[] indices = Decompress(compressed.ToArray(), minCodeSize, width * height);

                    if (screenWidth == 0 || screenHeight == 0)
                    {
                        screenWidth = left + width;
                        screenHeight = top + height;
                    }
                    byte[] pixels = new byte[screenWidth * screenHeight * 4];
                    int[] rows = RowOrder(height, (flags & 0x40) != 0);
                    for (int i = 0; i < height; i++)
                    {
                        int y = top + rows[i];
                        for (int x = 0; x < width; x++)
                        {
                            int index = indices[i * width + x];
                            if (index == transparent || y >= screenHeight || left + x >= screenWidth || index * 3 + 2 >= table.Length)
                                continue;
                            int o = (y * screenWidth + left + x) * 4;
                            pixels[o] = table[index * 3];
                            pixels[o + 1] = table[index * 3 + 1];
                            pixels[o + 2] = table[index * 3 + 2];
                            pixels[o + 3] = 255;
                        }
                    }
                    image.SetPixels(screenWidth, screenHeight, pixels);
                    return;
                }
                else
                {
                    break;
                }
            }
            throw new InvalidDataException("The GIF image has no frame.");
        }

        static int SkipSubBlocks(byte[] data, int pos)
        {
            while (data[pos] != 0)
                pos += data[pos] + 1;
            return pos + 1;
        }

        // The image row that each decoded row goes to; interlaced rows come in four passes.
        static int[] RowOrder(int height, bool interlaced)
        {
            int[] rows = new int[height];
            if (!interlaced)
            {
                for (int i = 0; i < height; i++)
                    rows[i] = i;
                return rows;
            }
            int n = 0;
            int[] starts = { 0, 4, 2, 1 }, steps = { 8, 8, 4, 2 };
            for (int pass = 0; pass < 4; pass++)
                for (int y = starts[pass]; y < height; y += steps[pass])
                    rows[n++] = y;
            return rows;
        }

        static byte[] Decompress(byte[] data, int minCodeSize, int pixelCount)
        {
            byte[] output = new byte[pixelCount];
            int clear = 1 << minCodeSize, end = clear + 1;
            int codeSize = minCodeSize + 1, next = clear + 2;
            int[] prefix = new int[4096];
            byte[] suffix = new byte[4096];
            byte[] stack = new byte[4097];
            for (int i = 0; i < clear; i++)
                suffix[i] = (byte)i;
            int bits = 0, bitCount = 0, pos = 0, outPos = 0, previous = -1;
            byte first = 0;
            while (outPos < pixelCount)
            {
                while (bitCount < codeSize)
                {
                    if (pos >= data.Length)
                        return output;
                    bits |= data[pos++] << bitCount;
                    bitCount += 8;
                }
                int code = bits & ((1 << codeSize) - 1);
                bits >>= codeSize;
                bitCount -= codeSize;
                if (code == clear)
                {
                    codeSize = minCodeSize + 1;
                    next = clear + 2;
                    previous = -1;
                    continue;
                }
                if (code == end)
                    break;
                if (previous == -1)
                {
                    if (code >= clear)
                        throw new InvalidDataException("Bad LZW code in the GIF image.");
                    first = suffix[code];
                    output[outPos++] = first;
                    previous = code;
                    continue;
                }
                if (code > next)
                    throw new InvalidDataException("Bad LZW code in the GIF image.");
                int current = code, sp = 0;
                if (code == next)
                {
                    stack[sp++] = first;
                    current = previous;
                }
                while (current >= clear)
                {
                    stack[sp++] = suffix[current];
                    current = prefix[current];
                }
                first = suffix[current];
                stack[sp++] = first;
                while (sp > 0 && outPos < pixelCount)
                    output[outPos++] = stack[--sp];
                if (next < 4096)
                {
                    prefix[next] = previous;
                    suffix[next] = first;
                    next++;
                    if (next == 1 << codeSize && codeSize < 12)
                        codeSize++;
                }
                previous = code;
            }
            return output;
        }
    }
}
