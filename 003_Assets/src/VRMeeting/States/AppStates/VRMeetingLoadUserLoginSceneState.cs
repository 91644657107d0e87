/*
 * Loads the login scene, or the lobby scene when the NewLobby extended argument is present, and
 * then moves on to CheckSSOState through the base loading state. In non-VR mode the load starts at
 * once. In VR a screen fader runs first, and the load starts only after the fader finishes. On
 * exit in VR the fader is faded back to the screen.
 */
using UnityEngine;
using CommonComponent;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadUserLoginSceneState : ILoadSceneState
    {
        /// <summary>
        /// Starts true and is cleared only in ExitState's VR branch, so the logo flag is false on
        /// the first VR entry and true on later ones.
        /// </summary>
        bool isFirstTimeToLoginScene = true;

        protected override VRMeetingScene TargetScene
        {
            get
            {
                if (ExtendArgumentUtils.IsContainArgument(ExtendArgument.NewLobby))
                {
                    return VRMeetingScene.LobbyScene;
                }

                return VRMeetingScene.UserLoginScene;
            }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                return VRMeetingStateEnum.CheckSSOState;
            }
        }

        public override void EnterState()
        {
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
            {
                UpdateScreenOrientation();
                base.EnterState();
            }
            else
            {
                StartCoroutine(FadeOutToLogoAndLoadScene());
            }
        }

        System.Collections.IEnumerator FadeOutToLogoAndLoadScene()
        {
            yield return FadeOutToLogoCoroutine();
            // The scene load waits for the fader coroutine, so in VR it always follows the fade.
            base.EnterState();
        }

        public override void ExitState()
        {
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode)
            {
            }
            else
            {
                // Pairs with the fader this state added on entry, using the same owner.
                VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
                isFirstTimeToLoginScene = false;
            }
            // Runs in both modes.
            base.ExitState();
        }

        System.Collections.IEnumerator FadeOutToLogoCoroutine()
        {
            bool logo = isFirstTimeToLoginScene ? false : true;
            Debug.Log($"[VRMeetingLoadUserLoginSceneState][FadeOutToLogoAndLoadScene] logo:{logo}++");
            yield return VRMeetingScreenFaderManager.instance.AddScreenFaderCoroutine(this, 0.5f, 3.0f, logo);
            Debug.Log($"[VRMeetingLoadUserLoginSceneState][FadeOutToLogoAndLoadScene] --");
        }

        void UpdateScreenOrientation()
        {
        }
    }
}
