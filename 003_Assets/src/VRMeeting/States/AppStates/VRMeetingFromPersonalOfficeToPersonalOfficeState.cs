using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    /// <summary>
    /// Same token join as the normal meeting room state, but with no owner or guest roles. It
    /// reloads the lobby whatever the result.
    /// </summary>
    public class VRMeetingFromPersonalOfficeToPersonalOfficeState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingFromPersonalOfficeToPersonalOfficeState][EnterState][Enter]");

            ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoomByToken(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId,
                                                                                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password,
                                                                                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token,
                                                                                    JoinFileRoomByTokenComplete);

            Debug.Log("[VRMeetingFromPersonalOfficeToPersonalOfficeState][EnterState][Leave]");
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
        }

        private void JoinFileRoomByTokenComplete(JoinRoomResultType inResult, string inStr)
        {
            Debug.Log($"[VRMeetingFromPersonalOfficeToPersonalOfficeState][JoinFileRoomByTokenComplete] inResult : {inResult}");

            // Unlike the normal meeting room state, this clears IsRoomToRoom on both success and
            // failure.
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = null;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

            if (inResult == JoinRoomResultType.Success)
            {
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";
            }
            else
            {
                Debug.LogError($"[VRMeetingFromPersonalOfficeToPersonalOfficeState][JoinFileRoomByTokenComplete] inResult : {inResult}, err : {inStr}");
                // On failure, the room id, password and token are kept, and only
                // IsDirectlyPersonalOffice is set before the reload.
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
            }
            GotoReloadLobbySceneState();
        }

        private void GotoReloadLobbySceneState()
        {
            Debug.Log("[VRMeetingFromPersonalOfficeToPersonalOfficeState][GotoReloadLobbySceneState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.ReloadLobbySceneState));
        }
    }
}
