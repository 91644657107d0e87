using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Keeps a menu where it was put relative to the camera rig, so that it moves along when the user teleports.
    /// </summary>
    public class CameraRigTracker : MonoBehaviour
    {
        [SerializeField]
        private Transform targetTransform = null;

        /// <summary>
        /// Target position in camera rig local space. It is valid only while hasOffset is true;
        /// hasOffset is false when no rig existed at the moment the offset was recorded.
        /// </summary>
        private Vector3 localOffset = Vector3.zero;
        private bool hasOffset = false;
        private bool checkMinHeight = false;
        private float minHeight = 0f;

        private static Transform CameraRig
        {
            get
            {
                if (null == VRSystem.instance || null == VRSystem.instance.CameraRigRoot)
                {
                    return null;
                }
                return VRSystem.instance.CameraRigRoot.transform;
            }
        }

        private Transform Target
        {
            // Falls back to this object's own transform when no target has been set.
            get { return null != targetTransform ? targetTransform : transform; }
        }

        public void SetTargetTransform(Transform target)
        {
            targetTransform = target;
            // Record after assigning, so the offset belongs to the new target and not the old one.
            RecordOffset(Target.position);
        }

        public void SetWorldPosition(Vector3 worldPos)
        {
            Target.position = worldPos;
            RecordOffset(worldPos);
        }

        // Keeps the menu at least minHeight above the floor of the camera rig.
        public void CheckMinHeight(bool enable, float minHeight)
        {
            checkMinHeight = enable;
            this.minHeight = minHeight;
        }

        private void OnEnable()
        {
            RecordOffset(Target.position);
        }

        private void RecordOffset(Vector3 worldPos)
        {
            Transform rig = CameraRig;
            if (null == rig)
            {
                hasOffset = false;
                return;
            }
            localOffset = rig.InverseTransformPoint(worldPos);
            hasOffset = true;
        }

        private void LateUpdate()
        {
            Transform rig = CameraRig;
            if (null == rig)
            {
                return;
            }
            // The rig may appear after OnEnable. Record the current position first, or the zero
            // offset would snap the menu onto the rig origin.
            if (!hasOffset)
            {
                RecordOffset(Target.position);
            }

            Vector3 position = rig.TransformPoint(localOffset);
            // Only raises, never lowers. Example: rig y 0, minHeight 1.2, computed y 0.8 gives
            // final y 1.2; a computed y of 1.5 stays 1.5.
            if (checkMinHeight && position.y < rig.position.y + minHeight)
            {
                position.y = rig.position.y + minHeight;
            }
            Target.position = position;
        }
    }
}
