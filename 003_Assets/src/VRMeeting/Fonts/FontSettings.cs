/*
 * Stores, as a ScriptableObject asset, the TextMesh Pro font asset and a set of normal and
 * underlay materials for shared text, grouped under commonText.
 */
using UnityEngine;
using TMPro;

namespace VRMeeting.Fonts
{
    public class FontSettings : ScriptableObject
    {
        /// <summary>
        /// Serializable so Unity shows and saves these fields inline in the asset; each material is
        /// assigned in the Inspector and stays null until then.
        /// </summary>
        [System.Serializable]
        public class CommonText
        {
            [Tooltip("The font asset used on text.")]
            public TMP_FontAsset defaultFontAsset;

            [Tooltip("The font material used on text.")]
            [Space]
            public Material defaultFontMaterialNormal3000;
            public Material defaultFontMaterialNormal3001;
            public Material defaultFontMaterialNormal3002;
            public Material defaultFontMaterialNormal3005;
            public Material defaultFontMaterialNormal3006;
            public Material defaultFontMaterialNormal3091;
            public Material defaultFontMaterialUnderlay3001;
            public Material defaultFontMaterialUnderlay3005;
        }

        public CommonText commonText;
    }
}
