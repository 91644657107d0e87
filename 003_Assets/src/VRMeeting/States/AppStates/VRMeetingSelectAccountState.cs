/*
 * Waits for an external login to finish and then moves the app on to loading personal resources.
 * EnterState subscribes to the login callback event and asks the login manager for automatic SSO
 * sign-in; the callback requests LoadPersonalResourceState, then starts the logger and raises
 * LoginSocialCompleteEvent. ExitState unsubscribes and closes the select-account menu.
 */
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.VreMeetings;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.ViverseHome.Events;
using UnityEngine;
using VRMeeting.Model;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingSelectAccountState : IState
    {
        private GameObject selectAccountMenu;
        private SelectAccountMenuController selectAccountMenuController;

        public override void EnterState()
        {
            EventBus.StartListeningEvent<ExternalTellemexLoginUserCallbackEvent>(OnExternalTellemexLoginUserCallbackEvent);
            VRMeetingUserLoginManager.instance.SetAutoSigninSSO();
        }
        private void OnExternalTellemexLoginUserCallbackEvent(ExternalTellemexLoginUserCallbackEvent theEvent)
        {
            Debug.Log("[VRMeetingSelectAccountState]:OnExternalTellemexLoginUserCallbackEvent");
            // The state change is requested before the logger starts and the completion event is
            // raised.
            GotoLoadPersonalResourceState();
            EnableLogger();
        }

        public override void ExitState()
        {
            EventBus.StopListeningEvent<ExternalTellemexLoginUserCallbackEvent>(OnExternalTellemexLoginUserCallbackEvent);
            VRMeetingUserLoginManager.instance.CloseSelectAccountMenu();
        }

        public override void UpdateState()
        {
        }

        /// <summary>
        /// Requests ReturnTellemexLoginState through the same event-bus path.
        /// </summary>
        private void GotoTellemexLoginState()
        {
            EventBus.TriggerEvent<StateToChangeEvent>(
                new StateToChangeEvent((int)VRMeetingStateEnum.ReturnTellemexLoginState)
            );
        }

        private void EnableLogger()
        {
            CommonComponent.LogManager.LogManager.instance.StartLogger();
            EventBus.TriggerEvent<LoginSocialCompleteEvent>(new LoginSocialCompleteEvent());
        }

        private void GotoLoadPersonalResourceState()
        {
            EventBus.TriggerEvent<StateToChangeEvent>(
                new StateToChangeEvent((int)VRMeetingStateEnum.LoadPersonalResourceState)
            );
        }
    }
}
