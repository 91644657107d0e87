/*
 * Joins the meeting room chosen during room-to-room travel, using the room id, password and token
 * held by VRMeetingRoomToRoomManager, then reloads the lobby scene after both success and failure.
 * On success the travel fields are cleared. For ARPersonal scenes the user becomes room owner or
 * guest, depending on whether they are signed in as the room's creator. On failure the
 * room-to-room flag is dropped and IsDirectlyPersonalOffice is set before the reload.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.Multiplayer;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingFromPersonalOfficeToNormalMeetingRoomState : IState
    {
        public override void EnterState()
        {
            Debug.Log("[VRMeetingFromPersonalOfficeToNormalMeetingRoomState][EnterState][Enter]");

            // EnterState only starts the join; all follow-up work happens in
            // JoinFileRoomByTokenComplete when the join manager calls back.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.JoinFileRoomByToken(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId,
                                                                                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password,
                                                                                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token,
                                                                                    JoinFileRoomByTokenComplete);

            Debug.Log("[VRMeetingFromPersonalOfficeToNormalMeetingRoomState][EnterState][Leave]");
        }

        public override void ExitState()
        {
            
        }

        public override void UpdateState()
        {

        }

        private void JoinFileRoomByTokenComplete(JoinRoomResultType inResult, string inStr)
        {
            Debug.Log($"[VRMeetingFromPersonalOfficeToNormalMeetingRoomState][JoinFileRoomByTokenComplete] inResult : {inResult}");

            // Cleared before the result is checked, so the pending next room is dropped on success
            // and on failure alike.
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = null;

            if (inResult == JoinRoomResultType.Success)
            {
                // Token, password and room id are reset to empty strings so that a later trip
                // starts without them.
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = "";
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = "";

                // Only ARPersonal scenes get an owner or guest role here; for other scenes the
                // role fields are left as they were.
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene.Contains("ARPersonal"))
                {
                    // Ownership is decided by comparing the room's creator with the signed-in
                    // account. An owner also takes the room's maxNumberCanJoin as the multiplayer
                    // capacity.
                    if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                    {
                        Debug.Log("[VRMeetingFromPersonalOfficeToNormalMeetingRoomState][JoinFileRoomByTokenComplete] I am room owner.");
                        VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner = true;
                        VRMeetingMultiplayerManager.instance.CurrentRoomUserRole = RoomUserRole.Owner;
                        VRMeetingMultiplayerManager.instance.MaxCapacity = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
                    }
                    else
                    {
                        Debug.Log("[VRMeetingFromPersonalOfficeToPersonalOfficeState][JoinFileRoomByTokenComplete] I am not room owner.");
                        VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner = false;
                        VRMeetingMultiplayerManager.instance.CurrentRoomUserRole = RoomUserRole.Guest;
                        // A guest whose room data has isHost set only produces an error log; the
                        // guest role stays and the lobby reload still follows.
                        if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isHost)
                        {
                            Debug.LogError("[VRMeetingFromPersonalOfficeToPersonalOfficeState][JoinFileRoomByTokenComplete] Guest should not use host code!");
                        }
                    }
                }

                EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.ReloadLobbySceneState));
            }
            else
            {
                Debug.LogError($"[VRMeetingFromPersonalOfficeToNormalMeetingRoomState][JoinFileRoomByTokenComplete] inResult : {inResult}, err : {inStr}");
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;
                // On failure, room-to-room travel is ended and IsDirectlyPersonalOffice is set
                // before the same lobby reload that the success path uses.
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                GotoReloadLobbySceneState();
            }
        }

        private void GotoReloadLobbySceneState()
        {
            EventBus.TriggerEvent(new Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.ReloadLobbySceneState));
        }
    }
}
