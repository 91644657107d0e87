/*
 * Merges an avatar's upper body, lower body, hand and foot textures into one square texture on the
 * GPU and assigns it to a material slot chosen by the texture type. CombineTexture loads the
 * compute shader from Resources once and calls RunShader. RunShader sizes a random-write render
 * texture and binds, for each part, its texture, size and UV scale and offset, plus roughness and
 * metallic for specular maps. It then dispatches the kernel. The result is read back into a new
 * Texture2D, kept in the matching property and set on the material. Every input array is indexed
 * upper body, lower body, hand, foot.
 */
using System.IO;
using UnityEngine;

namespace VRAvatarDevelop.Wolf3D
{
    public class Wolf3DTextureCombinerComputeShader
    {
        /// <summary>
        /// Each property holds the texture from the latest call of its type; ShirtMaskMap is filled
        /// by the AdditionalMask type.
        /// </summary>
        public Texture2D AlbedoMap { get; private set; }
        public Texture2D NormalMap { get; private set; }
        public Texture2D SpecularMap { get; private set; }
        public Texture2D SkinMaskMap { get; private set; }
        public Texture2D ShirtMaskMap { get; private set; }

        /// <summary>
        /// Loaded on the first CombineTexture call and reused by later calls on the same instance.
        /// </summary>
        private ComputeShader combineShader;

        public void CombineTexture(
            SkinnedMeshCombineData[] skinnedMeshDataList,
            Texture2D[] abedoTextures,
            float[] roughnessValues,
            float[] metallicValues,
            Material targetMaterial,
            TextureType textureType)
        {
            if (combineShader == null)
                combineShader = Resources.Load<ComputeShader>("Wolf3DTextureCombine");

            var start = Time.realtimeSinceStartup;

            RunShader(
                skinnedMeshDataList,
                abedoTextures,
                roughnessValues,
                metallicValues,
                targetMaterial,
                textureType);

            var end = Time.realtimeSinceStartup;
        }

