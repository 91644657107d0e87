/*
 * Converts a tracked headset-and-hands pose, optionally with elbows, into a frame that does not
 * depend on body height or heading, and converts it back. Each call copies the flat float arrays
 * into five proxy GameObjects and scales every joint's offset from the headset by a ratio. It can
 * shift the pose so the headset sits at y = 0, then turns the pose about the headset with Unity
 * transform calls so the headset yaw becomes zero. SetXArray and SetYArray read the proxies back
 * into shared buffers. Normalize returns the yaw it removed, which the UnNormalize methods take
 * back as rotationDeltaY along with the same height.
 */
using UnityEngine;

namespace VRAvatar.MachineLearning
{
    /// <summary>
    /// Array x holds 21 floats: headset position in 0-2 and quaternion (x, y, z, w) in 3-6, left
    /// hand in 7-9 and 10-13, right hand in 14-16 and 17-20. Array y holds 6 floats: left elbow
    /// position in 0-2 and right elbow position in 3-5. Shorter arrays throw
    /// IndexOutOfRangeException.
    /// </summary>
    public class PoseNormalizer : MonoBehaviour {

        [SerializeField]                private GameObject normalizedHmd;
        [SerializeField]                private GameObject normalizedLeftHand;
        [SerializeField]                private GameObject normalizedRightHand;
        /// <summary>
        /// When true, Normalize moves the whole pose down by the scaled headset height so the
        /// headset ends at y = 0. The UnNormalize methods instead lift the pose by the caller's
        /// currentHmdY.
        /// </summary>
        [HideInInspector]               public bool isHeightInvariant = true;

        [SerializeField]                private GameObject normalizedLeftElbow;
        [SerializeField]                private GameObject normalizedRightElbow;

        /// <summary>
        /// Each proxy property returns the object set in the inspector. If none is set, or it has
        /// been destroyed (Unity's null check), it creates an empty root GameObject on first use,
        /// so NormalizeWithoutElbow never creates the elbow proxies.
        /// </summary>
        private GameObject NormalizedHmd
        {
            get
            {
                if (normalizedHmd == null)
                {
                    normalizedHmd = new GameObject("Hmd");
                }
                return normalizedHmd;
            }
        }

        private GameObject NormalizedLeftHand
        {
            get
            {
                if (normalizedLeftHand == null)
                {
                    normalizedLeftHand = new GameObject("leftH");
                }
                return normalizedLeftHand;
            }
        }

        private GameObject NormalizedRightHand
        {
            get
            {
                if (normalizedRightHand == null)
                {
                    normalizedRightHand = new GameObject("rightH");
                }
                return normalizedRightHand;
            }
        }

        private GameObject NormalizedLeftElbow
        {
            get
            {
                if (normalizedLeftElbow == null)
                {
                    normalizedLeftElbow = new GameObject("leftE");
                }
                return normalizedLeftElbow;
            }
        }

        private GameObject NormalizedRightElbow
        {
            get
            {
                if (normalizedRightElbow == null)
                {
                    normalizedRightElbow = new GameObject("rightE");
                }
                return normalizedRightElbow;
            }
        }

        /// <summary>
        /// Output buffers reused by every call. The arrays handed back through ref are these same
        /// objects, so a caller that keeps an earlier result will see it overwritten by the next
        /// call.
        /// </summary>
        float[] tempXArray = new float[21];
        float[] tempYArray = new float[6];

        /// <summary>
        /// The head is scaled after the joints because ComputeScaledJoint measures each offset from
        /// the unscaled head. Scaling H first would measure from the wrong point and apply the
        /// height ratio to the head twice.
        /// </summary>
        private void ScaleLeftHandSideByRatio(float ratio, ref Vector3 H, ref Vector3 L1, ref Vector3 L2)
        {
            ComputeScaledJoint(ratio, H, ref L1);
            ComputeScaledJoint(ratio, H, ref L2);
            H = new Vector3(H.x, H.y * ratio, H.z);
        }

        private void ScaleLeftHandSideByRatioWithoutElbow(float ratio, ref Vector3 H, ref Vector3 L2)
        {
            ComputeScaledJoint(ratio, H, ref L2);
            H = new Vector3(H.x, H.y * ratio, H.z);
        }

