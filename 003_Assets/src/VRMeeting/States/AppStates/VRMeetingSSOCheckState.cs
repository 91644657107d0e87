using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Chooses between loading personal resources for a still-valid signed-in account and sending
    /// the user to account selection.
    /// </summary>
    public class VRMeetingSSOCheckState : IState
    {
        // Give up waiting for the sign-in service after this many seconds and let the user sign in.
        private const float waitSSOInitSeconds = 10f;

        private bool isStateExiting;
        private float enterTime;

        public override void EnterState()
        {
            Debug.Log("[VRMeetingSSOCheckState][EnterState]");
            isStateExiting = false;
            // Real time since startup keeps the 10-second limit independent of Time.timeScale.
            enterTime = Time.realtimeSinceStartup;
        }

        public override void ExitState()
        {
            isStateExiting = true;
        }

        public override void UpdateState()
        {
            // Once a change has been requested, later frames do nothing while the transition
            // happens.
            if (isStateExiting) return;

            // Wait until the sign-in service is ready before asking it for the saved account.
            if (!SocialManager.instance.IsInitSSOComplete())
            {
                if (Time.realtimeSinceStartup - enterTime < waitSSOInitSeconds) return;
                Debug.LogWarning("[VRMeetingSSOCheckState][UpdateState] Sign-in service not ready, select account.");
                // Set before the change request so this frame's request is the only one.
                isStateExiting = true;
                GotoSelectAccountState();
                return;
            }

            isStateExiting = true;
            if (SocialManager.instance.HasLoggedUser() && !SocialManager.instance.IsTokenExpired())
            {
                Debug.Log("[VRMeetingSSOCheckState][UpdateState] Stay signed in, load personal resource.");
                GotoLoadPersonalResourceState();
            }
            else
            {
                Debug.Log("[VRMeetingSSOCheckState][UpdateState] No signed in account, select account.");
                GotoSelectAccountState();
            }
        }

        private void GotoLoadPersonalResourceState()
        {
            Debug.Log("[VRMeetingSSOCheckState][GotoLoadPersonalResourceState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadPersonalResourceState));
        }

        private void GotoSelectAccountState()
        {
            Debug.Log("[VRMeetingSSOCheckState][GotoSelectAccountState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.SelectAccountState));
        }
    }
}
