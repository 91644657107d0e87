/*
 * Chooses where the app goes next from three flags read on entry. A pending sign-out from the
 * user's own personal office clears session data and logs out. When logout completes, and for
 * local-file logins once the MS cookie is cleared too, UpdateState moves to the user login scene.
 * Room-to-room travel either reloads the lobby with another user's personal office or goes through
 * the join-by-token state for AR and normal meeting rooms. Any other case reloads the lobby with
 * the user's own personal office. The two bool fields carry the asynchronous logout result into
 * UpdateState and stop UpdateState once ExitState has run.
 */
using CommonComponent;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingDetermineNextRoomState : IState
    {
        /// <summary>
        /// Set by OnLogoutUserComplete, possibly from inside the cookie-clear callback, and read by
        /// UpdateState, so the state change is raised from the update path rather than from the
        /// logout callback.
        /// </summary>
        private bool bIsSignOutComplete;

        /// <summary>
        /// Set in ExitState so that UpdateState raises no further change events after this state
        /// has been left.
        /// </summary>
        private bool bIsStateExisting;

        public override void EnterState()
        {
            // Reset on each entry so that flags from an earlier visit to this state don't carry
            // over.
            bIsSignOutComplete = false;
            bIsStateExisting = false;

            UnityEngine.Debug.Log($"[VRMeetingDetermineNextRoomState][EnterState][Enter] SignOutFromSelfPersonalOffice : {VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice}, " +
                $"IsRoomToRoom : {ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom}, " +
                $"IsDirectlyPersonalOffice : {VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice}");

            if (VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice)
            {
                // Sign out from self just created personal office and goto user login scene.
                UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState] SignOutFromSelfPersonalOffice");
                // The flag is cleared before logging out so that a later entry doesn't repeat the
                // sign-out. The callback is assigned before LogoutUser so it is in place when
                // logout reports back.
                VRMeetingUserLoginManager.instance.SignOutFromSelfPersonalOffice = false;
                VRMeetingDataManager.instance.SessionData.ClearSessionData();
                VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = OnLogoutUserComplete;
                VRMeetingUserLoginManager.instance.LogoutUser();
            }
            else if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom)
            {
                if (VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice)
                {
                    // Transport from self personal office to other user's personal office.
                    UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState] RoomToRoom + IsDirectlyPersonalOffice = To other user's personal office");
                    // If no next room data is set, the session keeps its current room data and the
                    // lobby still reloads.
                    if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData != null)
                    {
                        UnityEngine.Debug.Log($"[VRMeetingDetermineNextRoomState][EnterState] next room : {ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData.customScene}");
                        VRMeetingDataManager.instance.SessionData.SetFileRoomData(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData);
                    }
                    GotoReloadLobbySceneState();
                }
                else if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData != null && ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData.customScene.Contains("ARPersonal"))
                {
                    // Transport to AR room.
                    UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState] To AR room");
                    // AR personal rooms keep room user roles on; for ARPersonal scenes, the join
                    // completion then marks the user as owner or guest.
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.EnableRoomUserRole = true;
                    GotoFromPersonalOfficeToNormalMeetingRoomState();
                    // The pending room data is cleared only after the state change has been
                    // requested; the join completion also clears it.
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = null;
                }
                else
                {
                    // Transport to normal meeting room.
                    UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState] To normal meeting room");
                    // Disable room user role to prevent other users see joined user who is the owner or guest.
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.EnableRoomUserRole = false;
                    GotoFromPersonalOfficeToNormalMeetingRoomState();
                }
            }
            else
            {
                // Transport back to self personal office.
                UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState] Back to self personal office");
                // Without stored data for the user's own office, the lobby reloads with whatever
                // room data the session already holds.
                if (ManagerComponent<VRMeetingRoomToRoomManager>.Instance.SelfPersonalOfficeFileRoomData != null)
                {
                    VRMeetingDataManager.instance.SessionData.SetFileRoomData(ManagerComponent<VRMeetingRoomToRoomManager>.Instance.SelfPersonalOfficeFileRoomData);
                }
                GotoReloadLobbySceneState();
            }
            UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][EnterState][Leave]");
        }

        public override void ExitState()
        {
            bIsStateExisting = true;
        }

        /// <summary>
        /// Does nothing until sign-out is complete. After that it raises the login-scene change on
        /// each call until ExitState sets bIsStateExisting.
        /// </summary>
        public override void UpdateState()
        {
            if (bIsStateExisting) return;

            if (bIsSignOutComplete)
            {
                GotoLoadUserLoginSceneState();
            }
        }

        /// <summary>
        /// Clears the callback first so that a later logout doesn't run it again. Local-file logins
        /// also clear the MS sign-in cookie and mark sign-out complete only in that call's
        /// callback; other login types are marked complete at once.
        /// </summary>
        private void OnLogoutUserComplete()
        {
            UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][OnLogoutUserComplete]");
            VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = null;

            if (SocialManager.instance.GetLoggedType() == eLoginType.byLocalFile)
            {
                //To be compatible, if you want to login with different user, you must sign out MS account
                VRMeetingUserLoginManager.instance.ClearMSSignInCookie(() => {
                    UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][OnLogoutUserComplete] MS cookie clear complete.");
                    bIsSignOutComplete = true;
                });
            }
            else
            {
                bIsSignOutComplete = true;
            }
        }

        private void GotoLoadUserLoginSceneState()
        {
            UnityEngine.Debug.Log("[VRMeetingDetermineNextRoomState][GotoLoadUserLoginSceneState]");
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.LoadUserLoginSceneState));
        }

        private void GotoReloadLobbySceneState()
        {
            EventBus.TriggerEvent(new Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.ReloadLobbySceneState));
        }

        private void GotoFromPersonalOfficeToNormalMeetingRoomState()
        {
            EventBus.TriggerEvent(new Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.FromPersonalOfficeToNormalMeetingRoomState));
        }

        private void GotoFromPersonalOfficeToPersonalOfficeState()
        {
            EventBus.TriggerEvent(new Events.AppEvents.StateToChangeEvent((int)VRMeetingStateEnum.FromPersonalOfficeToPersonalOfficeState));
        }
    }
}
