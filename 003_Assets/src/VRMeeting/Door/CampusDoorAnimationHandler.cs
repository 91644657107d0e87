using UnityEngine;

namespace VRMeeting.Door
{
    /// <summary>
    /// A campus door that opens while the teleport parabola points at it and closes again shortly after.
    /// </summary>
    public class CampusDoorAnimationHandler : MonoBehaviour
    {
        private static readonly int IsOpenHash = Animator.StringToHash("IsOpen");

        [SerializeField]
        private Animator doorAnimator = null;
        [SerializeField]
        private float closeDelay = 1.0f;

        /// <summary>
        /// Starts far in the past; it is only read while isOpen is true, which needs a Pointed call
        /// first.
        /// </summary>
        private float lastPointedTime = float.MinValue;
        private bool isOpen;

        public bool IsOpen => isOpen;

        private void Awake()
        {
            if (doorAnimator == null)
            {
                doorAnimator = GetComponentInParent<Animator>();
            }
        }

        /// <summary> Called every frame the teleport parabola passes through the door. </summary>
        public void Pointed()
        {
            lastPointedTime = Time.time;
            SetOpen(true);
        }

        private void Update()
        {
            // Pointed runs every frame the parabola hits, so the door stays open and closes
            // closeDelay seconds after the last hit. With delay 1.0 and a last hit at 5.0 s, it
            // closes on the first frame after 6.0 s.
            if (isOpen && Time.time - lastPointedTime > closeDelay)
            {
                SetOpen(false);
            }
        }

        private void SetOpen(bool open)
        {
            // Pointed repeats every frame, so only a real change reaches the animator.
            if (isOpen == open)
            {
                return;
            }
            isOpen = open;
            if (doorAnimator != null)
            {
                doorAnimator.SetBool(IsOpenHash, open);
            }
        }
    }
}
