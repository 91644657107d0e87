using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.TransformPose
{
    /// <summary>
    /// Named poses of a tracked object (a controller) relative to the head: the position in head space
    /// and how far from it the object may be to count as being in the pose.
    /// </summary>
    [CreateAssetMenu(fileName = "TransformPoseData", menuName = "VRMeeting/TransformPoseData")]
    public class TransformPoseData : ScriptableObject
    {
        [Serializable]
        public class PoseEntry
        {
            public string poseName = "";
            public Vector3 positionInHeadSpace = Vector3.zero;
            /// <summary>
            /// The radius around positionInHeadSpace, in the head's local space, within which the
            /// pose counts.
            /// </summary>
            public float positionTolerance = 0.15f;
        }

        /// <summary>
        /// An empty list makes the detector use CreateDefaultPoses.
        /// </summary>
        public List<PoseEntry> poses = new List<PoseEntry>();

        /// <summary> The poses used when no data is set: holding the controller at the mouth like a microphone. </summary>
        public static List<PoseEntry> CreateDefaultPoses()
        {
            // A new list on each call, so one caller's changes do not reach another. MicPose: 0.1
            // below and 0.08 in front of the head, within 0.12.
            return new List<PoseEntry>
            {
                new PoseEntry { poseName = "MicPose", positionInHeadSpace = new Vector3(0f, -0.1f, 0.08f), positionTolerance = 0.12f },
            };
        }
    }
}
