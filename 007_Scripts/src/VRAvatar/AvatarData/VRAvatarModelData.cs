using System;

namespace VRAvatar.AvatarData
{
    /// <summary>
    /// Customization of a created avatar as saved on the server (json): body, face, outfit styles and colors.
    /// Colors are html strings without '#'.
    /// </summary>
    [Serializable]
    public struct VRAvatarModelData
    {
        /// <summary>
        /// Compared with (int)AvatarGender.Male; every other value counts as Female for the
        /// skeleton.
        /// </summary>
        public int gender;
        /// <summary>
        /// Counted from 1; 0 or less is not read as a preset.
        /// </summary>
        public int presetIndex;
        public float height;

        public float bodyTypeFatRate;
        public float bodyTypeMuscleRate;

        public string faceTexture;
        public string skinTone;
        public string skinColor;
        public string eyeColor;
        public string lipsColor;

        public string hairStyle;
        public string hairColor;
        public string eyebrowStyle;
        public string eyebrowColor;
        public string beardStyle;
        public string beardColor;
        public string makeupStyle;
        public string makeupColor;
        public string glassesStyle;

        public string upperBodyStyle;
        public string upperBodyColor;
        public string upperBodyPatternStyle;
        public string upperBodyColor2;
        public string upperBodyPatternStyle2;

        public string lowerBodyStyle;
        public string lowerBodyColor;
        public string lowerBodyPatternStyle;

        public string feetStyle;
        public string feetColor;
        public string feetPatternStyle;
    }
}
