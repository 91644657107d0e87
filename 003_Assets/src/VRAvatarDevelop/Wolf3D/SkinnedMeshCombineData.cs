using UnityEngine;

namespace VRAvatarDevelop.Wolf3D
{
    /// <summary>
    /// One mesh of the combined avatar mesh and where its texture goes in the combined texture (UV scale and offset)
    /// </summary>
    public class SkinnedMeshCombineData
    {
        public SkinnedMeshRenderer Renderer { get; private set; }
        /// <summary>
        /// Values are stored as given, with no range check; RunShader packs them into one Vector4
        /// in the order scale U, scale V, translate U, translate V.
        /// </summary>
        public float TextureScaleU { get; private set; }
        public float TextureScaleV { get; private set; }
        public float TextureTranslateU { get; private set; }
        public float TextureTranslateV { get; private set; }

        public SkinnedMeshCombineData(SkinnedMeshRenderer renderer, float textureScaleU, float textureScaleV, float textureTranslateU, float textureTranslateV)
        {
            Renderer = renderer;
            TextureScaleU = textureScaleU;
            TextureScaleV = textureScaleV;
            TextureTranslateU = textureTranslateU;
            TextureTranslateV = textureTranslateV;
        }
    }
}
