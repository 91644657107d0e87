using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary> A tracked hand whose pose and detection the hand tracking device sets each frame. </summary>
    public class HandTrackingHandManager : IHandTrackingHandManager
    {
        bool isHandDetected = false;
        Vector3 previousPosition;
        Vector3 currentPosition;
        Quaternion currentRotation = Quaternion.identity;
        bool hasFingersPosition = false;

        public override bool IsHandDetected => isHandDetected;

        /// <summary>
        /// The hand stays hidden until UpdateHand sees a detected pose.
        /// </summary>
        void Awake()
        {
            handObj = new GameObject("Hand");
            handObj.transform.SetParent(transform, false);
            handRayObj = new GameObject("HandRay");
            handRayObj.transform.SetParent(transform, false);
            handObj.SetActive(false);
        }

        /// <summary> Sets the hand's detection and pose, as the device reports them. </summary>
        public void SetHandPose(bool detected, Vector3 position, Quaternion rotation)
        {
            isHandDetected = detected;
            currentPosition = position;
            currentRotation = rotation;
        }

        /// <summary> Sets the joints' world positions, as the device reports them. </summary>
        public void SetFingersPosition(Vector3[] positions)
        {
            hasFingersPosition = positions != null;
            if (positions == null)
            {
                return;
            }
            // Copies only as many joints as both arrays hold; extra reported joints are dropped,
            // and missing ones keep their old position.
            for (int i = 0; i < fingersPosition.Length && i < positions.Length; ++i)
            {
                fingersPosition[i] = positions[i];
            }
        }

        public override bool IsHandMotionNone()
        {
            // Vector3 == is approximate, so jitter under about 1e-5 counts as no motion.
            return !isHandDetected || currentPosition == previousPosition;
        }

        public override void UpdateHand()
        {
            // Saved before the move, so IsHandMotionNone compares the device pose with the pose
            // last applied.
            previousPosition = handObj.transform.localPosition;
            handObj.SetActive(isHandDetected);
            if (!isHandDetected)
            {
                return;
            }
            handObj.transform.localPosition = currentPosition;
            handObj.transform.localRotation = currentRotation;
            handRayObj.transform.localPosition = currentPosition;
            handRayObj.transform.localRotation = currentRotation;
            if (!hasFingersPosition)
            {
                // no joint data from the device: all joints at the hand
                for (int i = 0; i < fingersPosition.Length; ++i)
                {
                    // World position, matching the world positions SetFingersPosition takes.
                    fingersPosition[i] = handObj.transform.position;
                }
            }
        }
    }
}
