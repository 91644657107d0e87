using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingInitAppState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingInitAppState][EnterState]");
            // Keep the app running and the screen on while a meeting goes on.
            Application.runInBackground = true;
            // NeverSleep keeps the screen on for the whole app run, not just one meeting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // The SKU is known from the build (Version.IsChinaSku): the account and avatar services set up for it.
            EventBus.TriggerEvent(new CheckChinaSkuEvent());
            EventBus.TriggerEvent(new CheckChinaSkuEndEvent());
            // The app's generic error handling (a sign-in on another device, the web requests' retries) runs from the start.
            VRMeetingErrorHandlingManager.instance.StartGenericErrorHandling();
            // The state change is triggered last, after error handling has started.
            GotoLoadCommonResourceState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoLoadCommonResourceState()
        {
            Debug.Log("[VRMeetingInitAppState][GotoLoadCommonResourceState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadCommonResourceState));
        }
    }
}
