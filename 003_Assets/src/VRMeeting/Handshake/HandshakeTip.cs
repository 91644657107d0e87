using System.Collections;
using UnityEngine;

namespace VRMeeting.Handshake
{
    /// <summary>
    /// Hints of the handshake: the controller tip of each hand, the hint and handshake effects between the two hands,
    /// and the notification (e.g. the wrong hand grabbed)
    /// </summary>
    public class HandshakeTip : MonoBehaviour
    {
        public enum NotificationType
        {
            None = 0,
            GrabWrongHand,
        }

        private bool isLeftTipEnabled;
        private bool isRightTipEnabled;
        private bool isLeftOthersControllerHintShown;
        private bool isRightOthersControllerHintShown;

        private Transform hintSelfHand;
        private Transform hintOtherHand;
        private Transform handshakeSelfHand;
        private Transform handshakeOtherHand;
        private Coroutine handshakeVfxCoroutine;

        public bool IsLeftTipEnabled => isLeftTipEnabled;
        public bool IsRightTipEnabled => isRightTipEnabled;
        /// <summary>
        /// Tied to the self hand only. A hint with a null self hand counts as hidden.
        /// </summary>
        public bool IsHintVfxShown => hintSelfHand != null;
        public bool IsHandshakeVfxShown => handshakeSelfHand != null;
        public NotificationType Notification { get; private set; } = NotificationType.None;

        private void LateUpdate()
        {
            // The effects stay between the two hands
            if (hintSelfHand != null && hintOtherHand != null)
            {
                // The hint takes priority over the handshake effect. If either hand of a pair is
                // null, the position is left as it was.
                transform.position = (hintSelfHand.position + hintOtherHand.position) * 0.5f;
            }
            else if (handshakeSelfHand != null && handshakeOtherHand != null)
            {
                transform.position = (handshakeSelfHand.position + handshakeOtherHand.position) * 0.5f;
            }
        }

        public void SetHandshakeTipEnable(bool isRightHand, bool enable)
        {
            if (isRightHand)
            {
                isRightTipEnabled = enable;
            }
            else
            {
                isLeftTipEnabled = enable;
            }
        }

        public void ShowOthersControllerHint(bool isRightHand)
        {
            SetOthersControllerHint(isRightHand, true);
        }

        public void HideOthersControllerHint(bool isRightHand)
        {
            SetOthersControllerHint(isRightHand, false);
        }

        private void SetOthersControllerHint(bool isRightHand, bool show)
        {
            if (isRightHand)
            {
                isRightOthersControllerHintShown = show;
            }
            else
            {
                isLeftOthersControllerHintShown = show;
            }
        }

        public void ShowHintVfxOnHand(Transform selfHand, Transform otherHand)
        {
            hintSelfHand = selfHand;
            hintOtherHand = otherHand;
        }

        public void HideHintVfx()
        {
            hintSelfHand = null;
            hintOtherHand = null;
        }

        public void ShowHandshakeVfxOnHand(Transform selfHand, Transform otherHand, float duration)
        {
            // The handshake effect replaces the hint, so both never follow different hand pairs at
            // once.
            HideHintVfx();
            handshakeSelfHand = selfHand;
            handshakeOtherHand = otherHand;
            // A previous timer is stopped so it cannot clear this newer effect early. Each call
            // restarts the full duration.
            if (handshakeVfxCoroutine != null)
            {
                StopCoroutine(handshakeVfxCoroutine);
            }
            handshakeVfxCoroutine = StartCoroutine(HideHandshakeVfxAfter(duration));
        }

        public void HideHandshakeVfx()
        {
            // Cancels the timer as well, so a pending timer cannot clear a later effect.
            if (handshakeVfxCoroutine != null)
            {
                StopCoroutine(handshakeVfxCoroutine);
                handshakeVfxCoroutine = null;
            }
            handshakeSelfHand = null;
            handshakeOtherHand = null;
        }

        /// <summary>
        /// Clears the coroutine reference along with the hands, so a later Hide does not try to
        /// stop a finished coroutine.
        /// </summary>
        private IEnumerator HideHandshakeVfxAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            handshakeVfxCoroutine = null;
            handshakeSelfHand = null;
            handshakeOtherHand = null;
        }

        public void ShowGrabWrongHandNotification()
        {
            // Only one notification is kept. A new one replaces the current one.
            Notification = NotificationType.GrabWrongHand;
        }

        public void HideNotification()
        {
            Notification = NotificationType.None;
        }
    }
}