        /// <summary>
        /// All four joints go through the same step, so the order in which callers pass them does
        /// not change the result.
        /// </summary>
        private void ScalePoseByRatio(float ratio, ref Vector3 H, ref Vector3 L1, ref Vector3 L2, ref Vector3 R1, ref Vector3 R2)
        {
            ComputeScaledJoint(ratio, H, ref L1);
            ComputeScaledJoint(ratio, H, ref L2);
            ComputeScaledJoint(ratio, H, ref R1);
            ComputeScaledJoint(ratio, H, ref R2);
            H = new Vector3(H.x, H.y * ratio, H.z);
        }

        private void ScalePoseByRatioWithoutElbow(float ratio, ref Vector3 H, ref Vector3 L2, ref Vector3 R2)
        {
            ComputeScaledJoint(ratio, H, ref L2);
            ComputeScaledJoint(ratio, H, ref R2);
            H = new Vector3(H.x, H.y * ratio, H.z);
        }

        /// <summary>
        /// Rebuilds the joint as the head with its y scaled, plus the original head-to-joint offset
        /// scaled by ratio. Example: H = (0, 1.8, 0), Joint = (0.3, 1.2, 0), ratio = 1/1.8. The
        /// offset (0.3, -0.6, 0) becomes (0.167, -0.333, 0) on the new head (0, 1, 0), which gives
        /// (0.167, 0.667, 0).
        /// </summary>
        private void ComputeScaledJoint(float ratio, Vector3 H, ref Vector3 Joint)
        {
            Vector3 deltaLH = Joint - H;
            // A joint lying exactly on the head has a zero offset; normalized then returns zero,
            // so the joint lands on the scaled head.
            Vector3 directionLH = deltaLH.normalized;
            float distanceLH = Vector3.Distance(Joint, H);
            // H is a by-value copy here, so this line changes only the anchor used below; the
            // caller's head is scaled separately.
            H = new Vector3(H.x, H.y * ratio, H.z);
            Joint = H + (distanceLH * ratio * directionLH);
        }

        /// <summary>
        /// Elbow-free form of Normalize that reads and writes only x. Its return value is the
        /// removed headset yaw in degrees.
        /// </summary>
        public float NormalizeWithoutElbow(ref float[] x, float height)
        {
            Vector3 H = new Vector3(x[0], x[1], x[2]);
            Vector3 L2 = new Vector3(x[7], x[8], x[9]);
            Vector3 R2 = new Vector3(x[14], x[15], x[16]);
            // Dividing by height makes the result height-independent. A height of 0 gives an
            // infinite ratio.
            ScalePoseByRatioWithoutElbow(1.0f / height, ref H, ref L2, ref R2);

            NormalizedHmd.transform.position = H;
            NormalizedHmd.transform.rotation = new Quaternion(x[3], x[4], x[5], x[6]);

            NormalizedLeftHand.transform.position = L2;
            NormalizedLeftHand.transform.rotation = new Quaternion(x[10], x[11], x[12], x[13]);

            NormalizedRightHand.transform.position = R2;
            NormalizedRightHand.transform.rotation = new Quaternion(x[17], x[18], x[19], x[20]);

            // The scaled head height is subtracted from every proxy, so the relative pose is kept
            // and the headset ends at y = 0.
            if (isHeightInvariant)
            {
                float hmdY = H.y;
                NormalizedHmd.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedLeftHand.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedRightHand.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
            }

            // Reading the field directly works here because the NormalizedHmd property has already
            // created the object above. eulerAngles.y lies in [0, 360).
            float changeInYaw = normalizedHmd.transform.rotation.eulerAngles.y;
            // Keeps the headset's pitch and roll and sets its yaw to zero.
            NormalizedHmd.transform.rotation = Quaternion.Euler(new Vector3(normalizedHmd.transform.rotation.eulerAngles.x, 0, normalizedHmd.transform.rotation.eulerAngles.z));
            // RotateAround moves each hand around the headset position about world up and also
            // turns the hand's rotation. This puts both hand positions and hand orientations into
            // the headset's yaw-free frame.
            NormalizedLeftHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);
            NormalizedRightHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);

