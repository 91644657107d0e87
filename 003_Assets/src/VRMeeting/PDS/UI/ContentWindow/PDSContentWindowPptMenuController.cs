/*
 * Drives a window that shows a presentation file, first as still page images through the displayer
 * and later as a streamed (HLS) video played on a movie texture. Open shows the first page image
 * and asks the web service for the file's stream data, which OnGetPptHlsComplete stores in
 * pptHlsDetailData. PublishWindow saves the page and stream state to the server, then hands the
 * returned record to SetupPublishedContentWindowData, which starts playback and subscribes to
 * subregion and private-talk events. Page moves update pageIndex and the seek position, then
 * PlayToPage redraws locally or, when published, saves and broadcasts the new page. Close,
 * unpublish and destroy all end in StopPptHls, which removes the player component and the movie
 * texture.
 */
using CommonComponent;
using JalveVik;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Common;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Menu;
using VRMeeting.PrivateTalk;
using VRMeeting.Events.RoomSubregion;
using VRMeeting.Telemetry;
using static VRMeeting.Menu.PptMenuModel;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Extends the base content window controller, whose statusBar, IsPublished, IsUnPublishing,
    /// casting flags and myPublishedContentWindowData record are read and written throughout this
    /// class alongside its own page and stream state.
    /// </summary>
    public class PDSContentWindowPptMenuController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Draws page images from the file and owns TotalPageNum. Every page clamp in this class
        /// and every status bar page label reads that count.
        /// </summary>
        [SerializeField] private PDSFileDisplayerForPpt displayer;
        [SerializeField] private PDSContentWindowPptMenuView menuView;

        /// <summary>
        /// Starts as an empty instance so that the Pages lookups in Open work before any server
        /// data exists. OnGetPptHlsComplete and SetupPublishedContentWindowData replace it
        /// wholesale. Its pageIndex is 1-based, while pageInfos is read with pageIndex - 1.
        /// </summary>
        private Data.PptHlsData pptHlsDetailData = new Data.PptHlsData();
        /// <summary>
        /// Created lazily on the first Open and refreshed from this controller on every later Open.
        /// </summary>
        private PDSContentWindowPptMenuModel contentWindowModel;

        public PDSContentWindowPptMenuView MenuView { get => menuView; }
        public PDSContentWindowPptMenuModel ContentWindowModel { get => contentWindowModel; }

        private const int initPage = 1;
        /// <summary>
        /// The getter also writes: a stored pageIndex of 0 or below is raised to 1 before it is
        /// returned, so any read repairs the shared state. For example, pageIndex -2 becomes 1 and
        /// returns 1.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                if (pptHlsDetailData.pageIndex < 1)
                {
                    pptHlsDetailData.pageIndex = 1;
                }
                return pptHlsDetailData.pageIndex;
            }
        }
        /// <summary>
        /// Falls back to CurrentPage when no displayer is assigned, so the total never drops below
        /// the clamped current page in that case.
        /// </summary>
        public int TotalPage
        {
            get
            {
                if (null != displayer)
                {
                    return displayer.TotalPageNum;
                }
                return CurrentPage;
            }
        }

        private PDSPptDataPackage dataPackage;
        private double currentPlayerSeekTime = 0f;
        /// <summary>
        /// Middle part of the movie texture key built in GetHlsPlayer and DestroyNowHlsPlayer.
        /// </summary>
        private string pptWindowName = "PptWindow";

        /// <summary>
        /// Static, so it is shared by every instance. Each Open increments it and copies it into
        /// nowMovieTextureIdx, which gives each opened window its own movie texture key even when
        /// the same user opens several windows.
        /// </summary>
        private static int idx;
        private VRMeetingPptHlsPlayer pptHlsPlayer;
        private bool isSelfPublished;
        /// <summary>
        /// Guards the three EventBus subscriptions so that repeated SetupPublishedContentWindowData
        /// calls add each handler once, and OnClose or OnDestroy remove them once.
        /// </summary>
        private bool isRegisterSubregion;
        private bool isPrivateTalkStart;
        /// <summary>
        /// Counts consecutive buffering reports. OnBufferingChanged resets it to 0 on any
        /// non-buffering report.
        /// </summary>
        private int bufferingCount;
        private Coroutine waitUnCastingUnPublishingThenCloseCoroutine;
        /// <summary>
        /// Set by UnPublishWindow and run once by whichever delete callback arrives, then cleared.
        /// </summary>
        private CallbackDefs.VoidDelegate unPublishWindowCb;
        private Coroutine bufferingUICoroutine;


        /// <summary>
        /// Opens a local, unpublished window. The page image is shown at once, and the stream data
        /// is only fetched here. Playback starts later through SetupPublishedContentWindowData,
        /// PlayToPage when published, or BeRequestToShowSpecificPage.
        /// </summary>
        public override void Open(object inInfo)
        {
            if (null == inInfo)
            {
                Debug.LogError("[PDSContentWindowPptMenuController][Open] inInfo is null");
                return;
            }

            // The blocker stays up until the stream request answers. OnGetPptHlsComplete or
            // OnOpenPptRequestError hides it.
            menuView.SetBlockerActive(true);

            // Must run before any GetHlsPlayer call, because the new index is part of the movie
            // texture key for this window.
            idx++;
            nowMovieTextureIdx = idx;

            base.Open(inInfo);


            //1.先設定init狀態
            pptHlsDetailData.pageIndex = initPage;

            // A payload of any other type turns into null here and reaches the error branch below.
            // By then base.Open has run and the blocker is already shown.
            PDSPptDataPackage tempData = inInfo as PDSPptDataPackage;
            dataPackage = tempData;

            Debug.Log($"[PDSContentWindowPptMenuController][Open] pptHlsDetailData.pageIndex : {pptHlsDetailData.pageIndex}");

            if (tempData != null)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][Open]");

                statusBar.StatusBarView.SetTitleText(tempData.fileData.name);
                statusBar.StatusBarView.SetPresentBtnEnable(false);

                string tempStr = "";
                // pptHlsDetailData still holds whatever data an earlier Open left in it, so a
                // missing page entry simply leaves the comment text empty.
                if (pptHlsDetailData.Pages.ContainsKey(pptHlsDetailData.pageIndex))
                {
                    tempStr = pptHlsDetailData.Pages[pptHlsDetailData.pageIndex].comments;
                }
                PDSDisplayPptParam param = new PDSDisplayPptParam(pptHlsDetailData.pageIndex, tempStr);


                //2.Prepare before get hls
                //Show ppt
                displayer.Show(dataPackage.fileData, param,
                (object inObj) =>
                {
                    // Runs when the displayer finishes. It labels page 1 of the displayer's total,
                    // for example "1 / 12", and then reveals the owner controls.
                    statusBar.StatusBarView.SetPageText(initPage, displayer.TotalPageNum);
                    statusBar.ShowOwnerVisibleUis(true);
                }, null, false);

                if (contentWindowModel == null)
                {
                    contentWindowModel = new PDSContentWindowPptMenuModel();
                }
                contentWindowModel.UpdateContentWindowData(this);
                // The model keeps the file metadata as JSON. This is the same shape
                // SetupPublishedContentWindowData later parses back from genericData.
                contentWindowModel.SetGenericData(JsonUtility.ToJson(tempData.fileData));

                //3.1.Get ppt's hls
                GetPptFileHls(tempData.fileData.name, tempData.fileData.underFolder, OnGetPptHlsComplete);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPptMenuController][Open] dataPackage is null");
            }
        }

        /// <summary>
        /// Does the same teardown as OnClose, stopping the stream and removing the subscriptions,
        /// but does not uncast screens or raise the close event, because the object is already
        /// going away.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnDestroy][Enter]");
            base.OnDestroy();

            StopPptHls();

            Debug.Log($"[PDSContentWindowPptMenuController][OnDestroy] isRegisterSubregion : {isRegisterSubregion}");
            if (isRegisterSubregion)
            {
                EventBus.StopListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
                EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
                EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
                isRegisterSubregion = false;
            }

            Debug.Log("[PDSContentWindowPptMenuController][OnDestroy][Leave]");
        }

        /// <summary>
        /// Close path: uncasts every big screen at once without moving the window back to the user,
        /// stops the stream, removes the subscriptions, and then defers the actual close event to a
        /// coroutine so pending uncast or unpublish requests can settle.
        /// </summary>
        public void OnClose()
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnCloseBtnPressUp][Enter]");

            if (isCastingToBigScreens != null)
            {
                // Each index flagged in isCastingToBigScreens is uncast separately. A null array
                // means the window has never cast, and the loop is skipped.
                for (int i = 0; i < isCastingToBigScreens.Length; ++i)
                {
                    if (isCastingToBigScreens[i])
                    {
                        UnCastToScreen(i, null, null, true, false);
                    }
                }
            }

            StopPptHls();

            Debug.Log($"[PDSContentWindowPptMenuController][OnCloseBtnPressUp] isRegisterSubregion : {isRegisterSubregion}");
            if (isRegisterSubregion)
            {
                EventBus.StopListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
                EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
                EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
                isRegisterSubregion = false;
            }

            Debug.Log($"[PDSContentWindowPptMenuController][OnCloseBtnPressUp] IsDestroyed : {IsDestroyed}");
            if (!IsDestroyed)
            {
                // Stops any coroutine already waiting, so only one close event is raised per close
                // sequence.
                if (null != waitUnCastingUnPublishingThenCloseCoroutine)
                {
                    StopCoroutine(waitUnCastingUnPublishingThenCloseCoroutine);
                    waitUnCastingUnPublishingThenCloseCoroutine = null;
                }
                waitUnCastingUnPublishingThenCloseCoroutine = StartCoroutine(WaitUnCastingUnPublishingThenClose());
            }

            Debug.Log("[PDSContentWindowPptMenuController][OnCloseBtnPressUp][Leave]");
        }

        /// <summary>
        /// Waits while IsUncasting or IsUnPublishing is still set, for at most 5 seconds of real
        /// time. At 60 fps that is roughly 300 frames. It then waits one more frame and raises the
        /// right-hand close event for this window. Unscaled time keeps the limit working when
        /// Time.timeScale is 0.
        /// </summary>
        private IEnumerator WaitUnCastingUnPublishingThenClose()
        {
            Debug.Log("[PDSContentWindowPptMenuController][WaitUnCastingUnPublishingThenClose]");
            float tempTimer = 0f;
            while (tempTimer < 5f && (IsUncasting || IsUnPublishing))
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            yield return null;
            EventBus.TriggerEvent(new PDSClosePptWindowEvent(Hand.RIGHT, gameObject));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(PlayerJoinedRoom);
            // Cached for DestroyNowHlsPlayer, which builds the movie texture key from this value
            // instead of reading the profile again.
            selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(PlayerJoinedRoom);
        }
        /// <summary>
        /// Whenever any player joins the room, volume returns to the default 50, mute is cleared
        /// and the menu is updated. GetHlsPlayer creates a movie texture here if none exists yet
        /// for this window's key.
        /// </summary>
        private void PlayerJoinedRoom(PlayerJoinedRoomEvent e)
        {
            void ResetVolume(int defaultVolume)
            {
                nowVolume = defaultVolume;
                isMute = defaultVolume == 0;
                var hlsPlayer = GetHlsPlayer();
                hlsPlayer?.SetVolume(defaultVolume);
                menuView.SetMute(isMute);
                menuView.SetAudioVolume(defaultVolume);
            }
            ResetVolume(k_DefaultVolume);
        }

        /// <summary>
        /// Last volume chosen by the user, 0 to 100 in the slider's integer units. Region and
        /// private-talk rules scale it but never overwrite it.
        /// </summary>
        private int nowVolume = 50;
        /// <summary>
        /// Remembers the texture volume at the moment of muting, so that unmuting restores the
        /// slider to it.
        /// </summary>
        private int muteBeforeVolume = 50;

        /// <summary>
        /// Rebuilds this window from a published record: transform, title, stream data and page,
        /// then playback, volume and event subscriptions. It runs both for the publisher after
        /// PublishWindow and for windows built from another user's record. A null record only
        /// reaches the base call, which is how UnPublishWindow clears the link.
        /// </summary>
        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowPptMenuController][SetupPublishedContentWindowData]");

            if (IsDestroyed)
            {
                Debug.LogError("[PDSContentWindowPptMenuController][SetupPublishedContentWindowData] This ppt window is destroyed, unable to setup data");
                return;
            }

            base.SetupPublishedContentWindowData(inData);
            if (inData != null)
            {
                // The record stores position, Euler rotation and scale as separate floats. They
                // are applied before playback so that the region check below sees the final
                // position.
                transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
                transform.rotation = Quaternion.Euler(new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ));
                transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

                FileOpUiEvents.SingleFileData tempFileData = JsonUtility.FromJson<FileOpUiEvents.SingleFileData>(inData.genericData);
                PDSContentWindowPptExtraData tempContentWindowData = JsonUtility.FromJson<PDSContentWindowPptExtraData>(inData.extraData);

                // Pages are 1-based, so a stored page of 0 or below is read as page 1.
                if (tempContentWindowData.currentPage <= 0)
                {
                    tempContentWindowData.currentPage = 1;
                }

                if (pptHlsDetailData.pageIndex <= 0)
                {
                    pptHlsDetailData.pageIndex = 1;
                }

                if (tempFileData != null)
                {
                    bool isSameUrl = tempContentWindowData.pptHlsData.GetHlsFullUrl().Equals(pptHlsDetailData.GetHlsFullUrl());
                    bool isSamePage = tempContentWindowData.currentPage == pptHlsDetailData.pageIndex;

                    statusBar.StatusBarView.SetTitleText(tempFileData.name);
                    statusBar.StatusBarView.SetPresentBtnEnable(true);

                    // The incoming stream data replaces the current data. PostProcess is run on
                    // every freshly parsed PptHlsData before use, as it is in OnGetPptHlsComplete.
                    pptHlsDetailData = tempContentWindowData.pptHlsData;
                    pptHlsDetailData.PostProcess();
                    pptHlsDetailData.pageIndex = tempContentWindowData.currentPage;
                    Debug.Log($"[PDSContentWindowPptMenuController::SetupPublishedContentWindowData] currentIndex:{pptHlsDetailData.pageIndex}, currentData.Pages count:{pptHlsDetailData.Pages.Count}, volume:{nowVolume}, isSameUrl:{isSameUrl}, isSamePage:{isSamePage}");

                    // Playback must come first: PlayPptHls creates pptHlsPlayer, and
                    // SetVolumeByCheckRegion only reaches the player through it.
                    PlayPptHls(pptHlsDetailData);
                    SetVolumeByCheckRegion();
                    menuView.SetAudioVolume(nowVolume);

                    if (!isRegisterSubregion)
                    {
                        EventBus.StartListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
                        EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
                        EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
                        isRegisterSubregion = true;
                    }

                    // A window built from someone else's record never went through Open, so it has
                    // no dataPackage. One is made from the parsed file data, and the total page
                    // count is fetched separately.
                    if (dataPackage == null)
                    {
                        Debug.Log($"[PDSContentWindowPptMenuController][SetupPublishedContentWindowData] dataPackage is null, create it");
                        dataPackage = new PDSPptDataPackage(tempFileData);
                        displayer.SetFileData(tempFileData);
                        displayer.GetPptTotalPageNumWebRequest((string inStr) =>
                        {
                            int tempTotalPageNum = 0;
                            // A reply that is not an integer sets TotalPageNum to -1. For example,
                            // "12" becomes 12, while "n/a" becomes -1.
                            if (!int.TryParse(inStr, out tempTotalPageNum))
                            {
                                tempTotalPageNum = -1;
                            }
                            displayer.TotalPageNum = tempTotalPageNum;

                            Debug.Log($"[PDSContentWindowPptMenuController][SetupPublishedContentWindowData] Set total page num to {displayer.TotalPageNum}");
                        });
                    }
                }
                else
                {
                    // Without file data the window closes itself. The displayer is still told to
                    // show the current page with no file.
                    Debug.LogError("[PDSContentWindowPptMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                    OnClose();

                    string tempStr = "";
                    if (pptHlsDetailData.Pages.ContainsKey(pptHlsDetailData.pageIndex))
                    {
                        tempStr = pptHlsDetailData.Pages[pptHlsDetailData.pageIndex].comments;
                    }
                    PDSDisplayPptParam param = new PDSDisplayPptParam(pptHlsDetailData.pageIndex, tempStr);
                    displayer.Show(null, param, null, null, false);
                }
            }
        }

        private void OnLocalPlayerEnterSubregion(EnterSubregionEvent theEvent)
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnLocalPlayerEnterSubregion]");
            SetVolumeByCheckRegion();
        }

        private void OnPrivateTalkStart(PrivateTalkStartEvent theEvent)
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnPrivateTalkStart]");
            isPrivateTalkStart = true;
            SetVolumeByCheckRegion();
        }

        private void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnPrivateTalkStop]");
            isPrivateTalkStart = false;
            SetVolumeByCheckRegion();
        }

        /// <summary>
        /// The order matters. UpdateVolumeByRegion applies mute or region silence, then
        /// AdjustVideoVolumeByPrivateTalkStatus overrides the volume whenever the user is in the
        /// same region and not muted.
        /// </summary>
        private void SetVolumeByCheckRegion()
        {
            var isInSameRegion = IsUserAndWindowAreInSameRegion();
            Debug.Log($"[PDSContentWindowPptMenuController::SetVolumeByCheckRegion]isInSameRegion:{isInSameRegion}");
            UpdateVolumeByRegion(isInSameRegion);
            AdjustVideoVolumeByPrivateTalkStatus(isInSameRegion);
        }

        /// <summary>
        /// Compares the subregion id at the window's position with the given region, or with the
        /// user's current region when none is given. If the subregion lookup throws, the result is
        /// true, so the stream stays audible. Plain string equality means two empty ids also count
        /// as the same region.
        /// </summary>
        private bool IsUserAndWindowAreInSameRegion(string userInWhichRegion = "")
        {
            // In which region is this window.
            string windowInWhichRegion = string.Empty;
            try
            {
                windowInWhichRegion = VRMeetingSubregionManager.instance.GetSubregionIdForPoint(transform.position);
            }
            catch (System.Exception e)
            {
                Debug.LogError($"[PDSContentWindowPptMenuController][IsUserAndWindowAreInSameRegion] GetSubregionIdForPoint error: {e}, return true");
                return true;
            }
            
            if (string.IsNullOrEmpty(userInWhichRegion))
            {
                userInWhichRegion = VRMeetingUserSubregionManager.instance.CurrentSelfRegion;
            }

            Debug.Log($"[PDSContentWindowPptMenuController][IsUserAndWindowAreInSameRegion] Local user entered region: {userInWhichRegion}, in region:{windowInWhichRegion}");

            if (userInWhichRegion == windowInWhichRegion)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][IsUserAndWindowAreInSameRegion] same region return true");
                return true;
            }
            else
            {
                Debug.Log($"[PDSContentWindowPptMenuController][IsUserAndWindowAreInSameRegion] different region return false");
                return false;
            }
        }

        /// <summary>
        /// Sets the stream to nowVolume only when the user shares the region and is not muted.
        /// Otherwise it sets 0. The null-conditional calls do nothing before PlayPptHls has created
        /// the player.
        /// </summary>
        private void UpdateVolumeByRegion(bool isSameRegion)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][UpdateVolumeByRegion] isSameRegion: {isSameRegion}, ppt");
            if (isSameRegion)
            {
                if (!isMute)
                {
                    Debug.Log($"[PDSContentWindowPptMenuController][UpdateVolumeByRegion] isMute false, set volume to {nowVolume}");
                    pptHlsPlayer?.SetVideoVolume(nowVolume);
                }
                else
                {
                    Debug.Log($"[PDSContentWindowPptMenuController][UpdateVolumeByRegion] isMute true, set volume to 0");
                    pptHlsPlayer?.SetVideoVolume(0);
                }
            }
            else
            {
                Debug.Log($"[PDSContentWindowPptMenuController][UpdateVolumeByRegion] not in same region, set volume to zero");
                pptHlsPlayer?.SetVideoVolume(0);
            }
        }

        /// <summary>
        /// Only acts when the user shares the region and is not muted. When the private-talk
        /// manager exists, its state replaces the flag set by the start and stop events. During a
        /// private talk the volume drops to a tenth, truncated, so nowVolume 50 gives 5 and 9 gives
        /// 0.
        /// </summary>
        private void AdjustVideoVolumeByPrivateTalkStatus(bool isSameRegion)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute{isMute}, isSameRegion:{isSameRegion} isPrivateTalkStart:{isPrivateTalkStart}");
            if (!isSameRegion)
            {
                return;
            }
            if (isMute)
            {
                return;
            }
            if (VRMeetingPrivateTalkManager.HasInstance)
            {
                isPrivateTalkStart = VRMeetingPrivateTalkManager.instance.IsPrivateTalking();
                Debug.Log($"[PDSContentWindowPptMenuController][AdjustVideoVolumeByPrivateTalkStatus] IsPrivateTalking:{isPrivateTalkStart}");
            }

            if (isPrivateTalkStart)
            {
                var pervateTalkPlayerVolume = (int)(nowVolume * 0.1f);
                Debug.Log($"[PDSContentWindowPptMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStart set volume to {pervateTalkPlayerVolume}");
                pptHlsPlayer?.SetVideoVolume(pervateTalkPlayerVolume);
            }
            else
            {
                Debug.Log($"[PDSContentWindowPptMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStop, set volume to {nowVolume}");
                pptHlsPlayer?.SetVideoVolume(nowVolume);
            }
        }

        //======== Status Bar

        public override void SetupStatusBar()
        {
            base.SetupStatusBar();
            // Labels the page from the stored index rather than CurrentPage, so this call does not
            // apply the clamp to 1.
            statusBar.StatusBarView.SetPageText(pptHlsDetailData.pageIndex, displayer.TotalPageNum);
        }

        /// <summary>
        /// Applies the page already stored in pptHlsDetailData. Unpublished windows only redraw the
        /// page image. Published windows lock the menu, save the new page to the server without
        /// changing the owner, and on success play the stream at the stored seek position and tell
        /// other users the page number.
        /// </summary>
        private void PlayToPage()
        {
            if (!IsPublished)
            {
                string tempStr = "";
                if (pptHlsDetailData.Pages.ContainsKey(pptHlsDetailData.pageIndex))
                {
                    tempStr = pptHlsDetailData.Pages[pptHlsDetailData.pageIndex].comments;
                }
                PDSDisplayPptParam param = new PDSDisplayPptParam(pptHlsDetailData.pageIndex, tempStr);
                displayer.Show(dataPackage.fileData, param, null, null, false);
            }
            else
            {
                // Announces that an update is in flight, keyed by this GameObject's instance id.
                // The matching end event is raised in the callback on both success and failure.
                EventBus.TriggerEvent(new PDSUpdatePublishDataStartEvent(gameObject.GetInstanceID()));

                menuView.SetBlockerActive(true);
                UpdateDataToServer((isSuccess, inStr) =>
                {
                    menuView.SetBlockerActive(false);
                    EventBus.TriggerEvent(new PDSUpdatePublishDataEndEvent(gameObject.GetInstanceID()));
                    if (isSuccess)
                    {
                        PlayPptHls(pptHlsDetailData);
                        // CurrentPage applies the clamp to 1 before the page number is broadcast.
                        VRMeetingMultiplayerManager.instance.SendPptContentWindowChangePageMessage(MyPublishedContentWindowData.guid, CurrentPage);
                    }
                    else
                    {
                        Debug.LogError($"[PDSContentWindowPptMenuController][PlayToSpecifcPageAndUpdateDataIfInPublished] UpdateDataToServer fail");
                        VRMeetingDialogManager.instance.OpenDialog(
                            "DialogOptionOk", VRMeetingDialogManager.DialogPriority.Error,
                            VRMeetingDialogManager.DialogType.ViverseConfirm,
                            "Publish fail",
                            "STRING_Notification_Error_SharingTimeNotEnough_Space",
                            OnDialogConfirmed, null);
                    }
                }, false);
            }
        }

        private void OnDialogConfirmed()
        {}

        /// <summary>
        /// Must be called after pageIndex has been set to the target page, because it reads
        /// pageInfos at pageIndex - 1. Going back and replaying seek to the page's pageStartTime,
        /// while going forward uses its transitionStartTime. For example, moving from page 2 to 3
        /// seeks to pageInfos[2].transitionStartTime.
        /// </summary>
        private void UpdatePlayerSeekTime(PageAct inPageAct)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][UpdatePlayerSeekTime][Enter] inPageAct : {inPageAct}, currentPlayerSeekTime : {currentPlayerSeekTime}");

            switch (inPageAct)
            {
                case PageAct.PagePrev:
                    if (pptHlsDetailData != null)
                    {
                        pptHlsDetailData.playerSeekPosition = pptHlsDetailData.pageInfos[pptHlsDetailData.pageIndex - 1].pageStartTime;
                    }
                    break;
                case PageAct.PageNext:
                    // Forward moves only seek when the index is within the displayer's page count.
                    // Otherwise the previous seek position is kept.
                    if (pptHlsDetailData != null && pptHlsDetailData.pageIndex <= displayer.TotalPageNum)
                    {
                        pptHlsDetailData.playerSeekPosition = pptHlsDetailData.pageInfos[pptHlsDetailData.pageIndex - 1].transitionStartTime;
                    }
                    break;
                case PageAct.PageReplay:
                    if (pptHlsDetailData != null)
                    {
                        pptHlsDetailData.playerSeekPosition = pptHlsDetailData.pageInfos[pptHlsDetailData.pageIndex - 1].pageStartTime;
                    }
                    break;
                default:
                    Debug.LogError($"[PDSContentWindowPptMenuController][UpdatePlayerSeekTime] Unknown PageAct : {inPageAct}");
                    break;
            }

            if (pptHlsDetailData != null)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][UpdatePlayerSeekTime][Leave] currentPlayerSeekTime : {pptHlsDetailData.playerSeekPosition}");
            }
        }

        /// <summary>
        /// Raises the index to at least 1, adds one, and limits it to the total. With 10 pages,
        /// page 10 stays at 10 and replays from that page's transition. The page image and label
        /// are updated here, and PlayToPage then shows the image again when unpublished or saves
        /// and plays when published.
        /// </summary>
        public void ShowNextPage()
        {
            if (pptHlsDetailData != null)
            {
                if (pptHlsDetailData.pageIndex < 1)
                {
                    pptHlsDetailData.pageIndex = 1;
                }
                pptHlsDetailData.pageIndex = pptHlsDetailData.pageIndex + 1;
                if (pptHlsDetailData.pageIndex > displayer.TotalPageNum)
                {
                    pptHlsDetailData.pageIndex = displayer.TotalPageNum;
                }
                Debug.Log($"[PDSContentWindowPptMenuController][ShowNextPage] currentPage : {pptHlsDetailData.pageIndex}, total page : {displayer.TotalPageNum}");
            }

            string tempStr = "";
            if (pptHlsDetailData != null)
            {
                if (pptHlsDetailData.Pages.ContainsKey(pptHlsDetailData.pageIndex))
                {
                    tempStr = pptHlsDetailData.Pages[pptHlsDetailData.pageIndex].comments;
                }
                PDSDisplayPptParam param = new PDSDisplayPptParam(pptHlsDetailData.pageIndex, tempStr);
                displayer.Show(dataPackage.fileData, param, null, null, false);

                statusBar.StatusBarView.SetPageText(pptHlsDetailData.pageIndex, displayer.TotalPageNum);
            }

            UpdatePlayerSeekTime(PageAct.PageNext);
            PlayToPage();
        }

        /// <summary>
        /// Moves back one page, with a floor of 1, so page 1 stays on page 1. Unlike ShowNextPage
        /// it does not redraw the image itself. PlayToPage does that for unpublished windows.
        /// </summary>
        public void ShowPreviousPage()
        {
            if (pptHlsDetailData != null)
            {
                pptHlsDetailData.pageIndex = pptHlsDetailData.pageIndex - 1;
                if (pptHlsDetailData.pageIndex <= 1)
                {
                    pptHlsDetailData.pageIndex = 1;
                }
                
                Debug.Log($"[PDSContentWindowPptMenuController][ShowPreviousPage] currentPage : {pptHlsDetailData.pageIndex}");

                statusBar.StatusBarView.SetPageText(pptHlsDetailData.pageIndex, displayer.TotalPageNum);                
            }

            UpdatePlayerSeekTime(PageAct.PagePrev);
            PlayToPage();
        }

        /// <summary>
        /// Limits the index to the total first and then raises it to at least 1. A request for 15
        /// of 10 pages lands on 10, and 0 lands on 1. Because of this order, a total of -1 still
        /// yields page 1. Replay seeking starts the page without its transition.
        /// </summary>
        public void ShowSpecificPage(int inPage)
        {
            pptHlsDetailData.pageIndex = inPage;
            if (pptHlsDetailData.pageIndex > displayer.TotalPageNum)
            {
                pptHlsDetailData.pageIndex = displayer.TotalPageNum;
            }
            if (pptHlsDetailData.pageIndex <= 0)
            {
                pptHlsDetailData.pageIndex = 1;
            }
            Debug.Log($"[PDSContentWindowPptMenuController][ShowSpecificPage] currentPage : {pptHlsDetailData.pageIndex}, total page : {displayer.TotalPageNum}");

            string tempStr = "";
            if (pptHlsDetailData.Pages.ContainsKey(pptHlsDetailData.pageIndex))
            {
                tempStr = pptHlsDetailData.Pages[pptHlsDetailData.pageIndex].comments;
            }
            PDSDisplayPptParam param = new PDSDisplayPptParam(pptHlsDetailData.pageIndex, tempStr);
            displayer.Show(dataPackage.fileData, param, null, null, false);
            statusBar.StatusBarView.SetPageText(pptHlsDetailData.pageIndex, displayer.TotalPageNum);

            UpdatePlayerSeekTime(PageAct.PageReplay);
            PlayToPage();
        }

        /// <summary>
        /// Keeps the page and seeks back to its pageStartTime before playing again through
        /// PlayToPage.
        /// </summary>
        public void ReplayCurrentPage()
        {
            Debug.Log($"[PDSContentWindowPptMenuController][ReplayCurrentPage] currentPage : {pptHlsDetailData.pageIndex}");

            UpdatePlayerSeekTime(PageAct.PageReplay);
            PlayToPage();
        }

        /// <summary>
        /// Handles a page change from another user. It picks the seek rule by comparing the request
        /// with the current page, writes the page into the record's extraData, and plays locally
        /// without saving to the server or broadcasting again. For example, going from page 3 to a
        /// request for 5 seeks to pageInfos[4].transitionStartTime.
        /// </summary>
        public void BeRequestToShowSpecificPage(int inPageIndex)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][BeRequestToShowSpecificPage] inPageIndex : {inPageIndex}");

            if (myPublishedContentWindowData == null)
            {
                Debug.LogError("[PDSContentWindowPptMenuController][BeRequestToShowSpecificPage] No myPublishedContentWindowData, this one should be not published one");
                return;
            }

            FileOpUiEvents.SingleFileData tempFileData = JsonUtility.FromJson<FileOpUiEvents.SingleFileData>(myPublishedContentWindowData.genericData);

            if (tempFileData != null)
            {
                PageAct tempPageAct = PageAct.PageReplay;
                if (inPageIndex > pptHlsDetailData.pageIndex)
                {
                    tempPageAct = PageAct.PageNext;
                }
                else if (inPageIndex < pptHlsDetailData.pageIndex)
                {
                    tempPageAct = PageAct.PagePrev;
                }

                // Set before UpdatePlayerSeekTime, which reads pageIndex. The requested index is
                // not limited to the page count here.
                pptHlsDetailData.pageIndex = inPageIndex;
                UpdatePlayerSeekTime(tempPageAct);

                statusBar.StatusBarView.SetPageText(inPageIndex, displayer.TotalPageNum);
            }
            else
            {
                Debug.LogError("[PDSContentWindowPptMenuController][BeRequestToShowSpecificPage] Unable to parse data from genericData");
            }

            //Modify extra data
            if (myPublishedContentWindowData != null && myPublishedContentWindowData.extraData != null)
            {
                PDSContentWindowPptExtraData tempContentWindowData = JsonUtility.FromJson<PDSContentWindowPptExtraData>(myPublishedContentWindowData.extraData);

                if (tempContentWindowData != null)
                {
                    tempContentWindowData.currentPage = inPageIndex;
                    Debug.Log($"[PDSContentWindowPptMenuController][BeRequestToShowSpecificPage] Change the page in extra data to : {tempContentWindowData.currentPage}");
                    myPublishedContentWindowData.extraData = JsonUtility.ToJson(tempContentWindowData);
                }
            }

            // Playback restarts with the stored seek position even when genericData could not be
            // parsed above.
            PlayPptHls(pptHlsDetailData);
        }

        //======== HLS API

        private void GetPptFileHls(string inFilename, string inUnderFolder, CallbackDefs.StringDelegate inCb = null)
        {
            Debug.Log("[PDSContentWindowPptMenuController][GetPptFileHls]");

            // The request carries the file path, its folder, the current file room token, the user
            // id, and the page index, which Open has just reset to 1.
            FileNameTokenUid tempData = new FileNameTokenUid();
            tempData.filepath = inFilename;
            tempData.underFolder = inUnderFolder;
            tempData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                tempData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[PDSContentWindowPptMenuController][GetPptFileHls] Unable to get user ID");
                tempData.Uid = "1";
            }

            tempData.PageIndex = pptHlsDetailData.pageIndex;

            VrMeetingWebServiceHelper service = new VrMeetingWebServiceHelper();
            service.GetPptHlsData(tempData, inCb, OnOpenPptRequestError);
        }

        /// <summary>
        /// The reply is a wrapper whose data field holds another JSON string, so it is parsed
        /// twice. The blocker from Open is hidden after a full parse, or after the wrapper parse
        /// fails. A failed inner parse returns before that point.
        /// </summary>
        private void OnGetPptHlsComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowPptMenuController][OnGetPptHlsComplete]");

            PptHlsContainer tempData = JsonUtility.FromJson<PptHlsContainer>(inStr);
            

            if (tempData != null)
            {
                pptHlsDetailData = JsonUtility.FromJson<PptHlsData>(tempData.data);
                if (pptHlsDetailData != null)
                {
                    pptHlsDetailData.PostProcess();
                }
                else
                {
                    Debug.LogError("[PDSContentWindowPptMenuController][OnGetPptHlsComplete] Error when parsing data from server");
                    return;
                }
            }
            else
            {
                Debug.LogError($"[PDSContentWindowPptMenuController][OnGetPptHlsComplete] Parse PPT HLS data failed, raw string : {inStr}");
            }

            menuView.SetBlockerActive(false);
        }
        

        /// <summary>
        /// Reports the failure through FileRequestErrorEvent with an empty message and hides the
        /// blocker that Open showed.
        /// </summary>
        private void OnOpenPptRequestError(string inStr)
        {
            Debug.LogError($"[PDSContentWindowPptMenuController][OnOpenPptRequestError] Err : {inStr}");
            EventBus.TriggerEvent(new FileRequestErrorEvent(""));
            menuView.SetBlockerActive(false);
        }

        //======== Publish

        public void PublishWindow()
        {
            // Both flags are set before the checks and rolled back on each failure path.
            // GetHlsPlayer creates this window's movie texture if needed, and a null result ends
            // publishing with an error dialog.
            Debug.Log("[PDSContentWindowPptMenuController][PublishWindow][Enter]");

            IsPublished = true;
            isSelfPublished = true;

            if (GetHlsPlayer() == null)
            {
                Debug.LogError("[PDSContentWindowPptMenuController][PublishWindow] cannot get a hls player return");
                IsPublished = false;
                isSelfPublished = false;
                VRMeetingDialogManager.instance.OpenDialog(
                    "DialogOptionOk", VRMeetingDialogManager.DialogPriority.Error,
                    VRMeetingDialogManager.DialogType.ViverseConfirm,
                    "Publish fail",
                    "STRING_Notification_Error_SharingTimeNotEnough_Space",
                    OnDialogConfirmed, null);
                return;
            }

            menuView.SetBlockerActive(true);

            //To start publish ppt, will need to send publish data to server
            UpdateDataToServer((isSuccess, inStr) =>
            {
                menuView.SetBlockerActive(false);
                if (isSuccess)
                {
                    IsPublished = true;
                    isSelfPublished = true;

                    //Update this window's published data reference
                    PublishedContentWindowData tempData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                    if (tempData != null)
                    {
                        // Reset before SetupPublishedContentWindowData, which then takes the page
                        // from the record's extraData, itself written from the index current at
                        // send time.
                        pptHlsDetailData.pageIndex = 1;
                        SetupPublishedContentWindowData(tempData);
                        Debug.Log($"[PDSContentWindowPptMenuController][PublishWindow][UpdateDataToServer] Published a content window, guid : {myPublishedContentWindowData.guid}");

                        // Telemetry names the big screen as the target when any screen is already
                        // cast, and the public panel otherwise.
                        if (IsCastingToAnyBigScreen())
                        {
                            EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
                        }
                        else
                        {
                            EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                        }
                    }
                    else
                    {
                        Debug.LogError($"[PDSContentWindowPptMenuController][PublishWindow][UpdateDataToServer] Unable to parse the return data, raw data : {inStr}");
                    }

                    statusBar.StatusBarView.SetLockTransformBtnEnable(true);
                    statusBar.StatusBarView.ShowLockTransformBtn(true);
                    statusBar.StatusBarView.ShowUnlockTransformBtn(false);

                    //Tell others that I have publish a new content window
                    Debug.Log($"[PDSContentWindowPptMenuController][PublishWindow] Tell others I published window, guid : {MyPublishedContentWindowData.guid}");
                    // Tells other users about the new window by guid, so they can build their own
                    // copy through SetupPublishedContentWindowData.
                    VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(MyPublishedContentWindowData.guid);

                    if (MyPublishedContentWindowData != null)
                    {
                        EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(MyPublishedContentWindowData.guid));
                    }

                    EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.gameObject.GetInstanceID()));

                    // When already casting, the status bar switches to cast mode and transform
                    // locking is disabled, matching the casting rule in
                    // OnPDSContentWindowNumChangedEvent.
                    List<int> tempCastToBigScreenIndiceList = GetCastingToBigScreenIndice();
                    Debug.Log($"[PDSContentWindowPptMenuController][PublishWindow] GetCastingToBigScreenIndice count : {tempCastToBigScreenIndiceList.Count}");
                    if (tempCastToBigScreenIndiceList.Count > 0)
                    {
                        statusBar.SetToCastToBigScreenMode();
                        statusBar.StatusBarView.SetLockTransformBtnEnable(false);
                    }
                    
                    SetLaserPenColliderActive(true);
                }
                else
                {
                    // A failed save removes the movie texture made by the player check, clears
                    // both flags and shows the error dialog. It then searches for a screen that is
                    // still cast.
                    DestroyNowHlsPlayer();
                    IsPublished = false;
                    isSelfPublished = false;
                    VRMeetingDialogManager.instance.OpenDialog(
                        "DialogOptionOk", VRMeetingDialogManager.DialogPriority.Error,
                        VRMeetingDialogManager.DialogType.ViverseConfirm,
                        "Publish fail",
                        "STRING_Notification_Error_SharingTimeNotEnough_Space",
                        OnDialogConfirmed, null);

                    bool tempIsCastingToBigScreen = false;
                    int tempCastingToScreenIndex = -1;
                    List<int> tempCastToScreenIndice = GetCastingToBigScreenIndice();

                    // Stops at the first listed index that IsCastingToBigScreen still confirms.
                    // Only that one screen has its uncast button forced.
                    for (int i = 0; i < tempCastToScreenIndice.Count; ++i)
                    {
                        if (IsCastingToBigScreen(tempCastToScreenIndice[i]))
                        {
                            tempIsCastingToBigScreen = true;
                            tempCastingToScreenIndex = tempCastToScreenIndice[i];

                            Debug.Log($"[PDSContentWindowPptMenuController][PublishWindow] Was casting as big screen, index : {tempCastingToScreenIndex}");
                            break;
                        }
                    }

                    if (tempIsCastingToBigScreen)
                    {
                        Debug.Log($"[PDSContentWindowPptMenuController][PublishWindow] Try to uncast big screen, index : {tempCastingToScreenIndex}");

                        //Reset cast to big screen buttons
                        statusBar.StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(tempCastingToScreenIndex);
                    }
                }
            }, true);

            Debug.Log("[PDSContentWindowPptMenuController][PublishWindow][Leave]");
        }

        /// <summary>
        /// Success carries the server reply as text, and failure carries the error text.
        /// </summary>
        public delegate void UpdateToServerCallback(bool isSuccess, string inStr);
        /// <summary>
        /// Holds one pending callback. A second UpdateDataToServer before a reply replaces it, and
        /// whichever reply arrives first runs the latest callback and clears it.
        /// </summary>
        private UpdateToServerCallback updateDataToServerCb = null;

        /// <summary>
        /// Packs the page, the total and the whole stream data into extraData and the file metadata
        /// into genericData. It stores both in the published record along with the current
        /// transform, then sends that record. Owner fields are set only when asked; version and
        /// room token are set on every call, and file size whenever the file data is known.
        /// </summary>
        private void UpdateDataToServer(UpdateToServerCallback inCb = null, bool inNeedToAssignOwner = true)
        {
            //Add extra data
            updateDataToServerCb = inCb;

            PDSContentWindowPptExtraData tempData = new PDSContentWindowPptExtraData();
            // This is the page and total that remote copies and later reloads read back in
            // SetupPublishedContentWindowData.
            tempData.currentPage = pptHlsDetailData.pageIndex;
            tempData.totalPage = displayer.TotalPageNum;
            tempData.pptHlsData = pptHlsDetailData;
            UpdatePublishedContentWindowData(JsonUtility.ToJson(dataPackage.fileData), JsonUtility.ToJson(tempData));

            //Call update API
            UpdatePublishedContentWindowInputData tempData1 = myPublishedContentWindowData;

            if (inNeedToAssignOwner)
            {
                tempData1.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                tempData1.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }

            tempData1.version = Version.GetFullVersion();
            tempData1.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            
            if (dataPackage != null && dataPackage.fileData != null)
            {
                tempData1.fileSize = dataPackage.fileData.size;
            }

            VrMeetingWebServiceHelper service = new VrMeetingWebServiceHelper();
            service.UpdateContentWindowDataRequest(tempData1, OnUpdateContentWindowDataRequestComplete, OnUpdateContentWindowDataRequestFailed);
        }

        /// <summary>
        /// Reports success to the pending callback once, then drops it, so a repeated reply finds
        /// no callback.
        /// </summary>
        private void OnUpdateContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][OnUpdateContentWindowDataRequestComplete]");
            if(updateDataToServerCb != null)
            {
                updateDataToServerCb(true, inStr);
                updateDataToServerCb = null;
            }
        }

        /// <summary>
        /// Same single-use handling as the success path, with the flag false and the error text.
        /// </summary>
        private void OnUpdateContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError($"[PDSContentWindowPptMenuController][OnUpdateContentWindowDataRequestFailed] inErr : {inErr}");
            if (updateDataToServerCb != null)
            {
                updateDataToServerCb(false, inErr);
                updateDataToServerCb = null;
            }
        }

        // ======== UnPublish
        public void UnPublishWindow()
        {
            // Runs only for a published window that is not already unpublishing. It records
            // telemetry, queues the local teardown in unPublishWindowCb, sends a delete request
            // built from a copy of the record, and blocks the menu until a reply.
            Debug.Log($"[PDSContentWindowPptMenuController][UnPublishWindow] IsPublished : {IsPublished}, IsUnPublishing : {IsUnPublishing}");

            // 2. Change relevant flag and queue a window close event
            // 3. Call the server API to remove the data
            if (IsPublished && (!IsUnPublishing))
            {
                // Captured before the record's guid is cleared below, so telemetry and the
                // teardown callback keep the real id.
                string tempGuid = myPublishedContentWindowData.guid;

                bool tempIsCastingToBigScreen = false;

                if (isCastingToBigScreens != null)
                {
                    for (int i = 0; i < isCastingToBigScreens.Length; ++i)
                    {
                        if (isCastingToBigScreens[i])
                        {
                            tempIsCastingToBigScreen = true;
                            break;
                        }
                    }
                }

                if (tempIsCastingToBigScreen)
                {
                    EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.BigScreen, tempGuid));
                }
                else
                {
                    EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.PublicPanel, tempGuid));
                }

                Debug.Log($"[PDSContentWindowPptMenuController][UnPublishWindow] try to unpublish window, guid : {tempGuid}");

                // Runs after either delete reply, success or failure, so local unpublish state is
                // always cleared. It tells others about the deletion with a millisecond timestamp,
                // stops playback, clears the flags, drops the record link through
                // SetupPublishedContentWindowData(null), and restores the editing buttons.
                unPublishWindowCb = () =>
                {
                    Debug.Log("[PDSContentWindowPptMenuController][UnPublishWindow][unPublishWindowCb][Enter]");
                    if (null != menuView)
                    {
                        menuView.SetBlockerActive(false);
                    }

                    if (!string.IsNullOrEmpty(tempGuid))
                    {
                        Debug.Log($"[PDSStatusBarForPptWindowController][UnPublishWindow] Tell others I unpublished window, guid : {tempGuid}");
                        VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(tempGuid, statusBar.GetTimeStampInMiliSec());
                        EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(tempGuid));
                    }
                    else
                    {
                        Debug.LogError("[PDSStatusBarForPptWindowController][UnPublishWindow] MyPublishedContentWindowData is null");
                    }

                    StopPptHls();

                    IsPublished = false;
                    isSelfPublished = false;

                    if (!IsDestroyed)
                    {
                        EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.gameObject.GetInstanceID()));
                    }

                    SetupPublishedContentWindowData(null);

                    statusBar.StatusBarView.SetPresentBtnEnable(false);
                    statusBar.StatusBarView.ShowLockTransformBtn(false);
                    statusBar.StatusBarView.ShowUnlockTransformBtn(false);
                    statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(true);
                    // The transform bar button is enabled again only in non-VR mode.
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        statusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
                    }
                    SetEnableDrag(true);

                    Debug.Log("[PDSContentWindowPptMenuController][UnPublishWindow][unPublishWindowCb][Leave]");
                };

                // Each field is copied from the record into a fresh request object, so the blank
                // guid written into the record after sending does not change this request.
                UpdatePublishedContentWindowInputData tempData = new UpdatePublishedContentWindowInputData();
                tempData.guid = myPublishedContentWindowData.guid;
                tempData.belongRoomToken = myPublishedContentWindowData.belongRoomToken;
                tempData.ownerId = myPublishedContentWindowData.ownerId;
                tempData.ownerName = myPublishedContentWindowData.ownerName;
                tempData.contentType = myPublishedContentWindowData.contentType;
                tempData.posX = myPublishedContentWindowData.posX;
                tempData.posY = myPublishedContentWindowData.posY;
                tempData.posZ = myPublishedContentWindowData.posZ;
                tempData.rotEulerX = myPublishedContentWindowData.rotEulerX;
                tempData.rotEulerY = myPublishedContentWindowData.rotEulerY;
                tempData.rotEulerZ = myPublishedContentWindowData.rotEulerZ;
                tempData.scaleX = myPublishedContentWindowData.scaleX;
                tempData.scaleY = myPublishedContentWindowData.scaleY;
                tempData.scaleZ = myPublishedContentWindowData.scaleZ;
                tempData.genericData = myPublishedContentWindowData.genericData;
                tempData.extraData = myPublishedContentWindowData.extraData;
                tempData.coOwnerIds = myPublishedContentWindowData.coOwnerIds;
                tempData.isLocked = myPublishedContentWindowData.isLocked;
                tempData.isFlat = myPublishedContentWindowData.isFlat;

                tempData.version = Version.GetFullVersion();
                // Overrides the copied token with the current file room token, the same way
                // UpdateDataToServer does.
                tempData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                // Set before sending, and cleared by both delete callbacks.
                // WaitUnCastingUnPublishingThenClose waits on this flag.
                IsUnPublishing = true;
                VrMeetingWebServiceHelper service = new VrMeetingWebServiceHelper();
                service.DeleteContentWindowDataRequest(tempData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed);
                // The record's guid is blanked right after the request is sent. Guid checks
                // elsewhere, such as in OnPDSContentWindowNumChangedEvent, then treat the window
                // as not published.
                myPublishedContentWindowData.guid = "";

                menuView.SetBlockerActive(true);
            }
        }

        /// <summary>
        /// Clears the flag before running the teardown, then drops the record. The failure handler
        /// below keeps the record, with its guid already blank.
        /// </summary>
        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][OnDeleteContentWindowDataRequestComplete] inStr : {inStr}");

            IsUnPublishing = false;
            if (unPublishWindowCb != null)
            {
                unPublishWindowCb();
                unPublishWindowCb = null;
            }

            // Clear ref
            if (myPublishedContentWindowData != null)
            {
                myPublishedContentWindowData.guid = "";
                myPublishedContentWindowData = null;
            }
        }
        
        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError($"[PDSContentWindowPptMenuController][OnDeleteContentWindowDataRequestFailed] inErr : {inErr}");

            IsUnPublishing = false;
            if (unPublishWindowCb != null)
            {
                unPublishWindowCb();
                unPublishWindowCb = null;
            }
        }

        /// <summary>
        /// Creates a record typed as ppt when none exists, then records the current transform into
        /// it and sets the type and both JSON strings. An existing record keeps its guid and owner
        /// fields.
        /// </summary>
        public void UpdatePublishedContentWindowData(string inGenericData, string inExtraData)
        {
            if (myPublishedContentWindowData == null)
            {
                myPublishedContentWindowData = new PublishedContentWindowData();
                myPublishedContentWindowData.contentType = "ppt";
                myPublishedContentWindowData.genericData = inGenericData;
                myPublishedContentWindowData.extraData = inExtraData;
            }

            RecordTransformAndUpdateToPublishedContentWindowData();
            myPublishedContentWindowData.contentType = "ppt";
            myPublishedContentWindowData.genericData = inGenericData;
            myPublishedContentWindowData.extraData = inExtraData;
        }

        // ======== Status changed

        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            // Recomputes the publish, unpublish and cast buttons whenever the number of windows
            // changes. Limit checks apply only when the window is unpublished, owned by the
            // current user, or has no owner. Casting to a big screen then disables publishing and
            // scaling, and host control can override the result last.
            Debug.Log("[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent][Enter]");

            base.OnPDSContentWindowNumChangedEvent(inEvent);

            bool tempNeedToCheckNumLimit = false;
            if (myPublishedContentWindowData != null)
            {
                // An empty ownerId is treated like the user's own window.
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id || string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                {
                    tempNeedToCheckNumLimit = true;
                }
            }
            else
            {
                tempNeedToCheckNumLimit = true;
            }

            Debug.Log($"[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent] tempNeedToCheckNumLimit : {tempNeedToCheckNumLimit}");

            if (tempNeedToCheckNumLimit)
            {
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePptNumberLimit())
                {
                    statusBar.StatusBarView.SetUnPublishBtnEnable(false);
                }
                else
                {
                    statusBar.StatusBarView.SetUnPublishBtnEnable(true);
                }

                // At the published limit, a window that is published with a live guid keeps its
                // unpublish button and cast access. Any other window loses publish, and cast stays
                // open only if this user published it. Below the limit, publish and cast are both
                // enabled.
                if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedPptNumberLimit())
                {
                    Debug.Log("[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent] IsOverPublishedPptNumberLimit");

                    if (myPublishedContentWindowData != null && !string.IsNullOrEmpty(myPublishedContentWindowData.guid) && IsPublished)
                    {
                        Debug.Log($"[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent] Window : {myPublishedContentWindowData.guid} is published");
                        statusBar.StatusBarView.SwitchToUnPublishBtn();
                        statusBar.StatusBarView.SetCastRootBtnEnable(true);
                    }
                    else
                    {
                        statusBar.StatusBarView.SwitchToOpenCastToScreenSubMenuBtn();
                        statusBar.StatusBarView.CastToScreenSubMenu.Hide();
                        statusBar.StatusBarView.SetPublishBtnEnable(false);
                        statusBar.StatusBarView.SetUnPublishBtnEnable(true);
                        statusBar.StatusBarView.SetCastRootBtnEnable(isSelfPublished);
                    }
                }
                else
                {
                    statusBar.StatusBarView.SetPublishBtnEnable(true);
                    statusBar.StatusBarView.SetCastRootBtnEnable(true);
                }
            }

            // Applied after the limit rules, so a cast window has these buttons disabled whatever
            // the limits decided.
            if (GetCastingToBigScreenIndice().Count > 0)
            {
                Debug.Log("[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent] This is a window cast as big screen, need to disable scale and publish buttons");
                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
                statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetLockTransformBtnEnable(false);
            }

            SetupOwnerButtons();
            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

            if (IsHostControlLockedSharing)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowPptMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        // ======== HLS feature
        private string selfUserId;
        /// <summary>
        /// Set from the slider and the audio button. While true, the region rule forces volume 0
        /// and the private-talk rule does nothing.
        /// </summary>
        private bool isMute;
        private const int k_DefaultVolume = 50;

        /// <summary>
        /// Gets or creates this window's movie texture, attaches the player component once, binds
        /// the texture to the menu's movie plane, and rewires its buffering, reset and first-frame
        /// callbacks to this controller before playing. A missing texture or missing data destroys
        /// the texture and returns without playing.
        /// </summary>
        public void PlayPptHls(PptHlsData nowPptHlsData)
        {
            Debug.Log($"[PDSContentWindowPptMenuController][Enter][PlayPptHls] HLS URL");

            var nowTexture = GetHlsPlayer();

            if (nowTexture == null)
            {
                Debug.LogError($"[PDSContentWindowPptMenuController][Enter][PlayPptHls] cannot get a hls player return");
                DestroyNowHlsPlayer();
                return;
            }


            if (nowPptHlsData == null)
            {
                Debug.LogError($"[PDSContentWindowPptMenuController][Enter][PlayPptHls] nowPptHlsData is null return");
                DestroyNowHlsPlayer();
                return;
            }

            // The player component is added once and reused by later calls. StopPptHls destroys
            // it, and the next call adds a fresh one.
            if (null == pptHlsPlayer)
            {
                pptHlsPlayer = gameObject.AddComponent<VRMeetingPptHlsPlayer>();
            }
            //Set video texture
            nowTexture.SetTextureToVideoTexture(menuView.MoviePlane);
            nowTexture.OnBufferingChanged = OnBufferingChanged;
            nowTexture.OnResetVideoUrl = OnResetVideoUrl;

            // Clears earlier first-frame handlers before adding this one, so repeated calls, such
            // as one per page change, leave a single handler.
            nowTexture.RemoveAllRenderFirstFrameEvent();
            nowTexture.addRenderFirstFrameEvent(OnRenderFirstFrame);
            //Set hls url
            pptHlsPlayer.SetData(nowTexture, nowPptHlsData);

            // The loading blocker is shown only when the texture is neither paused nor started.
            // OnRenderFirstFrame or the buffering callback hides it.
            if((nowTexture.GetState() != JalveVik.MovieTexture.State.Pause) && (nowTexture.GetState() != JalveVik.MovieTexture.State.Start))
            {
                menuView.SetBlockerActive(true);//show loading
            }

            //Play!
            pptHlsPlayer.ShowPptHls();

            //Update UI
            menuView.ShowVideo();

            Debug.Log($"[PDSContentWindowPptMenuController][Leave][PlayPptHls]");
        }

        /// <summary>
        /// Tears down playback in order: the coroutine, the player component, the texture binding
        /// and image view when the window still exists, and finally the movie texture. Each step is
        /// guarded by a null check or the destroyed flag, so OnClose followed by OnDestroy runs the
        /// method twice without repeating the component destroy.
        /// </summary>
        public void StopPptHls()
        {
            Debug.Log($"[PDSContentWindowPptMenuController][StopPptHls][Enter]");
            if (bufferingUICoroutine != null)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][StopPptHls] bufferingUICoroutine is not null, try to stop and clear it.");
                StopCoroutine(bufferingUICoroutine);
                bufferingUICoroutine = null;
            }

            if (pptHlsPlayer != null)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][StopPptHls] pptHlsPlayer is not null, try to destroy it.");
                Destroy(pptHlsPlayer);
                pptHlsPlayer = null;
            }

            if (!IsDestroyed)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][StopPptHls] window is not destroyed, try to get movie texture.");

                // Passing false keeps this lookup from creating a texture just to remove it from
                // the plane.
                var nowTexture = GetHlsPlayer(false);
                if (nowTexture != null)
                {
                    nowTexture.RemoveVideoTexture(menuView.MoviePlane);
                }

                //Update UI
                menuView.ShowImage();
            }

            DestroyNowHlsPlayer();

            Debug.Log($"[PDSContentWindowPptMenuController][StopPptHls][Leave]");
        }

        /// <summary>
        /// Mirrors the buffering state on the blocker and counts consecutive buffering reports. At
        /// MaxBufferingCount (40) in a row, the texture stops immediately, and it is played again
        /// when the window is published. The count resets only when a non-buffering report arrives.
        /// </summary>
        private void OnBufferingChanged(object obj, bool isBuffering)
        {
            Debug.LogFormat($"[PDSContentWindowPptMenuController][OnBufferingChanged] isBuffering:{isBuffering}");
            //Show circle indicator
            menuView.SetBlockerActive(isBuffering);

            if (isBuffering)
            {
                bufferingCount++;
            }
            else
            {
                bufferingCount = 0;
            }

            if (bufferingCount >= MaxBufferingCount)
            {
                Debug.LogWarning($"[PDSContentWindowMovMenuController][OnBufferingChanged] bufferingCount is {bufferingCount}, and exceed {MaxBufferingCount}, restart player");
                GetHlsPlayer().StopImmediately();
                if (IsPublished)
                {
                    PlayPptHls(pptHlsDetailData);
                }
            }
        }

        /// <summary>
        /// Passes the texture's reset notice to the player component, when one exists.
        /// </summary>
        private void OnResetVideoUrl(object obj, System.EventArgs args)
        {
            Debug.LogFormat($"[PDSContentWindowPptMenuController][OnResetVideoUrl]");
            if (pptHlsPlayer != null)
            {
                pptHlsPlayer.ResetDelayControllPptHlsMovie();
            }
        }

        /// <summary>
        /// The first rendered frame ends loading. The region and private-talk volume is applied now
        /// that the stream is actually playing.
        /// </summary>
        private void OnRenderFirstFrame()
        {
            Debug.LogFormat($"[PDSContentWindowPptMenuController][OnRenderFirstFrame]");

            //停止refresh直接顯示
            menuView.SetBlockerActive(false);

            SetVolumeByCheckRegion();
        }

        public void OnReloadBtnClicked()
        {
            ReloadWithCurrentData();
        }
        /// <summary>
        /// Published windows first re-run setup from their own record, which restarts the stream at
        /// the saved page. PlayToPage then redraws the image when unpublished, or saves and replays
        /// again when published.
        /// </summary>
        private void ReloadWithCurrentData()
        {
            print($"[PDSContentWindowPptMenuController][ReloadWithCurrentData]");
            if (myPublishedContentWindowData != null)
            {
                print("[PDSContentWindowPptMenuController][ReloadWithCurrentData] Reload with published data");
                SetupPublishedContentWindowData(myPublishedContentWindowData);
            }
            PlayToPage();
        }

        /// <summary>
        /// Sets the texture volume directly, bypassing the region and private-talk rules until one
        /// of their events next fires. A value of 0 counts as mute. The stored volume is truncated,
        /// so 37.8 becomes 37.
        /// </summary>
        public void OnVolumeChanged(float volume)
        {
            var nowTexture = GetHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }

            nowTexture.SetVolume(volume);
            if (volume == 0)
            {
                isMute = true;
                menuView.SetMute(true);
            }
            else
            {
                isMute = false;
                menuView.SetMute(false);
            }
            nowVolume = (int)volume;
        }
        public void OnVolumeBarPressUp(Hand hand, InputInfo info)
        {
        }
        /// <summary>
        /// Toggles mute. When muting, it stores the texture's current volume and moves the slider
        /// to 0. When unmuting, it moves the slider back to the stored value. It changes only the
        /// menu view.
        /// </summary>
        public void OnAudioBtnClicked()
        {
            var nowTexture = GetHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }

            isMute = !isMute;
            if (isMute)
            {
                muteBeforeVolume = (int)nowTexture.GetVolume();
                menuView.SetAudioVolume(0);
            }
            else
            {
                menuView.SetAudioVolume(muteBeforeVolume);
            }
        }

        //======== Opreate move texture

        private int nowMovieTextureIdx = 0;
        private int MaxBufferingCount = 40;

        /// <summary>
        /// Looks up this window's movie texture by the key user id + "PptWindow" + open index. For
        /// example, user "u7" on its third opened window uses "u7PptWindow3". A missing texture is
        /// created for local and HLS playback unless createWhenNotFound is false.
        /// </summary>
        private JalveVik.MovieTexture GetHlsPlayer(bool createWhenNotFound = true)
        {
            string key = VRMeetingDataManager.instance.UsersData.Me.Profile.Id + pptWindowName + nowMovieTextureIdx.ToString();

            JalveVik.MovieTexture movieTexture = CommonComponent.ManagerComponent<MovieTextureManager>.Instance.Get(key);
            if (movieTexture == null)
            {
                if (createWhenNotFound)
                {
                    movieTexture = CommonComponent.ManagerComponent<MovieTextureManager>.Instance.Create(key, IMediaPlayer.StreamProtocol.LocalAndHLS);
                }
            }
            Debug.Log($"[PDSContentWindowPptMenuController][GetHlsPlayer] key:{key}");
            return movieTexture;
        }

        private void DestroyNowHlsPlayer()
        {
            Debug.Log($"[PDSContentWindowPptMenuController][DestroyNowHlsPlayer][Enter]");

            // Builds the same key as GetHlsPlayer, but from the id cached in OnEnable. The three
            // callbacks set in PlayPptHls are cleared before the manager destroys the texture
            // entry.
            string key = selfUserId + pptWindowName + nowMovieTextureIdx.ToString();
            var nowTexture = CommonComponent.ManagerComponent<MovieTextureManager>.Instance.Get(key);
            if (nowTexture != null)
            {
                Debug.Log($"[PDSContentWindowPptMenuController][DestroyNowHlsPlayer] nowTexture is not null, try to destroy it");
                nowTexture.OnBufferingChanged = null;
                nowTexture.OnResetVideoUrl = null;
                nowTexture.RemoveAllRenderFirstFrameEvent();
                CommonComponent.ManagerComponent<MovieTextureManager>.Instance.Destory(key);
            }
            Debug.Log($"[PDSContentWindowPptMenuController][DestroyNowHlsPlayer][Leave] key:{key}");
        }

        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            Debug.Log("[PDSContentWindowPptMenuController][UnCastToScreen][Enter]");
            // The guid is read before the base call and stays empty when there is no record, so a
            // stop-sharing telemetry event is sent for the big screen on every call.
            string tempGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.BigScreen, tempGuid));
            Debug.Log("[PDSContentWindowPptMenuController][UnCastToScreen][Leave]");
        }

        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowPptMenuController][CastToScreen]");
            
            // Leaving a public-panel share for a first big screen reports the panel share as
            // stopped. The base call's result is returned unchanged.
            if (IsPublished && !IsCastingToAnyBigScreen())
            {
                string tempGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, TelemetrySharingTarget.PublicPanel, tempGuid));
            }
            
            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        /// <summary>
        /// Reads comments for CurrentPage, which also raises a stored index below 1 to 1. It
        /// returns an empty string when the page has no entry.
        /// </summary>
        public string GetCurrentPageComments()
        {
            if (pptHlsDetailData != null && pptHlsDetailData.Pages.ContainsKey(CurrentPage))
            {
                return pptHlsDetailData.Pages[CurrentPage].comments;
            }

            return "";
        }

        /// <summary>
        /// Same cast-button rule as in OnPDSContentWindowNumChangedEvent: at the published limit,
        /// only a window this user published keeps cast access, and below it cast stays enabled.
        /// </summary>
        public void SetIsSelfPublishedAndRefreshCastRootBtn(bool inIsSelfPublished)
        {
            isSelfPublished = inIsSelfPublished;
            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedPptNumberLimit())
            {
                statusBar.StatusBarView.SetCastRootBtnEnable(isSelfPublished);
            }
            else
            {
                statusBar.StatusBarView.SetCastRootBtnEnable(true);
            }
        }
    }
}
