/*
 * Builds customized avatar textures on the GPU. Each public method takes a required source texture
 * plus optional masks, patterns and colors, binds them to the CSMain kernel of a compute shader,
 * dispatches it and copies the result into a new Texture2D. All three methods follow the same
 * order of steps. They lazily load and cache their shader from Resources, then take a pooled
 * RenderTexture sized to the source times AvatarCreatorUtils.BodyPartTextureScale. They bind
 * inputs, dispatch, read the pixels back and return the RenderTexture to the pool. Any null
 * optional texture is replaced by one shared 1x1 placeholder, with its width and height sent as 0.
 */
using System.IO;
using UnityEngine;

namespace VRAvatar.AvatarCreator
{
    public static class AvatarTextureUtilsComputeShader
    {
        /// <summary>
        /// Shader assets cached across calls. Each stays null until the first call of the method
        /// that uses it, and is loaded again by any call that finds it null.
        /// </summary>
        private static ComputeShader bodyPartComputeShader;
        private static ComputeShader faceComputeShader;
        private static ComputeShader oralColorComputeShader;

        /// <summary>
        /// Sampling scale and offset pairs for the face kernel's beard, eyebrow and makeup layers,
        /// sent as two-element float arrays. How they are applied is decided in the shader, so
        /// changing them changes the sampling on every generated face.
        /// </summary>
        private static readonly float BeardTextureSampleScaleX = 1.0f;
        private static readonly float BeardTextureSampleScaleY = 2.0f;
        private static readonly float BeardTextureSampleOffsetX = 0.0f;
        private static readonly float BeardTextureSampleOffsetY = -0.645f;
        private static readonly float EyebrowTextureSampleScaleX = 7.6f;
        private static readonly float EyebrowTextureSampleScaleY = 7.6f;
        private static readonly float EyebrowTextureSampleOffsetX = -2.56f;
        private static readonly float EyebrowTextureSampleOffsetY = -4.98f;
        /// <summary>
        /// The left-brow X offset is sent as a single float, separate from the scale and offset
        /// pairs. The same is done for makeup below.
        /// </summary>
        private static readonly float EyebrowTextureSampleLeftBrowOffsetX = 2.48f;
        private static readonly float MakeupTextureSampleScaleX = 7.6f;
        private static readonly float MakeupTextureSampleScaleY = 7.6f;
        private static readonly float MakeupTextureSampleOffsetX = -2.44f;
        private static readonly float MakeupTextureSampleOffsetY = -4.735f;
        private static readonly float MakeupTextureSampleLeftBrowOffsetX = 2.72f;

        private static Texture2D emptyTexture = new Texture2D(1, 1);
        