        private void RunShader(
            SkinnedMeshCombineData[] skinnedMeshDataList,
            Texture2D[] abedoTextures,
            float[] roughnessValues,
            float[] metallicValues,
            Material resultMaterial,
            TextureType textureType)
        {
            // Albedo uses 2048, normal and specular maps 1024, and every other type, SkinMask
            // included, 512.
            var resolution = 1024;
            switch (textureType)
            {
                case TextureType.AlbedoMap:
                    resolution = 2048;
                    break;
                case TextureType.NormalMap:
                case TextureType.SpecularMap:
                    resolution = 1024;
                    break;
                case TextureType.AdditionalMask:
                default:
                    resolution = 512;
                    break;
            }

            // A pooled texture may already exist on the GPU, and enableRandomWrite takes effect
            // only when the texture is created, so it is released, flagged and created again
            // before the kernel writes to it.
            var resultTexture =
                RenderTexture.GetTemporary(resolution, resolution, 0, RenderTextureFormat.ARGB32);
            resultTexture.Release();
            resultTexture.enableRandomWrite = true;
            resultTexture.Create();
            var kernelIndex = combineShader.FindKernel("CSMain");

            combineShader.SetTexture(kernelIndex, "result", resultTexture);
            combineShader.SetInt("resultSize", resolution);

            // Bound in place of a missing part texture so every texture slot of the kernel is set;
            // that part's width and height are then passed as 0.
            var blankTexture2D = new Texture2D(1, 1);


            {
                // Each block needs its index to exist in skinnedMeshDataList and abedoTextures.
                // The UV vector packs scale U, scale V, translate U and translate V.
                var upperBodyUvTransform = skinnedMeshDataList[0];
                var upperBodyTexture = abedoTextures[0];
                combineShader.SetTexture(kernelIndex, "upperBodyTexture",
                    upperBodyTexture != null ? upperBodyTexture : blankTexture2D);
                combineShader.SetInt("upperBodyTextureW", upperBodyTexture != null ? upperBodyTexture.width : 0);
                combineShader.SetInt("upperBodyTextureH", upperBodyTexture != null ? upperBodyTexture.height : 0);
                combineShader.SetVector("upperBodyUvTransform",
                    new Vector4(upperBodyUvTransform.TextureScaleU, upperBodyUvTransform.TextureScaleV,
                        upperBodyUvTransform.TextureTranslateU, upperBodyUvTransform.TextureTranslateV));
                // The roughness and metallic arrays are indexed only for SpecularMap; other types
                // pass 1 without reading the arrays, so they may then be shorter or null.
                combineShader.SetFloat("upperBodyRoughness",
                    textureType == TextureType.SpecularMap ? roughnessValues[0] : 1);
                combineShader.SetFloat("upperBodyMetallic",
                    textureType == TextureType.SpecularMap ? metallicValues[0] : 1);
            }

            {
                var lowerBodyUvTransform = skinnedMeshDataList[1];
                var lowerBodyTexture = abedoTextures[1];
                combineShader.SetTexture(kernelIndex, "lowerBodyTexture",
                    lowerBodyTexture != null ? lowerBodyTexture : blankTexture2D);
                combineShader.SetInt("lowerBodyTextureW", lowerBodyTexture != null ? lowerBodyTexture.width : 0);
                combineShader.SetInt("lowerBodyTextureH", lowerBodyTexture != null ? lowerBodyTexture.height : 0);
                combineShader.SetVector("lowerBodyUvTransform",
                    new Vector4(lowerBodyUvTransform.TextureScaleU, lowerBodyUvTransform.TextureScaleV,
                        lowerBodyUvTransform.TextureTranslateU, lowerBodyUvTransform.TextureTranslateV));
                combineShader.SetFloat("lowerBodyRoughness",
                    textureType == TextureType.SpecularMap ? roughnessValues[1] : 1);
                combineShader.SetFloat("lowerBodyMetallic",
                    textureType == TextureType.SpecularMap ? metallicValues[1] : 1);
            }

            {
                var handUvTransform = skinnedMeshDataList[2];
                var handTexture = abedoTextures[2];
                combineShader.SetTexture(kernelIndex, "handTexture", handTexture != null ? handTexture : blankTexture2D);
                combineShader.SetInt("handTextureW", handTexture != null ? handTexture.width : 0);
                combineShader.SetInt("handTextureH", handTexture != null ? handTexture.height : 0);
                combineShader.SetVector("handUvTransform",
                    new Vector4(handUvTransform.TextureScaleU, handUvTransform.TextureScaleV,
                        handUvTransform.TextureTranslateU, handUvTransform.TextureTranslateV));
                combineShader.SetFloat("handRoughness", textureType == TextureType.SpecularMap ? roughnessValues[2] : 1);
                combineShader.SetFloat("handMetallic", textureType == TextureType.SpecularMap ? metallicValues[2] : 1);
            }

            {
                var footUvTransform = skinnedMeshDataList[3];
                var footTexture = abedoTextures[3];
                combineShader.SetTexture(kernelIndex, "footTexture", footTexture != null ? footTexture : blankTexture2D);
                combineShader.SetInt("footTextureW", footTexture != null ? footTexture.width : 0);
                combineShader.SetInt("footTextureH", footTexture != null ? footTexture.height : 0);
                combineShader.SetVector("footUvTransform",
                    new Vector4(footUvTransform.TextureScaleU, footUvTransform.TextureScaleV,
                        footUvTransform.TextureTranslateU, footUvTransform.TextureTranslateV));
                combineShader.SetFloat("footRoughness", textureType == TextureType.SpecularMap ? roughnessValues[3] : 1);
                combineShader.SetFloat("footMetallic", textureType == TextureType.SpecularMap ? metallicValues[3] : 1);
            }

            // The number of groups per axis is resolution divided by 32, for example 64 for 2048
            // and 16 for 512.
            combineShader.Dispatch(kernelIndex, resolution / 32, resolution / 32, 1);

            // ReadPixels copies from the active render texture, so the result must be made active
            // first; Apply then uploads the copied pixels.
            RenderTexture.active = resultTexture;
            switch (textureType)
            {
                case TextureType.AlbedoMap:
                    // Each case allocates a new Texture2D at the render texture's size in the
                    // default format and replaces the stored property.
                    var mainTexture = new Texture2D(resultTexture.width, resultTexture.height);
                    mainTexture.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
                    mainTexture.Apply();
                    AlbedoMap = mainTexture;
                    resultMaterial.SetTexture("_MainTex", AlbedoMap);
                    break;
                case TextureType.SpecularMap:
                    var specularMap = new Texture2D(resultTexture.width, resultTexture.height);
                    specularMap.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
                    specularMap.Apply();
                    SpecularMap = specularMap;
                    resultMaterial.SetTexture("_SpecularTex", SpecularMap);
                    // The per-part roughness and metallic values went to the kernel; the
                    // material's own _Metallic and _Roughness floats are set to 1.
                    resultMaterial.SetFloat("_Metallic", 1);
                    resultMaterial.SetFloat("_Roughness", 1);
                    break;
                case TextureType.NormalMap:
                    var normalMap = new Texture2D(resultTexture.width, resultTexture.height);
                    normalMap.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
                    normalMap.Apply();
                    NormalMap = normalMap;
                    resultMaterial.SetTexture("_BumpMap", NormalMap);
                    break;
                case TextureType.SkinMask:
                    var skinMask = new Texture2D(resultTexture.width, resultTexture.height);
                    skinMask.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
                    skinMask.Apply();
                    SkinMaskMap = skinMask;
                    resultMaterial.SetTexture("_maskSkin", SkinMaskMap);
                    break;
                case TextureType.AdditionalMask:
                    var shirtMask = new Texture2D(resultTexture.width, resultTexture.height);
                    shirtMask.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
                    shirtMask.Apply();
                    ShirtMaskMap = shirtMask;
                    resultMaterial.SetTexture("_maskAdditional", ShirtMaskMap);
                    break;
            }

            // The active target is cleared before the texture is returned to the pool, so later
            // reads do not point at a released texture.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(resultTexture);
            resultTexture = null;
        }

        /// <summary>
        /// Reads from whatever render texture is active, not from the argument, so it captures the
        /// result only while that texture is still active. Files are written to paths relative to
        /// the working directory.
        /// </summary>
        private void DebugSaveImageFile(TextureType textureType, RenderTexture resultTexture)
        {
            var texture2D =
                new Texture2D(resultTexture.width, resultTexture.height, TextureFormat.ARGB32, false);
            texture2D.ReadPixels(new Rect(0, 0, resultTexture.width,
                resultTexture.height), 0, 0);
            switch (textureType)
            {
                case TextureType.AlbedoMap:
                    File.WriteAllBytes("Wolf3D_AlbedoMap.png", texture2D.EncodeToPNG());
                    break;
                case TextureType.SpecularMap:
                    File.WriteAllBytes("Wolf3D_SpeculayMap.png", texture2D.EncodeToPNG());
                    break;
                case TextureType.NormalMap:
                    File.WriteAllBytes("Wolf3D_NormalMap.jpg", texture2D.EncodeToPNG());
                    break;
                case TextureType.SkinMask:
                    File.WriteAllBytes("Wolf3D_SkinMask.jpg", texture2D.EncodeToPNG());
                    break;
                case TextureType.AdditionalMask:
                    File.WriteAllBytes("Wolf3D_AdditionalMask.jpg", texture2D.EncodeToPNG());
                    break;
            }
        }
    }
}
