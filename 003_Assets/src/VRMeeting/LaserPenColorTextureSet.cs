using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary> The color of one laser pen color choice and the textures of its line, start point and aim point effects. </summary>
    [Serializable]
    public class LaserPenColorTextureSet
    {
        /// <summary>
        /// Tint passed to ChangeColor together with the four textures below, one set per color
        /// index.
        /// </summary>
        public Color ColorValue = Color.white;
        public Texture2D LineVfxTexture;
        public Texture2D StartPointVfxTexture;
        public Texture2D AimPointVfxTexture;
        public Texture AimPointVfxForUiTexture;
    }
}