        /// <summary>
        /// Applies oralColor to a face albedo map through oralMask and returns a new texture at the
        /// scaled size. If either texture is null, it logs an error and returns null before any GPU
        /// work.
        /// </summary>
        public static Texture2D AdjustFaceTextureOralColor(
            Texture2D srcAlbedoMap,
            Texture2D oralMask,
            Color oralColor)
        {
            if (srcAlbedoMap == null ||
                oralMask == null)
            {
                Debug.LogError("[AvatarTextureUtils::AdjustFaceTextureOralColor] Source albedo map is null. Return null.");
                return null;
            }
            // If the asset is missing, Load returns null and the FindKernel call below throws.
            if (oralColorComputeShader == null)
            {
                oralColorComputeShader = Resources.Load<ComputeShader>("ComputeShader/FaceTextureOralColorModification");
            }

            float scale = AvatarCreatorUtils.BodyPartTextureScale;
            // The scaled size is truncated to an int, so a 2048-pixel side with scale 0.5 gives
            // 1024, and a 1000-pixel side with scale 0.3 gives 300. No depth buffer is requested
            // because only color is written.
            RenderTexture resultTexture = RenderTexture.GetTemporary((int)(srcAlbedoMap.width * scale), (int)(srcAlbedoMap.height * scale), 0, RenderTextureFormat.Default);
            resultTexture.name = "FaceTextureOralColorModificationRT";
            // A pooled texture from GetTemporary may already be created, and enableRandomWrite can
            // only be changed on a texture that is not created. So it is released, flagged for the
            // random writes the kernel makes to result, and created again.
            resultTexture.Release();
            resultTexture.enableRandomWrite = true;
            resultTexture.Create();

            int kernel = oralColorComputeShader.FindKernel("CSMain");
            oralColorComputeShader.SetTexture(kernel, "result", resultTexture);
            // resultSize carries the scaled width only. The W and H values sent for each input are
            // also scaled sizes, not the textures' own pixel counts.
            oralColorComputeShader.SetInt("resultSize", (int)(srcAlbedoMap.width * scale));
            oralColorComputeShader.SetTexture(kernel, "srcAlbedoMap", srcAlbedoMap);
            oralColorComputeShader.SetInt("srcAlbedoMapW", (int)(srcAlbedoMap.width * scale));
            oralColorComputeShader.SetInt("srcAlbedoMapH", (int)(srcAlbedoMap.height * scale));
            oralColorComputeShader.SetTexture(kernel, "oralMask", oralMask != null ? oralMask : emptyTexture);
            oralColorComputeShader.SetInt("oralMaskW", oralMask != null ? (int)(oralMask.width * scale) : 0);
            oralColorComputeShader.SetInt("oralMaskH", oralMask != null ? (int)(oralMask.height * scale) : 0);
            // Colors are passed as four floats in r, g, b, a order.
            oralColorComputeShader.SetFloats("oralColor", new float[] { oralColor.r, oralColor.g, oralColor.b, oralColor.a });

            // The thread-group counts are the scaled width and height divided by 8 with integer
            // division. For example, 1024 gives 128 groups, and 1020 gives 127, with the remainder
            // of 4 dropped from the count.
            oralColorComputeShader.Dispatch(kernel, (int)(srcAlbedoMap.width * scale) / 8, (int)(srcAlbedoMap.height * scale) / 8, 1);
            
            // ReadPixels copies from whichever RenderTexture is active, so the result is made
            // active first. Apply then uploads the copied pixels so the Texture2D can be used for
            // rendering. Active is reset to null before the temporary goes back to the pool, so
            // nothing is left pointing at a texture that may be handed out again.
            RenderTexture.active = resultTexture;
            Texture2D output = new Texture2D(resultTexture.width, resultTexture.height);
            output.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
            output.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(resultTexture);

            // The caller owns this new Texture2D and has to destroy it when finished, because
            // Unity objects are not freed by garbage collection alone.
            return output;
        }
        
