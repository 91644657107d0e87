/*
 * Tears down a meeting room when the app leaves it. On entry the state stops the local user's
 * sharing, starts a cloud-storage access check with a timeout, and clears the room's space and
 * dynamic session data. The check's success callback, its error callback or the timeout, whichever
 * comes first, starts a coroutine that waits until the web protect manager has finished closing a
 * file. That coroutine then runs LeaveRoom, which notifies listeners, disconnects multiplayer,
 * informs the storage server, clears session data and tools, and requests the change to the
 * unload-room-resource state.
 */
using CommonComponent;
using JalveVik;
using UnityEngine;
using VRMeeting.AgoraRtm;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.CloudStorage;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using System.Collections;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingRoomDisconnectionState : IState
    {
        /// <summary>
        /// Handle of the file-close wait. When it is non-null the leave sequence has already
        /// started, so StartWaitingTillFileClosed refuses to start it a second time.
        /// </summary>
        private Coroutine waitTillFileClosedCoroutine = null;
        /// <summary>
        /// Stays true until a callback or the timeout resolves the check. The first one to resolve
        /// it sets the flag to false, so any later one returns early.
        /// </summary>
        bool isWaitingForCheckCloudStorageAccessRequest = true;
        /// <summary>
        /// Seconds to wait for a reply; with 3, leaving begins about 3 seconds after entry at the
        /// latest, plus any file-close wait.
        /// </summary>
        float checkCloudStorageAccessRequestTimeLimit = 3;
        /// <summary>
        /// Kept as the enumerator so StopCoroutine can cancel this same running instance.
        /// </summary>
        IEnumerator checkCloudStorageAccessCoroutine;

        public override void EnterState()
        {
            // Cleared so that re-entering this state can start the file-close wait again.
            waitTillFileClosedCoroutine = null;
            EventBus.TriggerEvent(new StopAllMySharingEvent(true));
            SendCheckCloudStorageAccessRequest();
            //要離開房間了 所有以下RoomData欄位都無效 一定要設成Null
            VRMeetingDataManager.instance.SessionData.SetVfbSpaceInfo(null);
            VRMeetingDataManager.instance.SessionData.SetVfbDynamicSessionData(null);
        }

        private void SendCheckCloudStorageAccessRequest()
        {
            // Set before the timer and the request, so a reply that arrives immediately is still
            // accepted.
            isWaitingForCheckCloudStorageAccessRequest = true;
            checkCloudStorageAccessCoroutine = WaitForCheckCloudStorageAccessCoroutine();
            StartCoroutine(checkCloudStorageAccessCoroutine);

            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            RetrievePersonalInfoInputData retrievePersonalInfoInputData = new RetrievePersonalInfoInputData();
            retrievePersonalInfoInputData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            Debug.Log("[VRMeetingRoomDisconnectionState::EnterStateCoroutine] Send request");
            webServiceHelper.CheckCloudStorageAccessRequest(retrievePersonalInfoInputData, OnCheckCloudStorageAccessRequest, OnCheckCloudStorageAccessErrorString, false);
        }

        IEnumerator WaitForCheckCloudStorageAccessCoroutine()
        {
            yield return new WaitForSeconds(checkCloudStorageAccessRequestTimeLimit);
            // Only proceeds if no callback has answered within the time limit.
            if (isWaitingForCheckCloudStorageAccessRequest)
            {
                Debug.LogError("[VRMeetingRoomDisconnectionState] CheckCloudStorageAccessRequest time out after " + checkCloudStorageAccessRequestTimeLimit + " seconds");
                isWaitingForCheckCloudStorageAccessRequest = false;
                StartWaitingTillFileClosed();
            }
        }

        /// <summary>
        /// The ok value is not read: success or failure of the access check both lead to leaving
        /// the room.
        /// </summary>
        void OnCheckCloudStorageAccessRequest(bool ok)
        {
            if (!isWaitingForCheckCloudStorageAccessRequest)
                return;
            // Cancels the timeout so it cannot start the leave sequence a second time.
            StopWaitingForCheck();
            StartWaitingTillFileClosed();
        }

        void OnCheckCloudStorageAccessErrorString(string message)
        {
            Debug.LogError("[VRMeetingRoomDisconnectionState] Request CloudStorageAccess failed:" + message);

            // Errors are logged even after a timeout, but act only while the check is still
            // pending.
            if (!isWaitingForCheckCloudStorageAccessRequest)
                return;
            StopWaitingForCheck();
            StartWaitingTillFileClosed();
        }

        void StopWaitingForCheck()
        {
            isWaitingForCheckCloudStorageAccessRequest = false;
            if (checkCloudStorageAccessCoroutine != null)
            {
                StopCoroutine(checkCloudStorageAccessCoroutine);
                checkCloudStorageAccessCoroutine = null;
            }
        }

        private void OnCloudStorageAccessFalseConfirmed(CloudStorageAccessFalseConfirmedEvent eventArg)
        {
            Debug.Log("[VRMeetingRoomDisconnectionState] CloudStorageAccessFalseCallback");
            EventBus.StopListeningEvent<CloudStorageAccessFalseConfirmedEvent>(OnCloudStorageAccessFalseConfirmed);
            StartWaitingTillFileClosed();
        }
        private void StartWaitingTillFileClosed()
        {
            // Guards against running LeaveRoom twice when more than one path reaches here.
            if (waitTillFileClosedCoroutine != null)
            {
                Debug.LogError("WaitTillFileClosedCoroutine is not null");
                return;
            }

            waitTillFileClosedCoroutine = StartCoroutine(WaitTillFileClosedCoroutine());
        }

        IEnumerator WaitTillFileClosedCoroutine()
        {
            // Polls once per frame; if IsClosingFile never turns false, the room is never left.
            while (VRMeetingWebProtectManager.instance.IsClosingFile)
            {
                yield return null;
            }

            LeaveRoom();
        }

        private void LeaveRoom()
        {
            Debug.Log("[VRMeetingRoomDisconnectionState][LeaveRoom][Enter]");

            EventBus.TriggerEvent(new LeaveMeetingRoomEvent());

            VRMeetingMultiplayerManager.instance.ResetSessionData();
            VRMeetingMultiplayerManager.instance.DisconnectToServer(isLeavingRoom: true);

            // Must run before ClearSessionData below, because it reads the file room token from
            // the session data.
            InformStorageServerLeaveRoom();

            VRMeetingDataManager.instance.SessionData.ClearSessionData();
            VRMeetingControllerHotKeyManager.instance.CleanAllButtonsCommand();

            //Destory freedraw data
            VRMeetingControllerLaserPointerManager.instance.CloseAllTools();

            VRMeetingAvatarManager.instance.HMDHeightAdjuster.DisableAlwaysSitMode();

            GotoUnloadRoomResourceState();

            MovieTextureManager.Instance.UnInit();

            SyncRTMManager.instance.UnInit();

            Debug.Log("[VRMeetingRoomDisconnectionState][LeaveRoom][Leave]");
        }

        public override void UpdateState()
        {
        }

        public override void ExitState()
        {
            // Voice chat listeners and in-room error handling stay active through the whole leave
            // sequence and stop only when this state exits.
            VRMeetingVoiceChatManager.instance.StopListeningNetworkManagerEvent();
            VRMeetingVoiceChatManager.instance.StopDetectLocalPlayerSpeak();

            VRMeetingErrorHandlingManager.instance.StopInRoomErrorHandling();
        }

        private void GotoUnloadRoomResourceState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.UnloadRoomResourceState));
        }

        private void InformStorageServerLeaveRoom()
        {
            // The request is sent only if a file room was joined; otherwise nothing is sent.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                LeaveContentRoomData leaveContentRoomData = new LeaveContentRoomData();
                leaveContentRoomData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                leaveContentRoomData.version = Version.GetFullVersion();

                webServiceHelper.LeaveFileRoomRequest(leaveContentRoomData);
            }
        }
    }
}
