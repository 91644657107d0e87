/*
 * Prepares textures loaded through TriLib so that they stay within a resolution limit and carry
 * mipmaps. A texture that already fits and has more than one mip level is registered as used and
 * returned unchanged. Otherwise it is copied through a temporary RenderTexture into a new
 * Texture2D, scaled down first if it is too large. A texture that needs processing but is not a
 * Texture2D gives null.
 */
using TriLibCore;
using UnityEngine;

namespace ModelInteraction
{
    public static class ModelInteractionUtils
    {
        public static Texture ProcessTextureBasedOnResolution(TextureLoadingContext textureLoadingContext, int textureResolutionLimit)
        {
            Debug.Log("[ModelInteractionUtils][ProcessTextureBasedOnResolution][Enter]");
            // Failing either check, by being too large or having a single mip level, forces a
            // copy. The copy is built by the Texture2D constructor, which creates a mip chain by
            // default.
            if (textureLoadingContext.UnityTexture != null && IsResolutionInLimit(textureLoadingContext.UnityTexture, textureResolutionLimit) && textureLoadingContext.UnityTexture.mipmapCount > 1)
            {
                Debug.Log("[ModelInteractionUtils][ProcessTextureBasedOnResolution][Leave] no process required");
                textureLoadingContext.Context.AddUsedTexture(textureLoadingContext.UnityTexture);
                return textureLoadingContext.UnityTexture;
            }
            Texture2D sourceT = textureLoadingContext.UnityTexture as Texture2D;
            if (sourceT == null)
            {
                Debug.LogWarning($"[ModelInteractionUtils][ProcessTextureBasedOnResolution][Leave] process required but texture cannot covert to Texture2D");
                return null;
            }
            Debug.Log($"[ModelInteractionUtils][ProcessTextureBasedOnResolution] mipmapCount: {sourceT.mipmapCount}");
            Texture2D processedTexture;
            int width = sourceT.width;
            int height = sourceT.height;
            // The larger edge is scaled to the limit, keeping the aspect ratio and truncating the
            // result. For example, 4096x2048 with a limit of 1024 gives a scale of 0.25 and a size
            // of 1024x512. A texture within the limit keeps its size and is only re-copied to gain
            // mipmaps.
            if (!IsResolutionInLimit(textureLoadingContext.UnityTexture, textureResolutionLimit))
            {
                var largerEdge = sourceT.width > sourceT.height ? sourceT.width : sourceT.height;
                float scale = (float)textureResolutionLimit / largerEdge;
                width = (int)(sourceT.width * scale);
                height = (int)(sourceT.height * scale);
            }
            processedTexture = ScaleTexture(sourceT, width, height);
            Debug.Log($"[ModelInteractionUtils][ProcessTextureBasedOnResolution][Leave] mipmapCount: {processedTexture.mipmapCount}");
            return processedTexture;
        }

        private static bool IsResolutionInLimit(Texture texture, int textureResolutionLimit)
        {
            // A limit of zero or less means there is no limit.
            if (textureResolutionLimit > 0)
            {
                if (texture.width > textureResolutionLimit || texture.height > textureResolutionLimit)
                {
                    return false;
                }
            }
            return true;
        }

        private static Texture2D ScaleTexture(Texture2D source, float targetWidth, float targetHeight)
        {
            // Blit scales the source into the RenderTexture made active above. ReadPixels then
            // reads from that active target into the new texture, and Apply uploads the pixels.
            RenderTexture rt = new RenderTexture((int)targetWidth, (int)targetHeight, 24);
            rt.name = "ModelInteractionUtils.rt";
            RenderTexture.active = rt;
            Graphics.Blit(source, rt);

            Texture2D newTexture = new Texture2D((int)targetWidth, (int)targetHeight);
            newTexture.ReadPixels(new Rect(0, 0, (int)targetWidth, (int)targetHeight), 0, 0);
            newTexture.Apply();

            Object.Destroy(rt);

            return newTexture;
        }
    }
}
