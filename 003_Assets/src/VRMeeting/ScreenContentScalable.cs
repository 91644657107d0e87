/*
 * Scales screen content according to how far apart the user's two controllers move while the
 * component is enabled. On disable, it reports the finished interaction only if some scaling
 * happened.
 */
using UnityEngine;

namespace VRMeeting
{
    public class ScreenContentScalable : MonoBehaviour
    {
        [SerializeField]
        private ScreenContentImpl screenContentImpl;
        [SerializeField]
        private float scaleUpFactor = 2f; // 放大比率 (default)
        [SerializeField]
        private float scaleDownFactor = 4f; // 缩小比率 (default)
        [SerializeField]
        private float minDiff = 0.03f; // The min difference between current distance and that counted on last frame

        /// <summary>
        /// Lower bound for the scale ratio, set through the write-only ScaleMin property. It stays
        /// 0 unless set, and there is no upper bound.
        /// </summary>
        private float scaleMin;
        private float prevHandDistance; // hand distance in world space
        private bool scaleHasChanged = false;

        public float ScaleMin
        {
            set
            {
                scaleMin = value;
            }
        }

        private void OnEnable()
        {
            scaleHasChanged = false;
            // Taking the baseline here means only distance changes after enabling are counted.
            prevHandDistance = GetHandDistance();
        }

        private void OnDisable()
        {
            if (scaleHasChanged && null != screenContentImpl)
            {
                screenContentImpl.OnInteractionFinish();
            }
        }

        private void Update()
        {
            if (null == screenContentImpl)
            {
                Debug.LogError("screenContentImpl is null!");
                return;
            }

            float currentHandDistance = this.GetHandDistance();
            float distDiff = currentHandDistance - prevHandDistance;

            // prevHandDistance is kept when the change is too small, so slow movement builds up
            // until it crosses minDiff.
            if (Mathf.Abs(distDiff) < minDiff)
            {
                return; // ignore the subtle changes
            }

            scaleHasChanged = true;
            float currentScaleRatio = screenContentImpl.GetScaleRatio();
            // With the default factors, spreading the hands by 0.05 adds 2 × 0.05 = 0.1 to the
            // ratio, and closing them by 0.05 subtracts 4 × 0.05 = 0.2. The result is then raised
            // to scaleMin if it falls below it.
            float scaleFactor = (distDiff > 0) ? scaleUpFactor : scaleDownFactor;
            currentScaleRatio = currentScaleRatio + scaleFactor * distDiff;
            currentScaleRatio = currentScaleRatio >= scaleMin ? currentScaleRatio : scaleMin;
            screenContentImpl.SetScaleRatio(currentScaleRatio);
            prevHandDistance = currentHandDistance;
        }

        private float GetHandDistance()
        {
            // With no self avatar the distance is 0, so a change from that to a real distance
            // counts as one large change.
            if (VRMeetingAvatarManager.instance.SelfAvatar == null) return 0f;

            Transform leftHand = VRMeetingAvatarManager.instance.SelfAvatar.leftController;
            Transform rightHand = VRMeetingAvatarManager.instance.SelfAvatar.rightController;
            float distance = Vector3.Distance(leftHand.position, rightHand.position);
            return distance;
        }
    }
}
