using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRAvatar.AvatarCreator
{
    /// <summary>
    /// Helpers of the avatar creator: colors and textures of the model data, the avatar shader, and skinning of added parts
    /// </summary>
    public static class AvatarCreatorUtils
    {
        public const string AvatarShaderName = "VRAvatar/Avatar";

        /// <summary>
        /// Scale of the generated body part textures against their source maps
        /// </summary>
        public const float BodyPartTextureScale = 0.5f;

        private static Shader avatarShader;

        public static Shader AvatarShader
        {
            get
            {
                // Shader.Find returns null when the shader isn't in the build. A null result isn't
                // cached, so the lookup repeats on each access until it succeeds.
                if (avatarShader == null)
                {
                    avatarShader = Shader.Find(AvatarShaderName);
                }
                return avatarShader;
            }
        }

        /// <summary>
        /// Color of the model data: an html color with or without '#'; white when empty or invalid
        /// </summary>
        public static Color GetColor(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                return Color.white;
            }
            // TryParseHtmlString needs '#' for hex, so "FF0000" becomes "#FF0000" (red). A color
            // name such as "red" becomes "#red", fails and gives white.
            string html = colorString.StartsWith("#") ? colorString : "#" + colorString;
            Color color;
            return ColorUtility.TryParseHtmlString(html, out color) ? color : Color.white;
        }

        /// <summary>
        /// Texture of the model data, saved as base64 encoded png or jpg; null when empty or invalid
        /// </summary>
        public static Texture2D GetTexture(string textureString)
        {
            if (string.IsNullOrEmpty(textureString))
            {
                return null;
            }
            try
            {
                byte[] data = Convert.FromBase64String(textureString);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image. Data that isn't a valid image returns null.
                Texture2D texture = new Texture2D(2, 2);
                if (!texture.LoadImage(data))
                {
                    return null;
                }
                return texture;
            }
            catch (FormatException)
            {
                Debug.LogError("[AvatarCreatorUtils::GetTexture] texture data is not base64");
                return null;
            }
        }

        /// <summary>
        /// Add the mesh of another LOD beside the first one (same bones), so the other LOD object can be destroyed
        /// </summary>
        public static void MergeMeshLod(SkinnedMeshRenderer baseLod, SkinnedMeshRenderer otherLod)
        {
            if (baseLod == null || otherLod == null)
            {
                return;
            }
            // The new object gets the other LOD's local pose under the base LOD's parent. Mesh and
            // materials are shared, not copied, and the source object isn't changed.
            GameObject lodObj = new GameObject(otherLod.gameObject.name);
            lodObj.transform.SetParent(baseLod.transform.parent, false);
            lodObj.transform.localPosition = otherLod.transform.localPosition;
            lodObj.transform.localRotation = otherLod.transform.localRotation;
            lodObj.transform.localScale = otherLod.transform.localScale;

            SkinnedMeshRenderer merged = lodObj.AddComponent<SkinnedMeshRenderer>();
            merged.sharedMesh = otherLod.sharedMesh;
            merged.sharedMaterials = otherLod.sharedMaterials;
            merged.rootBone = baseLod.rootBone;
            merged.bones = RemapBones(otherLod.bones, baseLod.bones);
        }

        /// <summary>
        /// Skin the renderers of an added part to the avatar's skeleton (bones matched by name) and put them under the model root
        /// </summary>
        public static void RebindBoneToTarget(Transform modelRoot, SkinnedMeshRenderer skeletonRenderer, Transform rendererRoot)
        {
            if (rendererRoot == null || skeletonRenderer == null)
            {
                return;
            }
            // Inactive renderers are included, so parts hidden at bind time are skinned too.
            foreach (SkinnedMeshRenderer renderer in rendererRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                renderer.bones = RemapBones(renderer.bones, skeletonRenderer.bones);
                renderer.rootBone = skeletonRenderer.rootBone;
            }
            if (modelRoot != null)
            {
                // worldPositionStays is false, so the part keeps its local pose relative to the
                // model root.
                rendererRoot.SetParent(modelRoot, false);
            }
        }

        /// <summary>
        /// The result keeps the input's length and order so the mesh's bone indices stay valid. The
        /// first skeleton bone with a name wins; unmatched and null bones are kept as they are; a
        /// null input gives an empty array.
        /// </summary>
        private static Transform[] RemapBones(Transform[] bones, Transform[] skeleton)
        {
            Dictionary<string, Transform> byName = new Dictionary<string, Transform>();
            if (skeleton != null)
            {
                foreach (Transform bone in skeleton)
                {
                    if (bone != null && !byName.ContainsKey(bone.name))
                    {
                        byName.Add(bone.name, bone);
                    }
                }
            }
            if (bones == null)
            {
                return new Transform[0];
            }
            Transform[] result = new Transform[bones.Length];
            for (int i = 0; i < bones.Length; i++)
            {
                Transform target;
                result[i] = bones[i] != null && byName.TryGetValue(bones[i].name, out target) ? target : bones[i];
            }
            return result;
        }
    }
}
