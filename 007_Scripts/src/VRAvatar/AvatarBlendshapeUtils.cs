using System;
using System.Collections.Generic;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace VRAvatar
{
    /// <summary>
    /// Maps face tracking blend shapes (ARKit names) and mesh blend shape names to the SRanipal eye and lip shapes
    /// </summary>
    public static class AvatarBlendshapeUtils
    {
        /// <summary>
        /// Case is ignored. Looking in turns the left eye right and the right eye left, so In and
        /// Out swap sides between the eyes.
        /// </summary>
        private static readonly Dictionary<string, EyeShape_v2> ARKitEyeShapes = new Dictionary<string, EyeShape_v2>(StringComparer.OrdinalIgnoreCase)
        {
            { "eyeBlinkLeft", EyeShape_v2.Eye_Left_Blink },
            { "eyeWideLeft", EyeShape_v2.Eye_Left_Wide },
            { "eyeLookInLeft", EyeShape_v2.Eye_Left_Right },
            { "eyeLookOutLeft", EyeShape_v2.Eye_Left_Left },
            { "eyeLookUpLeft", EyeShape_v2.Eye_Left_Up },
            { "eyeLookDownLeft", EyeShape_v2.Eye_Left_Down },
            { "eyeSquintLeft", EyeShape_v2.Eye_Left_Squeeze },
            { "eyeBlinkRight", EyeShape_v2.Eye_Right_Blink },
            { "eyeWideRight", EyeShape_v2.Eye_Right_Wide },
            { "eyeLookOutRight", EyeShape_v2.Eye_Right_Right },
            { "eyeLookInRight", EyeShape_v2.Eye_Right_Left },
            { "eyeLookUpRight", EyeShape_v2.Eye_Right_Up },
            { "eyeLookDownRight", EyeShape_v2.Eye_Right_Down },
            { "eyeSquintRight", EyeShape_v2.Eye_Right_Squeeze },
        };

        /// <summary>
        /// Each ARKit name maps to one shape; cheekPuff sets only the right puff.
        /// </summary>
        private static readonly Dictionary<string, LipShape_v2> ARKitLipShapes = new Dictionary<string, LipShape_v2>(StringComparer.OrdinalIgnoreCase)
        {
            { "jawRight", LipShape_v2.Jaw_Right },
            { "jawLeft", LipShape_v2.Jaw_Left },
            { "jawForward", LipShape_v2.Jaw_Forward },
            { "jawOpen", LipShape_v2.Jaw_Open },
            { "mouthFunnel", LipShape_v2.Mouth_Ape_Shape },
            { "mouthPucker", LipShape_v2.Mouth_Pout },
            { "mouthRight", LipShape_v2.Mouth_Upper_Right },
            { "mouthLeft", LipShape_v2.Mouth_Upper_Left },
            { "mouthShrugUpper", LipShape_v2.Mouth_Upper_Overturn },
            { "mouthShrugLower", LipShape_v2.Mouth_Lower_Overturn },
            { "mouthSmileRight", LipShape_v2.Mouth_Smile_Right },
            { "mouthSmileLeft", LipShape_v2.Mouth_Smile_Left },
            { "mouthFrownRight", LipShape_v2.Mouth_Sad_Right },
            { "mouthFrownLeft", LipShape_v2.Mouth_Sad_Left },
            { "cheekPuff", LipShape_v2.Cheek_Puff_Right },
            { "mouthUpperUpRight", LipShape_v2.Mouth_Upper_UpRight },
            { "mouthUpperUpLeft", LipShape_v2.Mouth_Upper_UpLeft },
            { "mouthLowerDownRight", LipShape_v2.Mouth_Lower_DownRight },
            { "mouthLowerDownLeft", LipShape_v2.Mouth_Lower_DownLeft },
            { "mouthRollUpper", LipShape_v2.Mouth_Upper_Inside },
            { "mouthRollLower", LipShape_v2.Mouth_Lower_Inside },
            { "tongueOut", LipShape_v2.Tongue_LongStep1 },
        };

        public static EyeShape_v2 ARKitToEyeShape(FacialTrackingBlendshapeHandler.BlendshapeDef blendshapeDef)
        {
            EyeShape_v2 shape;
            // This relies on BlendshapeDef member names matching these keys, case ignored. Any
            // other name gives None.
            return ARKitEyeShapes.TryGetValue(blendshapeDef.ToString(), out shape) ? shape : EyeShape_v2.None;
        }

        public static LipShape_v2 ARKitToLipShape(FacialTrackingBlendshapeHandler.BlendshapeDef blendshapeDef)
        {
            LipShape_v2 shape;
            return ARKitLipShapes.TryGetValue(blendshapeDef.ToString(), out shape) ? shape : LipShape_v2.None;
        }

        /// <summary>
        /// Eye shape of a mesh blend shape named after SRanipal (Eye_Left_Blink) or ARKit (eyeBlinkLeft); a "mesh." prefix is ignored
        /// </summary>
        public static EyeShape_v2 BlendshapeNameToEyeShape(string blendshapeName)
        {
            // Everything up to the last dot is dropped, so "a.b.jawOpen" becomes "jawOpen". A
            // trailing dot leaves an empty name.
            string name = StripPrefix(blendshapeName);
            if (string.IsNullOrEmpty(name))
            {
                return EyeShape_v2.None;
            }
            EyeShape_v2 shape;
            // ARKit names are tried before SRanipal names.
            if (ARKitEyeShapes.TryGetValue(name, out shape))
            {
                return shape;
            }
            // TryParse also accepts numbers, so IsDefined rejects values with no member. Max never
            // comes back as a shape.
            if (Enum.TryParse(name, true, out shape) && shape != EyeShape_v2.Max && Enum.IsDefined(typeof(EyeShape_v2), shape))
            {
                return shape;
            }
            return EyeShape_v2.None;
        }

        /// <summary>
        /// Lip shape of a mesh blend shape named after SRanipal (Jaw_Open) or ARKit (jawOpen); a "mesh." prefix is ignored
        /// </summary>
        public static LipShape_v2 BlendshapeNameToLipShape(string blendshapeName)
        {
            string name = StripPrefix(blendshapeName);
            if (string.IsNullOrEmpty(name))
            {
                return LipShape_v2.None;
            }
            LipShape_v2 shape;
            if (ARKitLipShapes.TryGetValue(name, out shape))
            {
                return shape;
            }
            // The same rules apply as for eye shapes.
            if (Enum.TryParse(name, true, out shape) && shape != LipShape_v2.Max && Enum.IsDefined(typeof(LipShape_v2), shape))
            {
                return shape;
            }
            return LipShape_v2.None;
        }

        private static string StripPrefix(string blendshapeName)
        {
            // Null or empty input is returned unchanged, and callers map it to None.
            if (string.IsNullOrEmpty(blendshapeName))
            {
                return blendshapeName;
            }
            int dot = blendshapeName.LastIndexOf('.');
            return dot >= 0 ? blendshapeName.Substring(dot + 1) : blendshapeName;
        }
    }
}
