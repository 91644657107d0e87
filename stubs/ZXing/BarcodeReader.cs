// Stand-in for the Unity build of ZXing.Net: BarcodeReader over the engine's Color32 pixels, decoding with ZXing.Net's real reader.
using System;
using UnityEngine;

namespace ZXing
{
    /// <summary>Luminance of Color32 pixels as GetPixels32 gives them (rows bottom to top).</summary>
    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] color32s, int width, int height) : base(width, height)
        {
            SetPixels(color32s);
        }

        protected Color32LuminanceSource(byte[] luminances, int width, int height) : base(luminances, width, height)
        {
        }

        public void SetPixels(Color32[] color32s)
        {
            if (color32s == null) throw new ArgumentNullException(nameof(color32s));
            if (color32s.Length < Width * Height) throw new ArgumentException("pixel array is smaller than width * height");
            for (int y = 0; y < Height; y++)
            {
                int src = (Height - 1 - y) * Width;
                int dst = y * Width;
                for (int x = 0; x < Width; x++)
                {
                    var c = color32s[src + x];
                    luminances[dst + x] = (byte)((RChannelWeight * c.r + GChannelWeight * c.g + BChannelWeight * c.b) >> ChannelWeight);
                }
            }
        }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
        {
            return new Color32LuminanceSource(newLuminances, width, height);
        }
    }

    public class BarcodeReader : BarcodeReader<Color32[]>, IBarcodeReader<Color32[]>
    {
        public BarcodeReader() : base(null, (Func<Color32[], LuminanceSource>)null, null)
        {
        }

        /// <summary>Decodes the barcode in a pixel array of the given size; null when none is found.</summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            if (rawColor32 == null) throw new ArgumentNullException(nameof(rawColor32));
            return Decode(new Color32LuminanceSource(rawColor32, width, height));
        }
    }
}
