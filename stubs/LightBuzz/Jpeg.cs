// Stand-in for LightBuzz JPEG (native libjpeg-turbo wrapper): the JPEG header is read for the image size; the pixels come back blank (no native decoder here).
using System;

namespace LightBuzz.Jpeg
{
    public enum PixelFormat { RGB24 = 0, BGR24 = 1, RGBA32 = 7, BGRA32 = 8, ARGB32 = 10, Gray = 6 }

    [Flags]
    public enum Flag { None = 0, BottomUp = 2, FastUpsample = 256, FastDCT = 2048, AccurateDCT = 4096 }

    public class JpegDecoder : IDisposable
    {
        /// <summary>
        /// Reads the size from the JPEG's frame header and returns a buffer of that size in the pixel format;
        /// null when the data is not a JPEG.
        /// </summary>
        public byte[] Decode(byte[] data, PixelFormat format, Flag flags, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (!TryReadSize(data, out width, out height)) return null;
            return new byte[width * height * BytesPerPixel(format)];
        }

        internal static int BytesPerPixel(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.RGB24:
                case PixelFormat.BGR24: return 3;
                case PixelFormat.Gray: return 1;
                default: return 4;
            }
        }

        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            int pos = 2;
            while (pos + 4 <= data.Length)
            {
                if (data[pos] != 0xFF) { pos++; continue; }
                byte marker = data[pos + 1];
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { pos += 2; continue; }
                if (marker == 0xD9 || marker == 0xDA) return false;
                int length = (data[pos + 2] << 8) | data[pos + 3];
                bool isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame && pos + 8 < data.Length)
                {
                    height = (data[pos + 5] << 8) | data[pos + 6];
                    width = (data[pos + 7] << 8) | data[pos + 8];
                    return width > 0 && height > 0;
                }
                pos += 2 + length;
            }
            return false;
        }

        public void Dispose() { }
    }
}

namespace LightBuzz.JPEG { internal static class LightBuzzJPEGPlaceholder { } }
namespace LightBuzz.Pool { internal static class LightBuzzPoolPlaceholder { } }
