using System;
using UnityEngine;

namespace VRMeeting
{
    // App usage tracking agreement dialogue: the continue button answers IContinueCallback with the toggle value.
    public class OmniUsageTrackingController : MonoBehaviour
    {
        public Action<bool> IContinueCallback;

        /// <summary>
        /// Starts false, so pressing continue without touching the toggle answers false.
        /// </summary>
        private bool isAgree = false;

        public void OnAgreeToggleChanged(bool agree)
        {
            isAgree = agree;
        }

        public void OnContinueButtonClicked()
        {
            Debug.Log("[OmniUsageTrackingController::OnContinueButtonClicked] agree:" + isAgree);
            IContinueCallback?.Invoke(isAgree);
        }
    }
}
