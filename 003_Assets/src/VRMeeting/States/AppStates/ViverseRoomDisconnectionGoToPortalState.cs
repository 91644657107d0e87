using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;
using VRMeeting.Multiplayer;

namespace VRMeeting.States.AppStates
{
    public class ViverseRoomDisconnectionGoToPortalState : IState
    {
        /// <summary>
        /// Multiplayer session data is reset, the room is left, and app session data is cleared
        /// before the immediate switch to the unload state.
        /// </summary>
        public override void EnterState()
        {
            Debug.Log("[ViverseRoomDisconnectionGoToPortalState][EnterState]");
            VRMeetingMultiplayerManager.instance.ResetSessionData();
            VRMeetingMultiplayerManager.instance.DisconnectToServer(isLeavingRoom: true);
            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            GotoUnloadRoomResourceGoToPortalState();
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void GotoUnloadRoomResourceGoToPortalState()
        {
            Debug.Log("[ViverseRoomDisconnectionGoToPortalState][GotoUnloadRoomResourceGoToPortalState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.AltatroUnloadRoomResourceGoToPortalState));
        }
    }
}
