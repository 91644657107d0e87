using UnityEngine;

namespace VRMeeting
{
    public static class TextureUtils
    {
        // Compresses a loaded texture to save memory; textures not larger than inMinSize on a side are left as they are.
        public static void Compress(Texture2D inTexture, int inMinSize)
        {
            if (null == inTexture)
            {
                return;
            }

            // Skips the texture if either side is at or under inMinSize. For example, with
            // inMinSize 256, a 1024x256 texture is left uncompressed.
            if (inTexture.width <= inMinSize || inTexture.height <= inMinSize)
            {
                Debug.Log("[TextureUtils][Compress] Texture is too small to compress, width : " + inTexture.width + ", height : " + inTexture.height);
                return;
            }

            // The false argument asks for normal rather than high quality compression.
            inTexture.Compress(false);
        }
    }
}
