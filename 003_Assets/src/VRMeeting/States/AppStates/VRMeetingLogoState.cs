/*
 * Shows the startup logo, then fades and requests LoadLobbySceneState. In VR the coroutine waits
 * showingLogoSeconds first, and non-VR mode skips that wait. It then runs the screen fader without
 * the logo and pauses 0.5 seconds before the state change.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.AnimationHandler;
using VRMeeting.Events.AppEvents;
using System.Collections;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLogoState : IState
    {
        FadeAnimHandler logoAnimController;

        /// <summary>
        /// Used only for the VR wait, so changing it only changes how long the logo stays up in VR.
        /// </summary>
        private float showingLogoSeconds = 7f;

        public override void EnterState()
        {
            KeepLogoAndDisappear();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        void KeepLogoAndDisappear()
        {
            StartCoroutine(WaitAndGotoLoadLobbyScene());
        }

        IEnumerator WaitAndGotoLoadLobbyScene()
        {
            // 2D mode without logo
            if (!VRSystem.instance.IsNonVRMode)
            {
                yield return new WaitForSeconds(showingLogoSeconds);
            }

            yield return VRMeetingScreenFaderManager.instance.AddScreenFaderCoroutine(this, 0.5f, 3.0f, false);
            yield return new WaitForSeconds(0.5f);
            GotoLoadLobbySceneState();
        }

        void GotoLoadLobbySceneState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadLobbySceneState));
        }
    }
}
