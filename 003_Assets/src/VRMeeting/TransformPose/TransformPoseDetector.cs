using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.TransformPose
{
    /// <summary>
    /// Put on a controller: tells which named pose (see TransformPoseData) the controller is in now,
    /// by its position relative to the head. An empty string means no pose.
    /// </summary>
    public class TransformPoseDetector : MonoBehaviour
    {
        [SerializeField]
        private TransformPoseData poseData = null;

        private List<TransformPoseData.PoseEntry> defaultPoses;

        public TransformPoseData PoseData
        {
            get { return poseData; }
            set { poseData = value; }
        }

        public string GetCurrentPose()
        {
            // Without a head there is no reference, so the answer is no pose.
            if (VRSystem.instance == null || VRSystem.instance.HmdManager == null || VRSystem.instance.HmdManager.CameraHeadObj == null)
            {
                return string.Empty;
            }

            Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // In head space, so the poses follow the head when it turns or moves.
            Vector3 positionInHeadSpace = head.InverseTransformPoint(transform.position);

            List<TransformPoseData.PoseEntry> poses = GetPoses();
            string bestPose = string.Empty;
            float bestDistance = float.MaxValue;
            for (int i = 0; i < poses.Count; ++i)
            {
                TransformPoseData.PoseEntry pose = poses[i];
                if (pose == null)
                {
                    continue;
                }
                float distance = Vector3.Distance(positionInHeadSpace, pose.positionInHeadSpace);
                // The nearest pose whose tolerance holds the point wins; on a tie the earlier
                // entry stays. Distances 0.05 (tolerance 0.12) and 0.03 (tolerance 0.02) pick the
                // first, as the second is out of its tolerance.
                if (distance <= pose.positionTolerance && distance < bestDistance)
                {
                    bestDistance = distance;
                    bestPose = pose.poseName;
                }
            }
            return bestPose;
        }

        private List<TransformPoseData.PoseEntry> GetPoses()
        {
            // A data asset with any entries fully replaces the defaults.
            if (poseData != null && poseData.poses != null && poseData.poses.Count > 0)
            {
                return poseData.poses;
            }
            // The defaults are created once, on first use, and reused after that.
            if (defaultPoses == null)
            {
                defaultPoses = TransformPoseData.CreateDefaultPoses();
            }
            return defaultPoses;
        }
    }
}