            // After this call, x refers to tempXArray, not to the caller's original array.
            SetXArray(ref x);
            return changeInYaw;
        }

        /// <summary>
        /// Normalizes headset and hands from x and both elbows from y in the same way as
        /// NormalizeWithoutElbow. Elbows are scaled, shifted and turned about the headset along
        /// with the hands.
        /// </summary>
        public float Normalize(ref float[] x, ref float[] y, float height)
        {
            Vector3 H = new Vector3(x[0], x[1], x[2]);
            Vector3 L1 = new Vector3(x[7], x[8], x[9]);
            Vector3 R1 = new Vector3(x[14], x[15], x[16]);

            Vector3 L2 = new Vector3(y[0], y[1], y[2]);
            Vector3 R2 = new Vector3(y[3], y[4], y[5]);

            // Arguments are passed as H, L2, L1, R2, R1. Each joint is scaled independently, so
            // this gives the same result as the declared order.
            ScalePoseByRatio(1.0f / height, ref H, ref L2, ref L1, ref R2, ref R1);

            NormalizedHmd.transform.position = H;
            NormalizedHmd.transform.rotation = new Quaternion(x[3], x[4], x[5], x[6]);

            NormalizedLeftHand.transform.position = L1;
            NormalizedLeftHand.transform.rotation = new Quaternion(x[10], x[11], x[12], x[13]);

            NormalizedRightHand.transform.position = R1;
            NormalizedRightHand.transform.rotation = new Quaternion(x[17], x[18], x[19], x[20]);

            NormalizedLeftElbow.transform.position = L2;
            NormalizedRightElbow.transform.position = R2;

            if (isHeightInvariant)
            {
                float hmdY = H.y;
                NormalizedHmd.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedLeftHand.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedRightHand.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedLeftElbow.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
                NormalizedRightElbow.transform.Translate(0.0f, -hmdY, 0.0f, Space.World);
            }

            float changeInYaw = normalizedHmd.transform.rotation.eulerAngles.y;
            NormalizedHmd.transform.rotation = Quaternion.Euler(new Vector3(normalizedHmd.transform.rotation.eulerAngles.x, 0, normalizedHmd.transform.rotation.eulerAngles.z));
            NormalizedLeftHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);
            NormalizedRightHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);
            NormalizedLeftElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);
            NormalizedRightElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, -changeInYaw);
            // The y layout stores no elbow rotation. The rotation that RotateAround gave the elbow
            // proxies is reset so it does not build up across calls.
            NormalizedLeftElbow.transform.rotation = Quaternion.identity;
            NormalizedRightElbow.transform.rotation = Quaternion.identity;

            SetXArray(ref x);
            SetYArray(ref y);
            return changeInYaw;
        }

        /// <summary>
        /// Maps a normalized pose back to world space by multiplying offsets by height, lifting by
        /// currentHmdY and turning by rotationDeltaY. Example in height-invariant mode: H = (0, 0,
        /// 0), L1 = (0.167, -0.333, 0), height 1.8, currentHmdY 1.7. Scaling gives L1 = (0.3, -0.6,
        /// 0), and the lift gives H = (0, 1.7, 0) and L1 = (0.3, 1.1, 0).
        /// </summary>
        public void UnNormalize(ref float[] x, ref float[] y, float height, float rotationDeltaY, float currentHmdY)
        {
            Vector3 H = new Vector3(x[0], x[1], x[2]);
            Vector3 L1 = new Vector3(x[7], x[8], x[9]);
            Vector3 R1 = new Vector3(x[14], x[15], x[16]);

            Vector3 L2 = new Vector3(y[0], y[1], y[2]);
            Vector3 R2 = new Vector3(y[3], y[4], y[5]);

            // Scaling runs before the lift. A headset at y = 0 stays at 0 when scaled, so only
            // joint offsets grow and the lift then places the whole pose at currentHmdY.
            ScalePoseByRatio(height, ref H, ref L2, ref L1, ref R2, ref R1);
        
            NormalizedHmd.transform.position = H;
            NormalizedHmd.transform.rotation = new Quaternion(x[3], x[4], x[5], x[6]);

            NormalizedLeftHand.transform.position = L1;
            NormalizedLeftHand.transform.rotation = new Quaternion(x[10], x[11], x[12], x[13]);

            NormalizedRightHand.transform.position = R1;
            NormalizedRightHand.transform.rotation = new Quaternion(x[17], x[18], x[19], x[20]);

            NormalizedLeftElbow.transform.position = L2;
            NormalizedRightElbow.transform.position = R2;

            // The lift uses the caller's currentHmdY, not the height that Normalize subtracted.
            if (isHeightInvariant)
            {
                NormalizedHmd.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftHand.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedRightHand.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftElbow.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedRightElbow.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
            }

            // The headset yaw is set to rotationDeltaY outright and not added. Any yaw left in
            // x[3..6] is discarded, and a pose from Normalize has yaw zero.
            NormalizedHmd.transform.rotation = Quaternion.Euler(new Vector3(normalizedHmd.transform.rotation.eulerAngles.x, rotationDeltaY, normalizedHmd.transform.rotation.eulerAngles.z));
            // Adding rotationDeltaY about world up undoes the minus-yaw turn that Normalize
            // applied to hands and elbows.
            NormalizedLeftHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedRightHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedRightElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.rotation = Quaternion.identity;
            NormalizedRightElbow.transform.rotation = Quaternion.identity;

            SetXArray(ref x);
            SetYArray(ref y);
        }
        /// <summary>
        /// Left-side version that reads the headset and left hand from x, which it never writes. It
        /// reads the left elbow from the Transform's position and writes the world-space result
        /// back to y.position.
        /// </summary>
        public void UnNormalizeTransform(float[] x, Transform y, float height, float rotationDeltaY, float currentHmdY)
        {
            Vector3 H = new Vector3(x[0], x[1], x[2]);
            Vector3 L1 = new Vector3(x[7], x[8], x[9]);
            Vector3 L2 = y.position;
            // The elbow position goes into the parameter named L1 and the hand into L2. Both are
            // scaled the same way, so their order does not change the result.
            ScaleLeftHandSideByRatio(height, ref H, ref L2, ref L1);

            NormalizedHmd.transform.position = H;
            NormalizedHmd.transform.rotation = new Quaternion(x[3], x[4], x[5], x[6]);

            NormalizedLeftHand.transform.position = L1;
            NormalizedLeftHand.transform.rotation = new Quaternion(x[10], x[11], x[12], x[13]);

            NormalizedLeftElbow.transform.position = L2;

            if (isHeightInvariant)
            {
                NormalizedHmd.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftHand.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftElbow.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
            }

            NormalizedHmd.transform.rotation = Quaternion.Euler(new Vector3(normalizedHmd.transform.rotation.eulerAngles.x, rotationDeltaY, normalizedHmd.transform.rotation.eulerAngles.z));
            NormalizedLeftHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.rotation = Quaternion.identity;
            // Only the elbow leaves this method; the headset and left-hand proxies are changed but
            // not copied out.
            y.position = new Vector3(NormalizedLeftElbow.transform.position.x, NormalizedLeftElbow.transform.position.y, NormalizedLeftElbow.transform.position.z);
        }

        /// <summary>
        /// Un-normalizes only the headset, left hand and left elbow. The right-hand and right-elbow
        /// proxies are not set here, so SetXArray and SetYArray copy whatever pose they last held
        /// into x[14..20] and y[3..5].
        /// </summary>
        public void UnNormalizeLeftHandSide(ref float[] x, ref float[] y, float height, float rotationDeltaY, float currentHmdY)
        {
            Vector3 H = new Vector3(x[0], x[1], x[2]);
            Vector3 L1 = new Vector3(x[7], x[8], x[9]);
            Vector3 L2 = new Vector3(y[0], y[1], y[2]);

            ScaleLeftHandSideByRatio(height, ref H, ref L2, ref L1);

            NormalizedHmd.transform.position = H;
            NormalizedHmd.transform.rotation = new Quaternion(x[3], x[4], x[5], x[6]);

            NormalizedLeftHand.transform.position = L1;
            NormalizedLeftHand.transform.rotation = new Quaternion(x[10], x[11], x[12], x[13]);

            NormalizedLeftElbow.transform.position = L2;

            if (isHeightInvariant)
            {
                NormalizedHmd.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftHand.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
                NormalizedLeftElbow.transform.Translate(0.0f, currentHmdY, 0.0f, Space.World);
            }

            NormalizedHmd.transform.rotation = Quaternion.Euler(new Vector3(normalizedHmd.transform.rotation.eulerAngles.x, rotationDeltaY, normalizedHmd.transform.rotation.eulerAngles.z));
            NormalizedLeftHand.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.RotateAround(normalizedHmd.transform.position, Vector3.up, rotationDeltaY);
            NormalizedLeftElbow.transform.rotation = Quaternion.identity;

            SetXArray(ref x);
            SetYArray(ref y);
        }

        /// <summary>
        /// Packs the three non-elbow proxies back into the 21-float layout. Quaternion components
        /// are written in x, y, z, w order.
        /// </summary>
        private void SetXArray(ref float[] x)
        {
            tempXArray[0] = NormalizedHmd.transform.position.x;
            tempXArray[1] = NormalizedHmd.transform.position.y;
            tempXArray[2] = NormalizedHmd.transform.position.z;

            tempXArray[3] = NormalizedHmd.transform.rotation.x;
            tempXArray[4] = NormalizedHmd.transform.rotation.y;
            tempXArray[5] = NormalizedHmd.transform.rotation.z;
            tempXArray[6] = NormalizedHmd.transform.rotation.w;

            tempXArray[7] = NormalizedLeftHand.transform.position.x;
            tempXArray[8] = NormalizedLeftHand.transform.position.y;
            tempXArray[9] = NormalizedLeftHand.transform.position.z;

            tempXArray[10] = NormalizedLeftHand.transform.rotation.x;
            tempXArray[11] = NormalizedLeftHand.transform.rotation.y;
            tempXArray[12] = NormalizedLeftHand.transform.rotation.z;
            tempXArray[13] = NormalizedLeftHand.transform.rotation.w;

            tempXArray[14] = NormalizedRightHand.transform.position.x;
            tempXArray[15] = NormalizedRightHand.transform.position.y;
            tempXArray[16] = NormalizedRightHand.transform.position.z;

            tempXArray[17] = NormalizedRightHand.transform.rotation.x;
            tempXArray[18] = NormalizedRightHand.transform.rotation.y;
            tempXArray[19] = NormalizedRightHand.transform.rotation.z;
            tempXArray[20] = NormalizedRightHand.transform.rotation.w;

            x = tempXArray;
        }

        /// <summary>
        /// Writes only elbow positions, because the y layout has no rotation slots.
        /// </summary>
        private void SetYArray(ref float[] y)
        {
            tempYArray[0] = NormalizedLeftElbow.transform.position.x;
            tempYArray[1] = NormalizedLeftElbow.transform.position.y;
            tempYArray[2] = NormalizedLeftElbow.transform.position.z;

            tempYArray[3] = NormalizedRightElbow.transform.position.x;
            tempYArray[4] = NormalizedRightElbow.transform.position.y;
            tempYArray[5] = NormalizedRightElbow.transform.position.z;

            y = tempYArray;
        }

        /// <summary>
        /// Destroys every proxy the fields still hold, including objects assigned in the inspector.
        /// It also drops the shared output buffers.
        /// </summary>
        private void OnDestroy()
        {
            if (normalizedHmd != null)
            {
                Destroy(normalizedHmd);
                normalizedHmd = null;
            }
            if (normalizedLeftHand != null)
            {
                Destroy(normalizedLeftHand);
                normalizedLeftHand = null;
            }
            if (normalizedRightHand != null)
            {
                Destroy(normalizedRightHand);
                normalizedRightHand = null;
            }
            if (normalizedLeftElbow != null)
            {
                Destroy(normalizedLeftElbow);
                normalizedLeftElbow = null;
            }
            if (normalizedRightElbow != null)
            {
                Destroy(normalizedRightElbow);
                normalizedRightElbow = null;
            }

            tempXArray = null;
            tempYArray = null;
        }
    }
}
