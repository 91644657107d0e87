using UnityEngine;

namespace VRAvatar.MachineLearning
{
    /// <summary>
    /// Estimates the elbows from the headset and the two controllers and writes them to the elbow transforms.
    /// Without an inference model the elbows are solved from the body proportions of the user's height.
    /// </summary>
    public class MachineLearningRunner : MonoBehaviour
    {
        // Body proportions relative to the height (headset height of the standing user)
        private const float NeckDropRatio = 0.12f;
        private const float ShoulderHalfWidthRatio = 0.11f;
        private const float UpperArmRatio = 0.17f;
        private const float ForearmRatio = 0.16f;

        public GameObject Hmd;
        public GameObject LeftHand;
        public GameObject RightHand;
        public GameObject LeftElbow;
        public GameObject RightElbow;

        private float height = 1.6f;
        private bool isInitialized = false;

        public bool IsInitialized { get { return isInitialized; } }

        public void Initialize(float playerHmdHeight)
        {
            if (playerHmdHeight > 0f)
            {
                height = playerHmdHeight;
            }
            isInitialized = true;
        }

        public bool IsValidNumber(float value)
        {
            return !float.IsNaN(value) && !float.IsInfinity(value);
        }

        /// <summary>
        /// Take the current headset and controller poses and update the elbows
        /// </summary>
        public void FeedHmdAndHandsInput(Transform hmd, Transform leftHand, Transform rightHand)
        {
            if (!isInitialized || hmd == null || leftHand == null || rightHand == null)
            {
                return;
            }
            if (Hmd != null)
            {
                Hmd.transform.SetPositionAndRotation(hmd.position, hmd.rotation);
            }
            if (LeftHand != null)
            {
                LeftHand.transform.SetPositionAndRotation(leftHand.position, leftHand.rotation);
            }
            if (RightHand != null)
            {
                RightHand.transform.SetPositionAndRotation(rightHand.position, rightHand.rotation);
            }

            Vector3 forward = hmd.forward;
            forward.y = 0f;
            if (forward.sqrMagnitude < 1e-6f)
            {
                forward = Vector3.forward;
            }
            forward.Normalize();
            Vector3 right = Vector3.Cross(Vector3.up, forward);
            Vector3 neck = hmd.position + Vector3.down * (height * NeckDropRatio);

            if (LeftElbow != null)
            {
                Vector3 shoulder = neck - right * (height * ShoulderHalfWidthRatio);
                LeftElbow.transform.position = SolveElbow(shoulder, leftHand.position, -right);
            }
            if (RightElbow != null)
            {
                Vector3 shoulder = neck + right * (height * ShoulderHalfWidthRatio);
                RightElbow.transform.position = SolveElbow(shoulder, rightHand.position, right);
            }
        }

        /// <summary>
        /// Elbow of a two bone arm from shoulder to hand, bent down and out to the side
        /// </summary>
        private Vector3 SolveElbow(Vector3 shoulder, Vector3 hand, Vector3 outward)
        {
            float upper = height * UpperArmRatio;
            float lower = height * ForearmRatio;
            Vector3 toHand = hand - shoulder;
            float distance = Mathf.Clamp(toHand.magnitude, 1e-4f, upper + lower - 1e-4f);
            Vector3 dir = toHand.sqrMagnitude > 1e-8f ? toHand.normalized : Vector3.down;

            // distance along the arm to the point below the elbow, and the elbow's offset from that line
            float along = (upper * upper - lower * lower + distance * distance) / (2f * distance);
            float offset = Mathf.Sqrt(Mathf.Max(0f, upper * upper - along * along));

            Vector3 bend = Vector3.ProjectOnPlane(Vector3.down + outward * 0.5f, dir);
            if (bend.sqrMagnitude < 1e-8f)
            {
                bend = Vector3.ProjectOnPlane(outward, dir);
            }
            return shoulder + dir * along + bend.normalized * offset;
        }
    }
}
