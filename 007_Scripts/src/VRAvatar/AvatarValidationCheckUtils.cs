using System;
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Eye;
using ViveSR.anipal.Lip;

namespace VRAvatar
{
    /// <summary>
    /// Checks that a head mesh has the blend shapes the facial controllers drive, and logs the missing ones
    /// </summary>
    public static class AvatarValidationCheckUtils
    {
        /// <summary>
        /// Blend shapes named after the SRanipal eye and lip shapes
        /// </summary>
        public static bool CheckValidationOfBlendShapes(string[] shapeNames)
        {
            // A null list counts as empty, so every shape is reported missing. Matching ignores
            // case.
            HashSet<string> names = new HashSet<string>(shapeNames ?? new string[0], StringComparer.OrdinalIgnoreCase);
            List<string> missing = new List<string>();
            foreach (EyeShape_v2 shape in Enum.GetValues(typeof(EyeShape_v2)))
            {
                // None and Max are not checked.
                if (shape != EyeShape_v2.None && shape != EyeShape_v2.Max && !names.Contains(shape.ToString()))
                {
                    missing.Add(shape.ToString());
                }
            }
            foreach (LipShape_v2 shape in Enum.GetValues(typeof(LipShape_v2)))
            {
                if (shape != LipShape_v2.None && shape != LipShape_v2.Max && !names.Contains(shape.ToString()))
                {
                    missing.Add(shape.ToString());
                }
            }
            return Report("CheckValidationOfBlendShapes", missing);
        }

        /// <summary>
        /// Blend shapes named after the face tracking (ARKit) shapes
        /// </summary>
        public static bool CheckValidationOfBlendShapesV2(string[] shapeNames)
        {
            HashSet<string> names = new HashSet<string>(shapeNames ?? new string[0], StringComparer.OrdinalIgnoreCase);
            List<string> missing = new List<string>();
            // Every member except neutral must be present.
            foreach (FacialTrackingBlendshapeHandler.BlendshapeDef def in Enum.GetValues(typeof(FacialTrackingBlendshapeHandler.BlendshapeDef)))
            {
                if (def != FacialTrackingBlendshapeHandler.BlendshapeDef.neutral && !names.Contains(def.ToString()))
                {
                    missing.Add(def.ToString());
                }
            }
            return Report("CheckValidationOfBlendShapesV2", missing);
        }

        /// <summary>
        /// Returns true only when nothing is missing. The missing names are logged in one warning,
        /// eye shapes first, each set in enum value order.
        /// </summary>
        private static bool Report(string checkName, List<string> missing)
        {
            if (missing.Count == 0)
            {
                Debug.Log("[AvatarValidationCheckUtils::" + checkName + "] all blend shapes found");
                return true;
            }
            Debug.LogWarning("[AvatarValidationCheckUtils::" + checkName + "] missing blend shapes: " + string.Join(", ", missing));
            return false;
        }
    }
}
