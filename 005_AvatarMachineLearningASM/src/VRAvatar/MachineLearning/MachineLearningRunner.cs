using Unity.Barracuda;
using UnityEngine;

namespace VRAvatar.MachineLearning
{
    /// <summary>
    /// Estimates the elbows from the headset and the two controllers and writes them to the elbow transforms:
    /// the pose is normalized by the PoseNormalizer, the trained model predicts the elbows, and the prediction is
    /// mapped back to the user's space.
    /// </summary>
    public class MachineLearningRunner : MonoBehaviour
    {
        [SerializeField]
        private NNModel modelAsset;

        public GameObject Hmd;
        public GameObject LeftHand;
        public GameObject RightHand;
        public GameObject LeftElbow;
        public GameObject RightElbow;

        /// <summary>
        /// Divisor used for normalization. It is kept when Initialize gets a height of zero or
        /// less.
        /// </summary>
        private float height = 1.6f;
        private bool isInitialized = false;
        private PoseNormalizer poseNormalizer;
        private IWorker worker;
        /// <summary>
        /// Model input layout: headset, left hand, right hand, seven floats each, position xyz then
        /// rotation xyzw.
        /// </summary>
        private readonly float[] input = new float[21];

        public bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// Must run before FeedHmdAndHandsInput, which returns without doing anything until then. A
        /// PoseNormalizer must be on the same GameObject.
        /// </summary>
        public void Initialize(float playerHmdHeight)
        {
            if (playerHmdHeight > 0f)
            {
                height = playerHmdHeight;
            }
            poseNormalizer = GetComponent<PoseNormalizer>();
            worker = WorkerFactory.CreateWorker(ModelLoader.Load(modelAsset));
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

            float[] x = input;
            SetPose(x, 0, hmd);
            SetPose(x, 7, leftHand);
            SetPose(x, 14, rightHand);
            // After this call x points at the normalizer's own buffer, and the input field keeps
            // the raw pose. The returned yaw is needed to turn the prediction back.
            float rotationDeltaY = poseNormalizer.NormalizeWithoutElbow(ref x, height);

            float[] y;
            using (var tensor = new Tensor(1, x.Length, x))
            {
                // The clone gives y an array of its own, detached from the worker's output tensor.
                y = (float[])worker.Execute(tensor).PeekOutput().ToReadOnlyArray().Clone();
            }
            // hmd.position.y restores the height that normalization removed when isHeightInvariant
            // is set.
            poseNormalizer.UnNormalize(ref x, ref y, height, rotationDeltaY, hmd.position.y);

            // A NaN or infinite coordinate leaves that elbow where it was instead of writing a bad
            // position.
            if (LeftElbow != null && IsValidNumber(y[0]) && IsValidNumber(y[1]) && IsValidNumber(y[2]))
            {
                LeftElbow.transform.position = new Vector3(y[0], y[1], y[2]);
            }
            if (RightElbow != null && IsValidNumber(y[3]) && IsValidNumber(y[4]) && IsValidNumber(y[5]))
            {
                RightElbow.transform.position = new Vector3(y[3], y[4], y[5]);
            }
        }

        private static void SetPose(float[] x, int offset, Transform pose)
        {
            Vector3 p = pose.position;
            Quaternion r = pose.rotation;
            x[offset] = p.x;
            x[offset + 1] = p.y;
            x[offset + 2] = p.z;
            x[offset + 3] = r.x;
            x[offset + 4] = r.y;
            x[offset + 5] = r.z;
            x[offset + 6] = r.w;
        }

        private void OnDestroy()
        {
            worker?.Dispose();
        }
    }
}
