using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Data;
using VRAvatar.AvatarCreator;

namespace VRMeeting
{
    /// <summary>
    /// Hand pose of the avatar's two hands (palm, hand ray, finger rotations).
    /// The local avatar reads it from the hand tracking device; other avatars get it from the network.
    /// </summary>
    public class AvatarHandPoseTracker : MonoBehaviour
    {
        /// <summary>
        /// Palm pose of one hand, in world space
        /// </summary>
        public class PalmTracker
        {
            public Vector3 PalmPosition { get; private set; }
            public Quaternion PalmRotation { get; private set; } = Quaternion.identity;

            public void SetPalm(Vector3 position, Quaternion rotation)
            {
                PalmPosition = position;
                PalmRotation = rotation;
            }
        }

        // Joint indices of the hand tracking device: wrist, then four joints per finger from thumb to little finger
        private const int WristJoint = 0;
        private const int JointsPerFinger = 4;
        private const int FingerCount = 5;
        /// <summary>
        /// Base joints: index 5, middle 9, little 17.
        /// </summary>
        private const int IndexBaseJoint = 1 + JointsPerFinger;
        private const int MiddleBaseJoint = 1 + JointsPerFinger * 2;
        private const int LittleBaseJoint = 1 + JointsPerFinger * 4;

        private readonly PalmTracker leftPoseTracker = new PalmTracker();
        private readonly PalmTracker rightPoseTracker = new PalmTracker();

        public PalmTracker LeftPoseTracker => leftPoseTracker;
        public PalmTracker RightPoseTracker => rightPoseTracker;

        /// <summary>
        /// True for the local avatar: the pose comes from the hand tracking device
        /// </summary>
        public bool IsGetDataFromDevice { get; set; }

        /// <summary>
        /// Latest hand pose of each hand; null while the hand is not tracked
        /// </summary>
        public AvatarHandPoseData LeftHandPoseData { get; set; }
        public AvatarHandPoseData RightHandPoseData { get; set; }

        public AvatarType AvatarType { get; private set; } = AvatarType.Unknown;

        public void Initialize(AvatarType avatarType)
        {
            AvatarType = avatarType;
            LeftHandPoseData = null;
            RightHandPoseData = null;
        }

        /// <summary>
        /// Updates the palms (and the hand pose data sent to others) from the hand tracking device
        /// </summary>
        public void UpdatePalmOrientation()
        {
            if (!IsGetDataFromDevice || HandTrackingSystem.instance == null)
            {
                return;
            }
            LeftHandPoseData = UpdateHand(HandTrackingSystem.instance.LeftHandManager, leftPoseTracker, true);
            RightHandPoseData = UpdateHand(HandTrackingSystem.instance.RightHandManager, rightPoseTracker, false);
        }

        private AvatarHandPoseData UpdateHand(IHandTrackingHandManager handManager, PalmTracker tracker, bool isLeft)
        {
            // Null marks the hand as untracked; the palm tracker then keeps its last pose.
            if (handManager == null || !handManager.IsHandDetected || handManager.HandObj == null)
            {
                return null;
            }

            Vector3[] joints = handManager.GetFingersPosition();
            Transform hand = handManager.HandObj.transform;
            Vector3 palmPosition = hand.position;
            Quaternion palmRotation = hand.rotation;

            if (joints != null && joints.Length >= IHandTrackingHandManager.FingerJointCount)
            {
                Vector3 wrist = joints[WristJoint];
                Vector3 forward = joints[MiddleBaseJoint] - wrist;
                Vector3 across = joints[IndexBaseJoint] - joints[LittleBaseJoint];
                // The cross order is swapped for the left hand, so the mirrored hands get their up
                // vectors on the same side of the palm.
                Vector3 up = isLeft ? Vector3.Cross(across, forward) : Vector3.Cross(forward, across);
                // Collapsed joints would give LookRotation a zero vector, so the hand object's own
                // pose is kept.
                if (forward.sqrMagnitude > 1e-8f && up.sqrMagnitude > 1e-8f)
                {
                    // Palm centre is the midpoint of the wrist and the middle finger's base joint.
                    palmPosition = (wrist + joints[MiddleBaseJoint]) * 0.5f;
                    palmRotation = Quaternion.LookRotation(forward, up);
                }
            }
            tracker.SetPalm(palmPosition, palmRotation);

            AvatarHandPoseData data = new AvatarHandPoseData();
            data.palmPosition = palmPosition;
            data.palmRotation = palmRotation;
            // Without a ray object, the hand ray uses the hand's own pose.
            Transform ray = handManager.HandRayObj != null ? handManager.HandRayObj.transform : hand;
            data.handRayPosition = ray.position;
            data.handRayRotation = ray.rotation;
            data.fingerLocalRotations = GetFingerLocalRotations(joints, palmRotation);
            return data;
        }

        /// <summary>
        /// Rotation of each finger bone (three per finger) against the bone before it; the first bone against the palm
        /// </summary>
        private static Quaternion[] GetFingerLocalRotations(Vector3[] joints, Quaternion palmRotation)
        {
            // All bones start at identity, so missing joints send straight fingers.
            Quaternion[] rotations = new Quaternion[AvatarHandPoseData.FingerRotationCount];
            for (int i = 0; i < rotations.Length; i++)
            {
                rotations[i] = Quaternion.identity;
            }
            if (joints == null || joints.Length < IHandTrackingHandManager.FingerJointCount)
            {
                return rotations;
            }

            Quaternion palmInverse = Quaternion.Inverse(palmRotation);
            // The summary's three bones per finger means bone b uses joints base+b and base+b+1,
            // up to base+3.
            int bonesPerFinger = rotations.Length / FingerCount;
            for (int finger = 0; finger < FingerCount; finger++)
            {
                int baseJoint = 1 + finger * JointsPerFinger;
                // The first bone is measured against the palm's forward axis, in palm space.
                Vector3 previousDirection = Vector3.forward;
                for (int bone = 0; bone < bonesPerFinger; bone++)
                {
                    Vector3 direction = palmInverse * (joints[baseJoint + bone + 1] - joints[baseJoint + bone]);
                    // A zero-length bone stays at identity; the next bone is then measured against
                    // the last valid direction.
                    if (direction.sqrMagnitude < 1e-8f)
                    {
                        continue;
                    }
                    direction.Normalize();
                    rotations[finger * bonesPerFinger + bone] = Quaternion.FromToRotation(previousDirection, direction);
                    previousDirection = direction;
                }
            }
            return rotations;
        }
    }
}
