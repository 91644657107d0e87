using UnityEngine;

namespace VRMeeting.RecordMemory
{
    // A texture shown by a content window, with what is needed to estimate its memory.
    public class TextureInfo
    {
        public readonly int textureId;
        public readonly int width;
        public readonly int height;
        public readonly TextureFormat format;
        public readonly bool hasMipmap;
        public readonly string ownerName;
        public readonly string fileName;
        public readonly RecordContentType contentType;

        public TextureInfo(int inTextureId, int inWidth, int inHeight, TextureFormat inFormat, bool inHasMipmap,
            string inOwnerName, string inFileName, RecordContentType inContentType)
        {
            textureId = inTextureId;
            width = inWidth;
            height = inHeight;
            format = inFormat;
            hasMipmap = inHasMipmap;
            ownerName = inOwnerName;
            fileName = inFileName;
            contentType = inContentType;
        }

        // Estimated size in bytes; a full mipmap chain adds a third.
        public long GetMemoryUsageInBytes()
        {
            // This is done in double because width * height * bits in int would overflow for large
            // float textures. Example: 16384 * 16384 * 128 bits.
            double tempBytes = (double)width * height * GetBitsPerPixel(format) / 8.0;
            if (hasMipmap)
            {
                // Each mip level is a quarter of the one above it: 1 + 1/4 + 1/16 + … approaches
                // 4/3. Example: 1024x1024 RGBA32 is 4,194,304 bytes, or about 5,592,405 bytes with
                // mipmaps.
                tempBytes *= 4.0 / 3.0;
            }
            return (long)tempBytes;
        }

        /// <summary>
        /// Block-compressed formats return their average bits per pixel. For example, DXT1 at
        /// 1024x1024 gives 524,288 bytes. Formats not listed count as 32 bits.
        /// </summary>
        public static int GetBitsPerPixel(TextureFormat inFormat)
        {
            switch (inFormat)
            {
                case TextureFormat.Alpha8:
                    return 8;
                case TextureFormat.ARGB4444:
                case TextureFormat.RGBA4444:
                case TextureFormat.RGB565:
                case TextureFormat.R16:
                case TextureFormat.RHalf:
                case TextureFormat.YUY2:
                    return 16;
                case TextureFormat.RGB24:
                    return 24;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.BGRA32:
                case TextureFormat.RGHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGB9e5Float:
                    return 32;
                case TextureFormat.RGBAHalf:
                case TextureFormat.RGFloat:
                    return 64;
                case TextureFormat.RGBAFloat:
                    return 128;
                case TextureFormat.DXT1:
                case TextureFormat.BC4:
                    return 4;
                case TextureFormat.DXT5:
                case TextureFormat.BC5:
                case TextureFormat.BC6H:
                case TextureFormat.BC7:
                    return 8;
                default:
                    return 32;
            }
        }
    }
}
