/*
 * Shows a hint text that keeps a fixed pose relative to another transform without being its child.
 * Each frame it briefly parents itself to the target, sets its local rotation and position to the
 * offsets, then detaches while keeping the resulting world pose. Nothing happens until
 * SetFollowingTransform gives it a target.
 */
using TMPro;
using UnityEngine;

namespace VRMeeting.Annotation
{
    public class AnnotationPdsRecordingHintView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro hintText;

        private Transform followingTrans;

        private Transform cachedTrans;

        private Vector3 posOffset, rotOffset;

        private void Awake()
        {
            cachedTrans = this.transform;
        }

        public void SetHintText(string inStr)
        {
            this.hintText.text = inStr;
        }

        public void SetFollowingTransform(Transform inTrans)
        {
            followingTrans = inTrans;
        }

        public void SetFollowingPosOffset(Vector3 inOffset)
        {
            posOffset = inOffset;
        }

        public void SetFollowingRotOffset(Vector3 inRot)
        {
            rotOffset = inRot;
        }

        private void Update()
        {
            if(null == followingTrans)
            {
                return;
            }

            // Because the offsets are applied in the target's local space, posOffset (0, 0.1, 0)
            // puts the hint 0.1 units along the target's up axis, scaled by the target's scale.
            cachedTrans.SetParent(followingTrans.transform);
            cachedTrans.localRotation = Quaternion.Euler(rotOffset);
            cachedTrans.localPosition = posOffset;
            // Passing true keeps the world pose that was just computed when the hint is detached.
            cachedTrans.SetParent(null, true);
        }

        private void OnDestroy()
        {
            this.followingTrans = null;
        }
    }
}
