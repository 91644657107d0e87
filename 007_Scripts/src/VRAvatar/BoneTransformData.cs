using System;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Local transform of one bone as synced over the network
    /// </summary>
    [Serializable]
    public class BoneTransformData
    {
        /// <summary>
        /// False for a bone the sender doesn't have. The receiver skips such entries.
        /// </summary>
        public bool isValid;
        public Vector3 position;
        public Vector3 eularAngle;
        /// <summary>
        /// One uniform scale. The default of 1 keeps a bone's size when no scale was written.
        /// </summary>
        public float scale = 1f;
    }
}