        /// <summary>
        /// Runs the FaceTextureCreation kernel over the face source with up to four optional layers
        /// (beard, eyebrow, makeup, lips), each with its own color, plus skin and hair colors and
        /// the fixed sampling constants. Only srcFaceTexture is required, and a null source logs an
        /// error and returns null.
        /// </summary>
        public static Texture2D GenerateFaceTexture(
            Texture2D srcFaceTexture,
            Color skinColor,
            Texture2D beardTexture,
            Color beardColor,
            Texture2D eyebrowTexture,
            Color eyebrowColor,
            Texture2D makeupTexture,
            Color makeupColor,
            Texture2D lipsTexture,
            Color lipsColor,
            Color hairColor)
        {
            if (srcFaceTexture == null)
            {
                Debug.LogError("[AvatarTextureUtils::GenerateFaceTexture] Source face texture is null. Return null.");
                return null;
            }
            if (faceComputeShader == null)
            {
                faceComputeShader = Resources.Load<ComputeShader>("ComputeShader/FaceTextureCreation");
            }

            float scale = AvatarCreatorUtils.BodyPartTextureScale;
            RenderTexture resultTexture = RenderTexture.GetTemporary((int)(srcFaceTexture.width * scale), (int)(srcFaceTexture.height * scale), 0, RenderTextureFormat.Default);
            resultTexture.name = "FaceTextureCreationRT";
            resultTexture.Release();
            resultTexture.enableRandomWrite = true;
            // Released and re-created so that enableRandomWrite can be set on a pooled texture, as
            // in AdjustFaceTextureOralColor.
            resultTexture.Create();
            
            int kernel = faceComputeShader.FindKernel("CSMain");
            faceComputeShader.SetTexture(kernel, "result", resultTexture);
            faceComputeShader.SetInt("resultSize", (int)(srcFaceTexture.width * scale));
            faceComputeShader.SetTexture(kernel, "srcFaceTexture", srcFaceTexture);
            faceComputeShader.SetInt("srcFaceTextureW", (int)(srcFaceTexture.width * scale));
            faceComputeShader.SetInt("srcFaceTextureH", (int)(srcFaceTexture.height * scale));
            // For each optional layer, a null texture binds the placeholder and sends W and H as
            // 0, so the kernel gets zero dimensions for an absent layer instead of the
            // placeholder's 1x1.
            faceComputeShader.SetTexture(kernel, "beardTexture", beardTexture != null ? beardTexture : emptyTexture);
            faceComputeShader.SetInt("beardTextureW", beardTexture != null ? (int)(beardTexture.width * scale) : 0);
            faceComputeShader.SetInt("beardTextureH", beardTexture != null ? (int)(beardTexture.height * scale) : 0);
            faceComputeShader.SetTexture(kernel, "eyebrowTexture", eyebrowTexture != null ? eyebrowTexture : emptyTexture);
            faceComputeShader.SetInt("eyebrowTextureW", eyebrowTexture != null ? (int)(eyebrowTexture.width * scale) : 0);
            faceComputeShader.SetInt("eyebrowTextureH", eyebrowTexture != null ? (int)(eyebrowTexture.height * scale) : 0);
            faceComputeShader.SetTexture(kernel, "makeupTexture", makeupTexture != null ? makeupTexture : emptyTexture);
            faceComputeShader.SetInt("makeupTextureW", makeupTexture != null ? (int)(makeupTexture.width * scale) : 0);
            faceComputeShader.SetInt("makeupTextureH", makeupTexture != null ? (int)(makeupTexture.height * scale) : 0);
            faceComputeShader.SetTexture(kernel, "lipsTexture", lipsTexture != null ? lipsTexture : emptyTexture);
            faceComputeShader.SetInt("lipsTextureW", lipsTexture != null ? (int)(lipsTexture.width * scale) : 0);
            faceComputeShader.SetInt("lipsTextureH", lipsTexture != null ? (int)(lipsTexture.height * scale) : 0);
            // All six colors are sent regardless of which layers are present, so a color whose
            // layer is missing still reaches the kernel.
            faceComputeShader.SetFloats("skinColor", new float[] { skinColor.r, skinColor.g, skinColor.b, skinColor.a });
            faceComputeShader.SetFloats("beardColor", new float[] { beardColor.r, beardColor.g, beardColor.b, beardColor.a });
            faceComputeShader.SetFloats("eyebrowColor", new float[] { eyebrowColor.r, eyebrowColor.g, eyebrowColor.b, eyebrowColor.a });
            faceComputeShader.SetFloats("makeupColor", new float[] { makeupColor.r, makeupColor.g, makeupColor.b, makeupColor.a });
            faceComputeShader.SetFloats("lipsColor", new float[] { lipsColor.r, lipsColor.g, lipsColor.b, lipsColor.a });
            faceComputeShader.SetFloats("hairColor", new float[] { hairColor.r, hairColor.g, hairColor.b, hairColor.a });
            // The sampling constants come from the static fields above and are identical on every
            // call.
            faceComputeShader.SetFloats("beardTextureSampleScale", new float[] { BeardTextureSampleScaleX, BeardTextureSampleScaleY });
            faceComputeShader.SetFloats("beardTextureSampleOffset", new float[] { BeardTextureSampleOffsetX, BeardTextureSampleOffsetY });
            faceComputeShader.SetFloats("eyebrowTextureSampleScale", new float[] { EyebrowTextureSampleScaleX, EyebrowTextureSampleScaleY });
            faceComputeShader.SetFloats("eyebrowTextureSampleOffset", new float[] { EyebrowTextureSampleOffsetX, EyebrowTextureSampleOffsetY });
            faceComputeShader.SetFloat("eyebrowTextureSampleLeftBrowOffsetX", EyebrowTextureSampleLeftBrowOffsetX);
            faceComputeShader.SetFloats("makeupTextureSampleScale", new float[] { MakeupTextureSampleScaleX, MakeupTextureSampleScaleY });
            faceComputeShader.SetFloats("makeupTextureSampleOffset", new float[] { MakeupTextureSampleOffsetX, MakeupTextureSampleOffsetY });
            faceComputeShader.SetFloat("makeupTextureSampleLeftBrowOffsetX", MakeupTextureSampleLeftBrowOffsetX);

            // The same integer division by 8 applies here, so scaled sides that are not multiples
            // of 8 drop their remainder from the group count.
            faceComputeShader.Dispatch(kernel, (int)(srcFaceTexture.width * scale) / 8, (int)(srcFaceTexture.height * scale) / 8, 1);

            RenderTexture.active = resultTexture;
            Texture2D output = new Texture2D(resultTexture.width, resultTexture.height);
            output.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
            output.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(resultTexture);

            return output;
        }

