using System;
using UnityEngine;

namespace VRAvatarDevelop.Calibration
{
    /// <summary>
    /// Measured bone lengths of an avatar at several scales, ordered by head height; a user's height is fitted between two of them
    /// </summary>
    [CreateAssetMenu(fileName = "AvatarCalibrationData", menuName = "VRAvatar/Avatar Calibration Data")]
    public class AvatarCalibrationData : ScriptableObject
    {
        [Serializable]
        public class BoneData
        {
            /// <summary>
            /// The scale at which the lengths below were measured.
            /// </summary>
            public Vector3 AvatarScale = Vector3.one;
            /// <summary>
            /// The height that a user's height is compared with when picking the two entries to fit
            /// between.
            /// </summary>
            public float HeadBoneHeight;
            public float HipsToSpineLength;
            public float SpineLength;
            public float ChestLength;
            public float UpperChestLength;
            public float ShoulderLength;
            public float UpperArmLength;
            public float LowerArmLength1;
            public float LowerArmLength2;
            public float UpperLegLength;
            public float LowerLegLength;
        }

        public BoneData[] BoneDataList = new BoneData[0];
    }
}
