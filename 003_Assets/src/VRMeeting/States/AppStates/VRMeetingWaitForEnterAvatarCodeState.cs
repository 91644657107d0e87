/*
 * Runs the screen where the user types an avatar code, or skips to a preset avatar, and then asks
 * for a move to the login-wait state. EnterState subscribes to the two UI events and spawns the
 * menu. A submitted code is registered against the user's TellemexId. On success, the avatar list
 * is downloaded (up to three attempts), the result is stored on the local user, and then the
 * user's snapshot texture is fetched (up to two attempts, and only a timeout is retried).
 * ExitState tears down the menu and the subscriptions that EnterState set up.
 */
using CommonComponent;
using VRAvatar.AvatarData;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Session;
using VRMeeting.Users;
using System.Collections;
using UnityEngine;


namespace VRMeeting.States.AppStates
{
    public class VRMeetingWaitForEnterAvatarCodeState : IState
    {
        WaitForEnterAvatarCodeMenuController waitForEnterAvatarCodeMenuController;

        /// <summary>
        /// Blocks repeat code submissions while a request chain is in flight. It is set just before
        /// registration and cleared only on the failure paths, so the user can then try another
        /// code.
        /// </summary>
        bool isWaitingForAvatarKeyAndTellemexCallback = false;

        /// <summary>
        /// These limits count total attempts, because the counters are pre-incremented or
        /// incremented before the check. Data: failures 1 and 2 retry, and failure 3 reports the
        /// error. Snapshot: failure 1 retries and failure 2 gives up.
        /// </summary>
        const int avatarDataMaxFailedCount = 3;
        const int avatarSnapshotMaxFailedCount = 2;
        int avatarDataFailedCount = 0;
        int avatarSnapshotFailedCount = 0;

        public override void EnterState()
        {

            EventBus.StartListeningEvent<CustomAvatarDigitsEnteredEvent>(OnCustomAvatarDigitsEntered);
            EventBus.StartListeningEvent<SkipToPresetClickedEvent>(OnSkipToPresetClicked);

            // The menu is built in a coroutine, so waitForEnterAvatarCodeMenuController stays null
            // until the frame after EnterState.
            StartCoroutine(ShowWaitForEnterAvatarCodeMenu());
        }

        IEnumerator ShowWaitForEnterAvatarCodeMenu()
        {
            GameObject menuPrefab = VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.waitForEneterAvatarCodePrefab;
            // The menu is spawned at a fixed position and turned 180 degrees about the up axis.
            GameObject waitForEnterAvatarCodeMenu = Object.Instantiate(menuPrefab, new Vector3(0, 0, -2.827f), Quaternion.Euler(180f * Vector3.up));
            // Waits one frame before fetching the controller from the new instance and opening it.
            yield return null;

            waitForEnterAvatarCodeMenuController = waitForEnterAvatarCodeMenu.GetComponent<WaitForEnterAvatarCodeMenuController>();
            waitForEnterAvatarCodeMenuController.Open(null);

            EventBus.TriggerEvent(new UIPageInEvent("FTUE_AvatarCode"));
        }

        public override void ExitState()
        {
            // Destroys the menu object after a short delay instead of at once.
            Object.Destroy(waitForEnterAvatarCodeMenuController.gameObject, 0.01f);

            // Closes the same "FTUE_AvatarCode" page that was announced when the menu opened.
            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_AvatarCode", ""));

            // Unsubscribes the handlers that EnterState added, so they do not fire after this
            // state is left.
            EventBus.StopListeningEvent<CustomAvatarDigitsEnteredEvent>(OnCustomAvatarDigitsEntered);
            EventBus.StopListeningEvent<SkipToPresetClickedEvent>(OnSkipToPresetClicked);
        }

        public override void UpdateState()
        {

        }

        void OnCustomAvatarDigitsEntered(CustomAvatarDigitsEnteredEvent eventArg)
        {
            if (isWaitingForAvatarKeyAndTellemexCallback)
                return;

            waitForEnterAvatarCodeMenuController.EnableLoading();

            // Stores the entered key before the server confirms it. OnGetAvatarDataSucceed later
            // reads this stored value back.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey = eventArg.digits;

            VrMeetingWebServiceHelper service = new VrMeetingWebServiceHelper();

            RegisterAvatarKeyAndTellemexInputData inputData = new RegisterAvatarKeyAndTellemexInputData();
            inputData.AvatarKey = eventArg.digits;
            inputData.TellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            // Set before the request, so a second digits event that arrives during the round trip
            // is ignored.
            isWaitingForAvatarKeyAndTellemexCallback = true;

            // Register the avatar key with the Tellemex id
             service.RegisterAvatarKeyAndTellemexRequest(inputData,
                 (string successMessage) => {
                     Debug.Log($"[VRMeetingWaitForEnterAvatarCodeState::OnCustomAvatarDigitsEntered] RegisterAvatarKeyAndTellemex success");
                     // Resets the counter so that each successful registration gets a full three
                     // download attempts.
                     avatarDataFailedCount = 0;
                     RequestSelfAvatarDataFromServer();
                 },
                 (string failMessage) => {
                     Debug.LogError($"[VRMeetingWaitForEnterAvatarCodeState::OnCustomAvatarDigitsEntered] RegisterAvatarKeyAndTellemex fail: {failMessage}");

                     waitForEnterAvatarCodeMenuController.DisableLoading();
                     waitForEnterAvatarCodeMenuController.SetErrorMessage(failMessage);

                     isWaitingForAvatarKeyAndTellemexCallback = false;
                 });
        }