        /// <summary>
        /// Runs the BodyPartTextureCreation kernel over an albedo map, with an optional skin mask
        /// and three optional sets of color mask, pattern map and color, plus a skin color. Only
        /// srcAlbedoMap is required, and a null map logs an error and returns null.
        /// </summary>
        public static Texture2D GenerateBodyPartTexture(
            Texture2D srcAlbedoMap,
            Texture2D skinMask,
            Texture2D colorMask1,
            Texture2D patternMap1,
            Color partColor1,
            Texture2D colorMask2,
            Texture2D patternMap2,
            Color partColor2,
            Texture2D colorMask3,
            Texture2D patternMap3,
            Color partColor3,
            Color skinColor)
        {
            if (srcAlbedoMap == null)
            {
                Debug.LogError("[AvatarTextureUtils::GenerateBodyPartTexture] Source albedo map is null. Return null.");
                return null;
            }
            if (bodyPartComputeShader == null)
            {
                bodyPartComputeShader = Resources.Load<ComputeShader>("ComputeShader/BodyPartTextureCreation");
            }

            float scale = AvatarCreatorUtils.BodyPartTextureScale;
            RenderTexture resultTexture = RenderTexture.GetTemporary((int)(srcAlbedoMap.width * scale), (int)(srcAlbedoMap.height * scale), 0, RenderTextureFormat.Default);
            resultTexture.name = "BodyPartTextureCreationRT";
            resultTexture.Release();
            resultTexture.enableRandomWrite = true;
            resultTexture.Create();

            int kernel = bodyPartComputeShader.FindKernel("CSMain");
            bodyPartComputeShader.SetTexture(kernel, "result", resultTexture);
            bodyPartComputeShader.SetInt("resultSize", (int)(srcAlbedoMap.width * scale));
            bodyPartComputeShader.SetTexture(kernel, "srcAlbedoMap", srcAlbedoMap);
            bodyPartComputeShader.SetInt("srcAlbedoMapW", (int)(srcAlbedoMap.width * scale));
            bodyPartComputeShader.SetInt("srcAlbedoMapH", (int)(srcAlbedoMap.height * scale));
            // Each optional mask and pattern falls back to the 1x1 placeholder with W and H of 0.
            // Sets 1 to 3 are bound independently, so any mix of present and missing entries is
            // allowed.
            bodyPartComputeShader.SetTexture(kernel, "skinMask", skinMask != null ? skinMask : emptyTexture);
            bodyPartComputeShader.SetInt("skinMaskW", skinMask != null ? (int)(skinMask.width * scale) : 0);
            bodyPartComputeShader.SetInt("skinMaskH", skinMask != null ? (int)(skinMask.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "colorMask1", colorMask1 != null ? colorMask1 : emptyTexture);
            bodyPartComputeShader.SetInt("colorMask1W", colorMask1 != null ? (int)(colorMask1.width * scale) : 0);
            bodyPartComputeShader.SetInt("colorMask1H", colorMask1 != null ? (int)(colorMask1.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "colorMask2", colorMask2 != null ? colorMask2 : emptyTexture);
            bodyPartComputeShader.SetInt("colorMask2W", colorMask2 != null ? (int)(colorMask2.width * scale) : 0);
            bodyPartComputeShader.SetInt("colorMask2H", colorMask2 != null ? (int)(colorMask2.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "colorMask3", colorMask3 != null ? colorMask3 : emptyTexture);
            bodyPartComputeShader.SetInt("colorMask3W", colorMask3 != null ? (int)(colorMask3.width * scale) : 0);
            bodyPartComputeShader.SetInt("colorMask3H", colorMask3 != null ? (int)(colorMask3.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "patternMap1", patternMap1 != null ? patternMap1 : emptyTexture);
            bodyPartComputeShader.SetInt("patternMap1W", patternMap1 != null ? (int)(patternMap1.width * scale) : 0);
            bodyPartComputeShader.SetInt("patternMap1H", patternMap1 != null ? (int)(patternMap1.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "patternMap2", patternMap2 != null ? patternMap2 : emptyTexture);
            bodyPartComputeShader.SetInt("patternMap2W", patternMap2 != null ? (int)(patternMap2.width * scale) : 0);
            bodyPartComputeShader.SetInt("patternMap2H", patternMap2 != null ? (int)(patternMap2.height * scale) : 0);
            bodyPartComputeShader.SetTexture(kernel, "patternMap3", patternMap3 != null ? patternMap3 : emptyTexture);
            bodyPartComputeShader.SetInt("patternMap3W", patternMap3 != null ? (int)(patternMap3.width * scale) : 0);
            bodyPartComputeShader.SetInt("patternMap3H", patternMap3 != null ? (int)(patternMap3.height * scale) : 0);
            // Part and skin colors are always sent as four floats, even when their masks are
            // missing.
            bodyPartComputeShader.SetFloats("partColor1", new float[] { partColor1.r, partColor1.g, partColor1.b, partColor1.a });
            bodyPartComputeShader.SetFloats("partColor2", new float[] { partColor2.r, partColor2.g, partColor2.b, partColor2.a });
            bodyPartComputeShader.SetFloats("partColor3", new float[] { partColor3.r, partColor3.g, partColor3.b, partColor3.a });
            bodyPartComputeShader.SetFloats("skinColor", new float[] { skinColor.r, skinColor.g, skinColor.b, skinColor.a });

            // Group counts again use integer division by 8 of the scaled size.
            bodyPartComputeShader.Dispatch(kernel, (int)(srcAlbedoMap.width * scale) / 8, (int)(srcAlbedoMap.height * scale) / 8, 1);

            RenderTexture.active = resultTexture;
            Texture2D output = new Texture2D(resultTexture.width, resultTexture.height);
            output.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
            output.Apply();
            RenderTexture.active = null;
            // The pooled RenderTexture is given back here, and the returned Texture2D is a
            // separate object owned by the caller.
            RenderTexture.ReleaseTemporary(resultTexture);

            return output;
        }

        /// <summary>
        /// Writes PNG-encoded bytes to __Output.jpg, relative to the process working directory.
        /// ReadPixels reads from the active RenderTexture, while the argument only supplies the
        /// size. So the caller must make it active first, or the pixels come from some other
        /// target.
        /// </summary>
        private static void DebugSaveImageFile(RenderTexture resultTexture)
        {
            Debug.Log("DebugSaveImageFile: " + resultTexture.width + " x " + resultTexture.height);
            // ARGB32 with no mipmaps, so EncodeToPNG receives the full-size pixels as read.
            Texture2D output = new Texture2D(resultTexture.width, resultTexture.height, TextureFormat.ARGB32, false);
            output.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
            byte[] bytes = output.EncodeToPNG();
            File.WriteAllBytes("__Output.jpg", bytes);
        }
    }
}
