using UnityEngine;

namespace CommonComponent.Utils
{
    /// <summary>
    /// Resizes a readable texture in place (its pixels are resampled to the new size).
    /// </summary>
    public static class TextureScale
    {
        /// <summary>
        /// Nearest-neighbour resampling.
        /// </summary>
        public static void Point(Texture2D tex, int newWidth, int newHeight)
        {
            // A null texture or a size that is not positive leaves the texture unchanged.
            if (tex == null || newWidth <= 0 || newHeight <= 0)
            {
                return;
            }

            int oldWidth = tex.width;
            int oldHeight = tex.height;
            // GetPixels32 needs a texture that is readable on the CPU.
            Color32[] oldColors = tex.GetPixels32();
            Color32[] newColors = new Color32[newWidth * newHeight];

            // If the old pixels do not cover width × height, the texture is still resized. It is
            // then filled with the default Color32, which is transparent black.
            if (oldWidth > 0 && oldHeight > 0 && oldColors.Length >= oldWidth * oldHeight)
            {
                // Source pixels per target pixel. Shrinking 100 to 40 wide gives 2.5, so target x
                // = 3 reads source x = 7.
                float ratioX = (float)oldWidth / newWidth;
                float ratioY = (float)oldHeight / newHeight;
                for (int y = 0; y < newHeight; y++)
                {
                    // The Min guards against float rounding picking a row or column just past the
                    // last one.
                    int srcY = Mathf.Min((int)(y * ratioY), oldHeight - 1);
                    for (int x = 0; x < newWidth; x++)
                    {
                        int srcX = Mathf.Min((int)(x * ratioX), oldWidth - 1);
                        newColors[y * newWidth + x] = oldColors[srcY * oldWidth + srcX];
                    }
                }
            }

            // Reinitialize keeps the texture format. Apply uploads the new pixels to the GPU.
            tex.Reinitialize(newWidth, newHeight);
            tex.SetPixels32(newColors);
            tex.Apply();
        }
    }
}
