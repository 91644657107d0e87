/*
 * Shows the avatar-code menu, registers the entered code with the user's profile id on a web
 * service, then downloads the avatar snapshot and stores it in the shared user avatar info before
 * moving to the new-lobby landing state. EnterState subscribes to the digits-entered and skip
 * events and starts a coroutine that builds the menu a frame later. A digits event sends the
 * registration, and its success callback continues to the avatar-data step. The data and snapshot
 * callbacks write their results into the shared avatar info, with at most one timeout retry for
 * the snapshot. Cancel, skip and every snapshot outcome end by requesting the landing state.
 * ExitState removes the subscriptions, the cancel callback and the menu that EnterState and the
 * coroutine set up.
 */
using CommonComponent;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRAvatar.AvatarData;
using VRAvatar.Sampleservices.AvatarAPIv1;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingNewLobbyWaitForEnterAvatarCodeState : IState
    {
        private WaitForEnterAvatarCodeMenuController waitForEnterAvatarCodeMenuController;
        /// <summary>
        /// Set just before a registration request is sent, so further digit entries are ignored
        /// while it is in flight; the failure callback clears it so another code can be tried.
        /// </summary>
        private bool isWaitingForAvatarKeyAndTellemexCallback = false;
        const int avatarDataMaxFailedCount = 3;
        /// <summary>
        /// Snapshot attempts allowed per avatar-data success: with 2, a first timeout raises the
        /// counter to 1 and retries (1 &lt; 2), and a second timeout raises it to 2 and gives up.
        /// </summary>
        const int avatarSnapshotMaxFailedCount = 2;
        private int avatarDataFailedCount = 0;
        /// <summary>
        /// Reset to 0 in OnGetAvatarDataSucceed before the first snapshot request, so each
        /// avatar-data success starts a fresh retry budget.
        /// </summary>
        private int avatarSnapshotFailedCount = 0;

        public override void EnterState()
        {
            EventBus.StartListeningEvent<CustomAvatarDigitsEnteredEvent>(OnCustomAvatarDigitsEntered);
            EventBus.StartListeningEvent<SkipToPresetClickedEvent>(OnSkipToPresetClicked);
            // The menu is built in a coroutine, so the controller field stays unset until the
            // coroutine resumes on the next frame.
            StartCoroutine(ShowWaitForEnterAvatarCodeMenu());
        }

        private IEnumerator ShowWaitForEnterAvatarCodeMenu()
        {
            GameObject waitForEnterAvatarCodeMenuPrefab = VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.waitForEneterAvatarCodePrefab;
            // Placed at a fixed point in front of the origin and turned half a turn about the
            // vertical axis.
            GameObject waitForEnterAvatarCodeMenu = GameObject.Instantiate(waitForEnterAvatarCodeMenuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(180 * Vector3.up));

            // Resumes on the next frame, after the new object has had its first update cycle,
            // before the controller is fetched and opened.
            yield return null;

            waitForEnterAvatarCodeMenuController = waitForEnterAvatarCodeMenu.GetComponent<WaitForEnterAvatarCodeMenuController>();
            waitForEnterAvatarCodeMenuController.Open();
            // The cancel button is shown only when a snapshot is already stored; without one, the
            // user leaves this menu by entering a code or by skipping.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus == UserAvatarInfo.AvatarDataStatus.HasData)
            {
                waitForEnterAvatarCodeMenuController.SetCancelButtonActive(true);
            }
            else
            {
                waitForEnterAvatarCodeMenuController.SetCancelButtonActive(false);
            }

            // Removed again in ExitState, before the menu object is destroyed.
            waitForEnterAvatarCodeMenuController.CancelCallback += CancelCallback;
            // Paired with the page-out event that ExitState raises for the same page name.
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_AvatarCode"));
        }

        public override void ExitState()
        {
            waitForEnterAvatarCodeMenuController.CancelCallback -= CancelCallback;
            GameObject.Destroy(waitForEnterAvatarCodeMenuController.gameObject);
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_AvatarCode", ""));
            EventBus.StopListeningEvent<CustomAvatarDigitsEnteredEvent>(OnCustomAvatarDigitsEntered);
            EventBus.StopListeningEvent<SkipToPresetClickedEvent>(OnSkipToPresetClicked);
        }

        public override void UpdateState()
        {
        }

        private void CancelCallback()
        {
            GotoNextState();
        }

        /// <summary>
        /// Starts the registration of a typed avatar code; the guard flag drops repeat entries
        /// until the current request fails.
        /// </summary>
        private void OnCustomAvatarDigitsEntered(CustomAvatarDigitsEnteredEvent eventArg)
        {
            if (isWaitingForAvatarKeyAndTellemexCallback == true)
            {
                return;
            }
            waitForEnterAvatarCodeMenuController.EnableLoading();
            // The key is written to the shared user info before the server answers, so it holds
            // the typed code even when registration fails.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey = eventArg.digits;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            RegisterAvatarKeyAndTellemexInputData inputData = new RegisterAvatarKeyAndTellemexInputData();
            inputData.AvatarKey = eventArg.digits;
            inputData.TellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            isWaitingForAvatarKeyAndTellemexCallback = true;

            vrMeetingWebServiceHelper.RegisterAvatarKeyAndTellemexRequest(inputData
                , (successMessage) => {
                    Debug.Log("[VRMeetingWaitForEnterAvatarCodeState::OnCustomAvatarDigitsEntered] RegisterAvatarKeyAndTellemex success");
                    // Clears the avatar-data failure counter and moves on to fetching the avatar
                    // data.
                    avatarDataFailedCount = 0;
                    RequestSelfAvatarDataFromServer();
                }
                , (failMessage) => { 
                    Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState::OnCustomAvatarDigitsEntered] RegisterAvatarKeyAndTellemex fail: " + failMessage);
                    // On failure the spinner is removed and the server message is shown in the
                    // menu; the state stays here so the user can retry.
                    waitForEnterAvatarCodeMenuController.DisableLoading();
                    waitForEnterAvatarCodeMenuController.SetErrorMessage(failMessage);
                    isWaitingForAvatarKeyAndTellemexCallback = false;
                    return;
                });
        }

        private void RequestSelfAvatarDataFromServer()
        {
            Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState::RequestSelfAvatarDataFromServer] The function is empty!!!");
        }

        private void OnGetAvatarDataSucceed(VRAvatarModelData avatarData, string avatarKey)
        {
            Debug.Log("[VRMeetingWaitForEnterAvatarCodeState::OnGetAvatarDataSucceed] Avatar Key: " + avatarKey);
            // Unity's bool check on the controller is false once the menu has been destroyed, so a
            // callback arriving after ExitState skips the UI call but still stores the data.
            if (waitForEnterAvatarCodeMenuController)
            {
                waitForEnterAvatarCodeMenuController.DisableLoading();
            }

            // Marks the customized data as present and makes it the one in use; the index is set
            // to -1 alongside this.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus = UserAvatarInfo.AvatarDataStatus.HasData;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData = avatarData;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey = avatarKey;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = -1;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData;

            avatarSnapshotFailedCount = 0;
            // With the counter just reset, the snapshot download gets its full retry budget.
            RequestSelfAvatarSnapshotFromServer();
        }

        private void OnGetAvatarDataFailed(string errorMessage)
        {
            Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState::OnGetAvatarDataFailed] The function is empty!!!");
        }

        private void RequestSelfAvatarSnapshotFromServer()
        {
            // Marked as Requesting while the download runs; every outcome overwrites this with
            // HasData or NoData.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.Requesting;
            VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
            DownloadAvatarTextureInputData inputData = new DownloadAvatarTextureInputData();
            inputData.TellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            inputData.resize = 0;
            // Completion goes to OnGetSnapshotTextureSucceed and errors to OnGetSnapshotFailed;
            // both lead to the landing state.
            vrMeetingWebServiceHelper.DownloadAvatarSnapshotTextureRequest(inputData, null
                , new WebRequestDownloadComplete(OnGetSnapshotTextureSucceed)
                , new CallbackDefs.StringDelegate(OnGetSnapshotFailed), 20);
        }

        void OnGetSnapshotTextureSucceed(byte[] data, string inLandingPath)
        {
            

            // A null or zero-length payload counts as no snapshot; either branch then leaves for
            // the landing state.
            if (data != null && data.Length > 0)
            {
                Debug.Log("[VRMeetingWaitForEnterAvatarCodeState:OnGetSnapshotTextureSucceed] Download snapshot succeed.");
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.HasData;
                Texture2D snapshotTexture = GetTexture(data);
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot = snapshotTexture;
            }
            else
            {
                Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState:OnGetSnapshotTextureSucceed] Snapshot is null.");
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.NoData;
            }

            GotoNextState();
        }

        private void OnGetSnapshotFailed(string errorMessage)
        {
            avatarSnapshotFailedCount++;
            // Only an error text exactly equal to "Request timeout" is retried; any other error
            // gives up on the first failure.
            if (errorMessage == "Request timeout" && avatarSnapshotFailedCount < avatarSnapshotMaxFailedCount)
            {
                Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState::OnGetSnapshotFailed] Failed count: " + avatarSnapshotFailedCount + ", keep retrying...");
                RequestSelfAvatarSnapshotFromServer();
                return;
            }
            Debug.Log("[VRMeetingWaitForEnterAvatarCodeState::OnGetSnapshotFailed] Error Message: " + errorMessage);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.NoData;
            GotoNextState();
        }

        private Texture2D GetTexture(byte[] bytes)
        {
            // The 16x16 size is only a starting size for the texture that LoadImage then fills.
            Texture2D snapshotTexture = new Texture2D(16, 16);
            snapshotTexture.LoadImage(bytes); //..this will auto-resize the texture dimensions.
            snapshotTexture.Apply();
            return snapshotTexture;
        }

        /// <summary>
        /// Leaves for the landing state without registering any code or changing the stored avatar
        /// info.
        /// </summary>
        private void OnSkipToPresetClicked(SkipToPresetClickedEvent eventArg)
        {
            Debug.LogError("[VRMeetingWaitForEnterAvatarCodeState::OnSkipToPresetClicked] The function is empty!!!");
            GotoNextState();
        }

        /// <summary>
        /// Every exit from this state goes through this single landing-state request on the event
        /// bus.
        /// </summary>
        private void GotoNextState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.NewLobbyLandingState));
        }
    }
}
