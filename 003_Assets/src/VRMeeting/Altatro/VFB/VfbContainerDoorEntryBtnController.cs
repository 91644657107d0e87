/*
 * Drives a door-style entry button that takes the user from the current place into another room
 * named by a room token. SetData asks the server for the target room's data, then checks the
 * room's lock status and starts its scene download, switching clickability through SetCanClick at
 * each stage. A click, or WaitCanClickThenOnDoorBtnClick, which polls until the button is ready,
 * records the chosen organisation and calls TransitToOtherRoom. That method either leaves the
 * current meeting room through a window-handling helper and hands over to the room-to-room
 * manager, or loads the target scene directly. Event bus listeners, active while enabled, feed
 * published window and model counts into that same helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using VRMeeting.Session;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Events.UI;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Dialog;
using VRMeeting.Notification;
using VRMeeting.NewLobby;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.SceneAssetDownload;

namespace VRMeeting.Altatro.VFB
{
    /// <summary>
    /// Builds on the base entry button, which supplies the data field that SetData fills and every
    /// later step reads for the room token, org id and custom scene key.
    /// </summary>
    public class VfbContainerDoorEntryBtnController : VfbContainerEntryBtnController
    {
        /// <summary>
        /// Shown while the button cannot be clicked; SetCanClick keeps it the inverse of canClick.
        /// </summary>
        [SerializeField] private GameObject loadingBlocker = null;
        /// <summary>
        /// Enabled only while the button can be clicked, so pointing at the door does nothing
        /// during loading.
        /// </summary>
        [SerializeField] private Collider pointAtCollider = null;

        /// <summary>
        /// Both telemetry values are sent when the room is entered without leaving a meeting room
        /// first, either directly or after the asset bundle is ready.
        /// </summary>
        [SerializeField] private TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod joinRoomMethod;
        [SerializeField] private RoomCategory joinRoomCategory;

        [SerializeField] private Renderer previewRenderer = null;

        /// <summary>
        /// Receives the target room's custom scene and UGC scene id once the server returns room
        /// data.
        /// </summary>
        [SerializeField] private PortalDownloadAssetControllerForDoor downloadProgressUi = null;

        /// <summary>
        /// Shader property on the preview renderer's material that receives the scene preview
        /// image.
        /// </summary>
        private const string matTextureParamName = "_PreviewImage01";

        /// <summary>
        /// Target room data from the server; set on a successful response and reset to null when
        /// the response is missing or reports failure.
        /// </summary>
        private FileRoomData nextRoomData = null;
        private bool isMute = false;
        /// <summary>
        /// Gate for TransitToOtherRoom and for the auto-enter coroutine; changed only through
        /// SetCanClick so the blocker and collider stay in step.
        /// </summary>
        private bool canClick = false;
        /// <summary>
        /// Created lazily in SetData and reused; the PDS event handlers and the leave-room path
        /// both write into it.
        /// </summary>
        VfbHandleWindowHelper vfbHandleWinHelper = null;
        /// <summary>
        /// Set true by the scene download check callback whatever the result; the auto-enter
        /// coroutine waits on it before entering.
        /// </summary>
        private bool isCheckedSceneDownload = false;
        private bool isCheckedSceneDownloadFail = false;
        /// <summary>
        /// Handle of the running auto-enter coroutine, kept so a second request can stop the first
        /// instead of running two.
        /// </summary>
        private Coroutine waitCanClickCoroutine = null;

        /// <summary>
        /// Continuation stored by GetFileRoomDataByRoomTokenFromServer and run once after a
        /// successful response, then cleared.
        /// </summary>
        CallbackDefs.VoidDelegate getFileRoomDataByRoomTokenFromServerCb = null;

        /// <summary>
        /// Set once a transit starts and not reset anywhere in this class, so later clicks on the
        /// same instance return early.
        /// </summary>
        private bool transitedToOtherRoom = false;

        private void OnEnable()
        {
            // Trigger menu focus
            CommonComponent.EventBus.TriggerEvent(new MenuFocusEvent(gameObject.transform.name));

            // These handlers write into vfbHandleWinHelper, which SetData creates.
            CommonComponent.EventBus.StartListeningEvent<PDSReturnSelfPublishedWindowNumEvent>(OnPDSReturnSelfPublishedWindowNumEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSReturnSelfStreamingPublishedWindowNumEvent>(OnPDSReturnSelfStreamingPublishedWindowNumEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSReturnSelf3DModelNumEvent>(OnPDSReturnSelf3DModelNumEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent>(OnPDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorCompleteEvent);
        }

        private void OnDisable()
        {
            // Unsubscribes the same five handlers so a disabled or destroyed button no longer
            // receives PDS counts.
            CommonComponent.EventBus.StopListeningEvent<PDSReturnSelfPublishedWindowNumEvent>(OnPDSReturnSelfPublishedWindowNumEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSReturnSelfStreamingPublishedWindowNumEvent>(OnPDSReturnSelfStreamingPublishedWindowNumEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSReturnSelf3DModelNumEvent>(OnPDSReturnSelf3DModelNumEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent>(OnPDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent>(OnPDSMakeSelfPublishModelIsRoomCreatorCompleteEvent);

            // Trigger menu leave focus
            CommonComponent.EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.transform.name));
        }

        /// <summary>
        /// Resets the download check state, stores the entry, then chains server requests: room
        /// data by token, then lock status, then the scene download check. The button stays
        /// unclickable until the lock status request answers or the room data request errors.
        /// </summary>
        public override void SetData(OrgMeetingAndTypeModel inData)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][SetData][Enter]");

            // Cleared before each new entry so the auto-enter coroutine cannot act on a previous
            // room's download result.
            isCheckedSceneDownload = false;
            isCheckedSceneDownloadFail = false;

            data = inData;

            if (vfbHandleWinHelper == null)
            {
                vfbHandleWinHelper = new VfbHandleWindowHelper();
            }

            // Without a room token nothing is requested, so canClick is never set by this path.
            if (!string.IsNullOrEmpty(data.roomToken))
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][SetData] Found room token");
                // The preview comes from the entry's own custom scene key, before the server has
                // confirmed the room.
                ShowPreviewTexture(data.customScene);
                SetCanClick(false);
                // The delegate runs only when the server reports success; it checks the token
                // again because an empty token cannot be used for the lock status check.
                GetFileRoomDataByRoomTokenFromServer(delegate {
                    if (nextRoomData != null && !string.IsNullOrEmpty(nextRoomData.token))
                    {
                        // Keeps the button blocked while the lock status request is in flight; its
                        // completion or failure re-enables it.
                        SetCanClick(false);
                        CheckMeetingRoomLocked(nextRoomData.token);
                        // Passed a null callback, so nothing here waits on that result.
                        CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveOrgMeetingTypeByRoomToken(nextRoomData.token, null);

                        // Set data to progress ui
                        if (null != downloadProgressUi)
                        {
                            downloadProgressUi.SetSceneCustom(nextRoomData.customScene);
                            downloadProgressUi.SetSceneUgcId(nextRoomData.ugcSceneId);
                        }
                    }
                });
            }
            else
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][SetData] No room token");
            }

            Debug.Log("[VfbContainerDoorEntryBtnController][SetData][Leave]");
        }

        /// <summary>
        /// Selects the entry's organisation as the user's current one, saves the selection with the
        /// room token and then tries the transit, which may still return early if the scene is
        /// downloading or the button is blocked.
        /// </summary>
        public void OnDoorBtnClick()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnDoorBtnClick][Enter]");

            // Refreshes the meeting lists of all organisations the user belongs to; this method
            // does not wait for the result.
            CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfSelfBelongedOrgs();
            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = data.orgId;

            // Linear search of the user's organisations for the chosen id; the first match sets
            // the display name. With no match OrgName keeps whatever value it had before.
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; ++i)
            {
                if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id == VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId)
                {
                    VRMeetingDataManager.instance.UsersData.Me.Profile.OrgName = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].name;
                    break;
                }
            }
            CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.SaveUserSelectedOrgAndContainer(VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId, data.roomToken);

            TransitToOtherRoom();

            Debug.Log("[VfbContainerDoorEntryBtnController][OnDoorBtnClick][Leave]");
        }

        /// <summary>
        /// Closes this door; when the user is currently in a personal office it first brings back
        /// the container selection UI.
        /// </summary>
        public void OnCloseBtnClick()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnCloseBtnClick][Enter]");

            if (null != VRMeetingDataManager.instance.SessionData &&
                null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                Vector3 containerPos = VRMeetingUserLoginManager.instance.GetLoginMenuTransform().position;
                Vector3 camPos = CommonComponent.VRSystem.instance.CameraRigRoot.transform.position;
                // Keeps the login menu's x and y and puts the new UI halfway along z between menu
                // and camera rig; for example menu z 4 and rig z 0 give z 2.
                Vector3 newPos = new Vector3(containerPos.x, containerPos.y, (containerPos.z + camPos.z) / 2);
                CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CreateNewContainerSelectionUi(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo,
                    newPos, VRMeetingUserLoginManager.instance.GetLoginMenuTransform().rotation.eulerAngles);
            }

            // Destroying the object also stops its coroutines and runs OnDisable, which removes
            // the event listeners.
            Destroy(gameObject);

            Debug.Log("[VfbContainerDoorEntryBtnController][OnCloseBtnClick][Leave]");
        }

        /// <summary>
        /// Starts the automatic entry path; calling it again restarts the wait rather than running
        /// two coroutines side by side.
        /// </summary>
        public void WaitCanClickThenOnDoorBtnClick()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickThenOnDoorBtnClick][Enter]");

            if (null != waitCanClickCoroutine)
            {
                StopCoroutine(waitCanClickCoroutine);
                waitCanClickCoroutine = null;
            }

            waitCanClickCoroutine = StartCoroutine(WaitCanClickCoroutine());

            Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickThenOnDoorBtnClick][Leave]");
        }

        /// <summary>
        /// Enters the room once every precondition holds: the button became clickable within 30
        /// seconds, the scene is not downloading and did not fail, a version was received, and the
        /// download check passed. Each failure ends the coroutine without entering.
        /// </summary>
        private IEnumerator WaitCanClickCoroutine()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine][Enter]");

            float tempTimer = 0;
            // Uses unscaled time so a paused or slowed time scale does not stretch the limit; at
            // about 72 frames per second the limit is roughly 2160 frames.
            while (false == canClick && tempTimer < 30)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            // Reaching here with the timer at 30 or more means canClick never turned true in time.
            if (tempTimer >= 30)
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] Wait canClick timeout");
                yield break;
            }

            // Wait scene download finish
            while (CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloading(data.customScene))
            {
                yield return null;
            }

            // A failed download only logs here; the user can click again, and TransitToOtherRoom
            // will start a re-download.
            if (CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloadFail(data.customScene))
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] IsSceneAssetDownloadFail");
            }
            else
            {
                yield return null;

                // Check version control
                while (null == VRMeetingVersionControlManager.instance)
                {
                    yield return null;
                }
                while (false == VRMeetingVersionControlManager.instance.IsGotVersion)
                {
                    yield return null;
                }

                // Check version before go in
                if (false == VRMeetingVersionControlManager.instance.IsMinorVersionValid)
                {
                    Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] Version invalid");
                    // Ask minor version update
                    if (VRMeetingDialogManager.instance.IsAltatroHomeDialogueOpen("STRING_MessageMenu_VersionCheck_Title_NonBlock"))
                    {
                        Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] Ask minor version update dialogue is showing, no need auto enter container");
                        yield break;
                    }
                }

                // This wait has no time limit; it ends when the scene download check callback sets
                // the flag or when the coroutine is stopped.
                while (false == isCheckedSceneDownload)
                {
                    yield return null;
                }

                if (isCheckedSceneDownloadFail)
                {
                    Debug.LogError("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] Scene download fail");
                    yield break;
                }

                Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine] OnDoorBtnClick");
                OnDoorBtnClick();
            }

            Debug.Log("[VfbContainerDoorEntryBtnController][WaitCanClickCoroutine][Leave]");
        }

        /// <summary>
        /// Stores the continuation, then sends the room token and the entry's part code as password
        /// to the join-by-token request; the answer arrives in one of the two handlers below.
        /// </summary>
        private void GetFileRoomDataByRoomTokenFromServer(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][GetFileRoomDataByRoomTokenFromServer][Enter]");
            getFileRoomDataByRoomTokenFromServerCb = inCb;
            EnterContentRoomByTokenData tempData = new EnterContentRoomByTokenData();
            tempData.roomToken = data.roomToken;
            tempData.password = data.partCode;
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            tempHelper.JoinFileRoomByTokenRequest(tempData, OnGetFileRoomDataByRoomTokenFromServerComplete, OnGetFileRoomDataFromServerError);
            Debug.Log("[VfbContainerDoorEntryBtnController][GetFileRoomDataByRoomTokenFromServer][Leave]");
        }

        /// <summary>
        /// Treats a null response or one whose success flag is false as an error; in that case
        /// nextRoomData is cleared and the stored continuation is kept but not run.
        /// </summary>
        private void OnGetFileRoomDataByRoomTokenFromServerComplete(FileRoomData inData)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnGetFileRoomDataByRoomTokenFromServerComplete][Enter]");
            bool hasErr = true;
            string errStr = "";

            nextRoomData = inData;

            if (null != nextRoomData)
            {
                // Success comes from the response's own flag, so a non-null response can still
                // count as an error.
                hasErr = !nextRoomData.success;
                errStr = nextRoomData.error;
                Debug.Log("[VfbContainerDoorEntryBtnController][OnGetFileRoomDataByRoomTokenFromServerComplete] nextRoomData");
            }
            else
            {
                errStr = "No file room data";
            }

            if (hasErr)
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][OnGetFileRoomDataByRoomTokenFromServerComplete] Join file room by id failed, err : " + errStr);
                nextRoomData = null;
                return;
            }

            // The continuation is cleared after running so a repeated response cannot run it
            // twice.
            if(null != getFileRoomDataByRoomTokenFromServerCb)
            {
                getFileRoomDataByRoomTokenFromServerCb();
                getFileRoomDataByRoomTokenFromServerCb = null;
            }

        }

        /// <summary>
        /// On a request error the button is made clickable again, though nextRoomData stays as it
        /// was.
        /// </summary>
        private void OnGetFileRoomDataFromServerError(string inErr)
        {
            Debug.LogError("[VfbContainerDoorEntryBtnController][OnGetFileRoomDataFromServerError] inErr : " + inErr);
            SetCanClick(true);
        }

        /// <summary>
        /// Asks the lock status service about the target room; the reply string decides in the
        /// completion handler whether the door may open.
        /// </summary>
        private void CheckMeetingRoomLocked(string inRoomToken)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][CheckMeetingRoomLocked][Enter]");
            RetrieveMeetingRoomLockStatusInputData tempData = new RetrieveMeetingRoomLockStatusInputData();
            tempData.roomToken = inRoomToken;
            VrMeetingWebServiceHelperForLockStatus tempHelper = new VrMeetingWebServiceHelperForLockStatus();
            tempHelper.RetrieveMeetingRoomLockStatusRequest(tempData, OnRetrieveMeetingRoomLockStatusComplete, OnRetrieveMeetingRoomLockStatusFailed);
            Debug.Log("[VfbContainerDoorEntryBtnController][CheckMeetingRoomLocked][Leave]");
        }

        /// <summary>
        /// The button is enabled first and disabled again only when the room is locked for this
        /// user.
        /// </summary>
        private void OnRetrieveMeetingRoomLockStatusComplete(string inStr)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete]");

            SetCanClick(true);
            bool tempAllowToOpen = true;

            // Only a reply exactly equal to the quoted string lock counts as locked; any other
            // reply, including an empty one, is treated as open.
            if ("\"lock\"" == inStr)
            {
                // A locked room still opens for the user who created it.
                if (CommonComponent.SocialManager.instance.IsSignInAccount(nextRoomData.creator))
                {
                    tempAllowToOpen = true;
                    Debug.Log("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete] It's locked, but creator is me, allow open");
                }
                else
                {
                    tempAllowToOpen = false;
                }
            }

            Debug.Log("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete] tempAllowToOpen : " + tempAllowToOpen.ToString());

            if (tempAllowToOpen)
            {
                // Download scene before goto meeting room
                CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.CheckToDownloadSceneAsset(
                    nextRoomData.customScene, nextRoomData.ugcSceneId, (bool result, string msg) =>
                    {
                        Debug.Log(string.Format("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete] Scene downloaded.. result:{0}, msg:{1}", result, msg));
                        isCheckedSceneDownload = true;

                        if (result)
                        {
                            Debug.Log("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete] Auto transit");
                            isCheckedSceneDownloadFail = false;
                        }
                        else
                        {
                            Debug.LogError(string.Format("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusComplete] Scene downloaded fail: sceneKey: {0}, ugcID: {1}",nextRoomData.customScene, nextRoomData.ugcSceneId));
                            isCheckedSceneDownloadFail = true;
                        }
                    }
                );
            }
            else
            {
                // A locked room leaves the button blocked and tells the user through a
                // notification; no download check runs, so isCheckedSceneDownload stays false.
                SetCanClick(false);
                VRMeetingNotificationManager.instance.ShowRoomLockedNotification();
                return;
            }
        }

        /// <summary>
        /// A lock status failure only re-enables the button; no download check runs, so the
        /// auto-enter coroutine keeps waiting.
        /// </summary>
        private void OnRetrieveMeetingRoomLockStatusFailed(string inErr)
        {
            Debug.LogError("[VfbContainerDoorEntryBtnController][OnRetrieveMeetingRoomLockStatusFailed] inErr : " + inErr);
            SetCanClick(true);
        }

        /// <summary>
        /// Checks run in order: scene still downloading, download failed (start a re-download),
        /// button blocked, already transited, no room data. Only after all pass, and only when the
        /// room has a password and a token or room id, does it move to the room.
        /// </summary>
        public void TransitToOtherRoom()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom]");

            // These download checks use the entry's custom scene key, not the one from the
            // server's room data.
            if (CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloading(data.customScene))
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Scene is downloading: " + data.customScene);
                return;
            }

            if (CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsSceneAssetDownloadFail(data.customScene))
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Scene downloaded error, download it again: " + data.customScene);
                CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.ReDownloadSceneAssetHandler(data.customScene);
                return;
            }

            if (false == canClick)
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] canClick : " + canClick.ToString());
                return;
            }

            Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] transitedToOtherRoom : " + transitedToOtherRoom.ToString());

            // Prevent transit several times, cuz both id and token may exist
            if (transitedToOtherRoom)
            {
                return;
            }
            // The flag is set before the room data check, so a transit that stops at that check
            // also blocks later attempts on this instance.
            transitedToOtherRoom = true;

            // Check file room data if it's successfully get
            bool tempGetFileRoomData = false;
            if (null != nextRoomData)
            {
                tempGetFileRoomData = true;
            }
            if (false == tempGetFileRoomData)
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] nextRoomData is null, get room data failed.");
                return;
            }

            // Check password
            bool tempHasPassword = false;
            if (false == string.IsNullOrEmpty(nextRoomData.password))
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Found room pwd");
                tempHasPassword = true;
            }
            else
            {
                Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Not found room token and pwd, try to use deep link or uri");
            }

            // Every branch that moves the user sits under this password check.
            if (tempHasPassword)
            {
                bool tempHasRoomId = false;

                // Check room id
                if (false == string.IsNullOrEmpty(nextRoomData.token) || false == string.IsNullOrEmpty(nextRoomData.roomId))
                {
                    Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Found room token or id, goto the legacy agenda list or enter roomId way");
                    tempHasRoomId = true;
                }

                if (tempHasRoomId)
                {
                    // We save roomToken or roomId first, MeetingSceneManager will use this to request file room data
                    if (false == string.IsNullOrEmpty(nextRoomData.token))
                    {
                        Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Found room token");
                        CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = nextRoomData.token;
                        if (null != nextRoomData)
                        {
                            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = nextRoomData.roomId;
                        }
                    }
                    else if (false == string.IsNullOrEmpty(nextRoomData.roomId))
                    {
                        Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Found room id");
                        CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = nextRoomData.roomId;
                        if (null != nextRoomData)
                        {
                            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = nextRoomData.token;
                        }
                    }
                    else
                    {
                        Debug.LogError("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] Found password but no room id nor token!");
                        return;
                    }

                    // In meeting room, so we need to leave current room first
                    if ((int)VRMeetingStateEnum.OnlineRoomState == VRMeetingStateManager.instance.GetCurStateId())
                    {
                        // The fade runs as its own coroutine alongside the leave flow; nothing
                        // here waits for it.
                        StartCoroutine(FadeOutToLogoCoroutine());

                        Debug.Log("[VfbContainerDoorEntryBtnController][TransitToOtherRoom] client is in meeting room, so leave room first.");

                        // Show window auto handle menu
                        if (null != vfbHandleWinHelper.HandleWindowThenLeaveRoomCoroutine)
                        {
                            StopCoroutine(vfbHandleWinHelper.HandleWindowThenLeaveRoomCoroutine);
                            vfbHandleWinHelper.HandleWindowThenLeaveRoomCoroutine = null;
                        }

                        // The helper decides when to run the delegate, after its window handling;
                        // the delegate then hands the target room to the room-to-room manager
                        // before leaving.
                        vfbHandleWinHelper.HandleWindowThenLeaveRoomCoroutine = StartCoroutine(vfbHandleWinHelper.WaitHandleWindowThenLeaveRoomCoroutine(delegate 
                        {
                            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = true;
                            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = nextRoomData.password;
                            CommonComponent.ManagerComponent<VRMeetingRoomToRoomManager>.Instance.NextFileRoomData = nextRoomData;
                            LeaveMeetingRoom();

                            // Sends an Android intent with this fixed argument after the leave has
                            // been requested.
                            AndroidIntentUtils.SetupIntentImgThenSend(30100);
                        }));
                    }
                    // Otherwise load room directly
                    else 
                    {
                        // Maps the target room's custom scene to a scene name to decide whether it
                        // comes from an asset bundle.
                        string sceneName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, nextRoomData.customScene);
                        if (CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsAssetBundleScene(sceneName))
                        {
                            // Asset bundle scenes wait until the asset is ready;
                            // OnWaitingForAssetReady then loads the scene and sends the same
                            // events as the branch below.
                            CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.WaitingForAssetReady(
                                nextRoomData.customScene, OnWaitingForAssetReady);
                        }
                        else
                        {
                            // Non-bundle scenes go straight to the start-meeting flow through the
                            // lobby button event.
                            VRMeetingVoiceChatManager.instance.SetJoinMeetingByMuted(isMute);

                            // Trigger the event of "Portal" used
                            CommonComponent.EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(joinRoomMethod));
                            CommonComponent.EventBus.TriggerEvent(new TelemetryRoomCategoryEvent(joinRoomCategory));

                            CommonComponent.EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.StartMeetingBtn));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns on the portal fader flag and then waits for the screen fader coroutine, with the
        /// logo shown.
        /// </summary>
        private IEnumerator FadeOutToLogoCoroutine()
        {
            // Trigger fader to black
            VRMeetingScreenFaderManager.instance.IsPortalCalledFader = true;
            bool tempDisplayLogo = true;

            // Wait until fader finish
            yield return VRMeetingScreenFaderManager.instance.AddScreenFaderCoroutine(this, 0.5f, 5.0f, tempDisplayLogo);
        }

        /// <summary>
        /// Clears the personal office markers on the session room data and the app flow data before
        /// leaving. With a fast pass ticket the application is stopped instead of changing state.
        /// </summary>
        private void LeaveMeetingRoom()
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][LeaveMeetingRoom][Enter]");
            if (null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice = false;
            }
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = false;
            Debug.Log("[VfbContainerDoorEntryBtnController][LeaveMeetingRoom] directlyGoToPersonalOffice: " + VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice.ToString());

            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                VRMeetingErrorHandlingManager.instance.StopApplication();
            }
            else
            {
                // Trigger the event of "Portal" used
                CommonComponent.EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.Portal));

                CommonComponent.EventBus.TriggerEvent(new MenuItemSelectEvent());

                // call the logic to leave meeting room
                CommonComponent.EventBus.TriggerEvent(new StateToChangeEvent((int)VRMeetingStateEnum.RoomDisconnectionState));

            }
            Debug.Log("[VfbContainerDoorEntryBtnController][LeaveMeetingRoom][Leave]");
        }

        /// <summary>
        /// Runs once the asset bundle wait finishes; a false result does nothing, leaving the user
        /// where they are.
        /// </summary>
        private void OnWaitingForAssetReady(bool bResult)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnWaitingForAssetReady][Enter] bResult : " + bResult.ToString());
            if (bResult)
            {
                string sceneName = VRMeetingSceneManager.instance.GetNameOfScene(VRMeetingScene.RoomScene, nextRoomData.customScene);
                // The scene is loaded before the mute setting and events are sent, matching the
                // order the non-bundle branch uses for its events.
                CommonComponent.ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.LoadScene(sceneName, true);

                VRMeetingVoiceChatManager.instance.SetJoinMeetingByMuted(isMute);

                // Trigger the event of "Portal" used
                CommonComponent.EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(joinRoomMethod));
                CommonComponent.EventBus.TriggerEvent(new TelemetryRoomCategoryEvent(joinRoomCategory));

                CommonComponent.EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.StartMeetingBtn));
            }
            Debug.Log("[VfbContainerDoorEntryBtnController][OnWaitingForAssetReady][Leave]");
        }

        /// <summary>
        /// Keeps three things in step: the canClick flag, the loading blocker shown when clicks are
        /// blocked, and the collider enabled only when clicks are allowed.
        /// </summary>
        private void SetCanClick(bool inCanClick)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][SetCanClick][Enter] inCanClick : " + inCanClick.ToString());
            canClick = inCanClick;

            loadingBlocker.SetActive(!inCanClick);
            pointAtCollider.enabled = inCanClick;
            Debug.Log("[VfbContainerDoorEntryBtnController][SetCanClick][Leave]");
        }

        /// <summary>
        /// Requests the preview image for a custom scene or UGC id and puts it on the renderer's
        /// material when the image arrives.
        /// </summary>
        public void ShowPreviewTexture(string inSceneName)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][ShowPreviewTexture] inSceneName : " + inSceneName);
            if (null != previewRenderer)
            {
                CommonComponent.ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(inSceneName,
                    delegate (Texture2D inTex, string inCustomSceneName)
                    {
                        // Set texture to this previewImg
                        previewRenderer.material.SetTexture(matTextureParamName, inTex);
                    }
                );
            }
            else
            {
                Debug.LogError("[VfbContainerDoorEntryBtnController][ShowPreviewTexture] No previewRenderer");
            }
        }

        /// <summary>
        /// The helper keeps these counts for its window handling before leaving the room.
        /// </summary>
        void OnPDSReturnSelfPublishedWindowNumEvent(PDSReturnSelfPublishedWindowNumEvent inEvent)
        {
            vfbHandleWinHelper.SelfPublishedWinNum = inEvent.number;
            Debug.Log("[VfbContainerDoorEntryBtnController][OnPDSReturnSelfPublishedWindowNumEvent] selfPublishedWinNum : " + vfbHandleWinHelper.SelfPublishedWinNum.ToString());
        }

        void OnPDSReturnSelfStreamingPublishedWindowNumEvent(PDSReturnSelfStreamingPublishedWindowNumEvent inEvent)
        {
            vfbHandleWinHelper.SelfPublishedStreamingWinNum = inEvent.number;
            Debug.Log("[VfbContainerDoorEntryBtnController][OnPDSReturnSelfStreamingPublishedWindowNumEvent] selfPublishedStreamingWinNum : " + vfbHandleWinHelper.SelfPublishedStreamingWinNum.ToString());
        }

        void OnPDSReturnSelf3DModelNumEvent(PDSReturnSelf3DModelNumEvent inEvent)
        {
            vfbHandleWinHelper.Self3DModelNum = inEvent.number;
            Debug.Log("[VfbContainerDoorEntryBtnController][OnPDSReturnSelf3DModelNumEvent] self3DModelNum : " + vfbHandleWinHelper.Self3DModelNum.ToString());
        }

        /// <summary>
        /// Clears the helper's sending flag when the PDS reports that making self-published windows
        /// room-creator-owned is complete.
        /// </summary>
        void OnPDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent(PDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent inEvent)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnPDSMakeSelfPublishWindowIsRoomCreatorCompleteEvent]");
            vfbHandleWinHelper.IsSendingWinPublishedByRoomCreator = false;
        }

        /// <summary>
        /// Same as above for published 3D models.
        /// </summary>
        void OnPDSMakeSelfPublishModelIsRoomCreatorCompleteEvent(PDSMakeSelfPublishModelIsRoomCreatorCompleteEvent inEvent)
        {
            Debug.Log("[VfbContainerDoorEntryBtnController][OnPDSMakeSelfPublishModelIsRoomCreatorCompleteEvent]");
            vfbHandleWinHelper.IsSendingModelPublishedByRoomCreator = false;
        }
    }
}