        void RequestSelfAvatarDataFromServer()
        {
            // The success callback takes no arguments. It reads the downloaded customization data
            // from the creator manager's CurrentAvatarData after the download, and it takes the
            // key stored earlier on the user.
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(
                () => OnGetAvatarDataSucceed(VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData, VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey),
                OnGetAvatarDataFailed);
        }

        void OnGetAvatarDataSucceed(VRAvatarModelData avatarData, string avatarKey)
        {
            Debug.Log($"[VRMeetingWaitForEnterAvatarCodeState::OnGetAvatarDataSucceed] Avatar Key: {avatarKey}");

            // Disabling the spinner is skipped when the controller is gone or was never assigned.
            if (waitForEnterAvatarCodeMenuController)
            {
                waitForEnterAvatarCodeMenuController.DisableLoading();
            }

            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus = UserAvatarInfo.AvatarDataStatus.HasData;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData = avatarData;
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarKey = avatarKey;
            // Set to -1 rather than a preset index such as the 0 that the skip path uses.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = -1;

            // Makes the freshly downloaded customized data the avatar currently in use.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CurrentUsedAvatarData = VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData;

            // Gives the snapshot fetch a fresh retry budget for this chain.
            avatarSnapshotFailedCount = 0;
            RequestSelfAvatarSnapshotFromServer();
        }

        void OnGetAvatarDataFailed(string errorMessage)
        {
            if (++avatarDataFailedCount < avatarDataMaxFailedCount)
            {
                RequestSelfAvatarDataFromServer();
                return;
            }
            waitForEnterAvatarCodeMenuController.DisableLoading();
            waitForEnterAvatarCodeMenuController.SetErrorMessage(errorMessage);
            isWaitingForAvatarKeyAndTellemexCallback = false;
        }

        void RequestSelfAvatarSnapshotFromServer()
        {
            // Stays Requesting until OnGetSnapshotTextureSucceed or OnGetSnapshotFailed sets it to
            // HasData or NoData.
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.Requesting;
            VrMeetingWebServiceHelper service = new VrMeetingWebServiceHelper();

            DownloadAvatarTextureInputData inputData = new DownloadAvatarTextureInputData();
            inputData.TellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;
            inputData.resize = 0;
            service.DownloadAvatarSnapshotTextureRequest(inputData, null,
                OnGetSnapshotTextureSucceed,
                OnGetSnapshotFailed, 20);
        }

        void OnGetSnapshotTextureSucceed(byte[] data, string inLandingPath)
        {
            // A success callback with null or empty bytes counts as NoData, but the flow still
            // moves on.
            if (data != null && data.Length > 0)
            {
                UnityEngine.Debug.Log($"[VRMeetingWaitForEnterAvatarCodeState:OnGetSnapshotTextureSucceed] Download snapshot succeed.");
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.HasData;

                Texture2D tempTexture = GetTexture(data);

                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot = tempTexture;
            }
            else
            {
                UnityEngine.Debug.LogError($"[VRMeetingWaitForEnterAvatarCodeState:OnGetSnapshotTextureSucceed] Snapshot is null.");
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.NoData;
            }

            // The state advances whether or not a snapshot was obtained, so a missing snapshot
            // never blocks login.
            GotoNextState();
        }

        void OnGetSnapshotFailed(string errorMessage)
        {
            avatarSnapshotFailedCount += 1;

            // Only the exact message "Request timeout" is retried. Any other error, or a second
            // failure, records NoData and advances.
            if (errorMessage == "Request timeout" && avatarSnapshotFailedCount < avatarSnapshotMaxFailedCount)
            {
                UnityEngine.Debug.LogError($"[VRMeetingWaitForEnterAvatarCodeState::OnGetSnapshotFailed] Failed count: {avatarSnapshotFailedCount}, keep retrying...");
                RequestSelfAvatarSnapshotFromServer();
            }
            else
            {
                UnityEngine.Debug.Log($"[VRMeetingWaitForEnterAvatarCodeState::OnGetSnapshotFailed] Error Message: {errorMessage}");
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus = UserAvatarInfo.AvatarDataStatus.NoData;
                GotoNextState();
            }
        }

        private Texture2D GetTexture(byte[] bytes)
        {
            // The 16x16 size is only a starting size. Texture2D.LoadImage resizes the texture to
            // the decoded image, and passing true marks it non-readable once it is uploaded.
            Texture2D tempTexture = new Texture2D(16, 16);
            tempTexture.LoadImage(bytes, true);
            return tempTexture;
        }

        /// <summary>
        /// The skip path applies preset index 0 and advances without contacting the server or
        /// checking the in-flight flag.
        /// </summary>
        void OnSkipToPresetClicked(SkipToPresetClickedEvent eventArg)
        {
            VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(0);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = 0;

            GotoNextState();
        }

        void GotoNextState()
        {
            // Requests the transition through the event bus rather than switching states directly.
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitLoginState));
        }
    }
}
