/*
 * Plays a video file in a content window and keeps it in step with other participants. It asks a
 * web service for the file's HLS stream data, then plays it on a movie texture that
 * MovieTextureManager holds under a per-window key, driving this window's menu view, status bar
 * and the shared 360 sphere presenter. On publishing, the playback position is written as a start
 * timestamp plus current time, and the play state, 360 mode, play mode and HD variant are
 * serialized into PublishedContentWindowData and sent to the server; receiving windows apply it
 * through SetupPublishedContentWindowData and seek to match. Volume is recomputed from subregion,
 * mute and private-talk state whenever these change. Open registers the event bus listeners that
 * CloseImp and OnDestroy remove, and the player key is created lazily and cleared by
 * DestroyNowHlsPlayer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.Movie;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events;
using VRMeeting.Data;
using VRMeeting.Events.RoomSubregion;
using VRMeeting.RoomSubregion;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using JalveVik;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Dialog;
using VRMeeting.RecordMemory;
using VRMeeting.Telemetry;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.PrivateTalk;
using UniRx;
using SmartLocalization;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowMovMenuController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Static, so it is shared by every movie window; when true, both freshly fetched data in
        /// Open and received published data are marked as 360 video whatever the server reported.
        /// </summary>
        public static bool Force360Video = false;
        [SerializeField]
        private PDSContentWindowMovMenuView movMenuView;

        private PDSStatusBarForMovWindowController statusBarMovCtrl;
        private PDSStatusBarForMovWindowView statusBarMovCtrlView;

        private PDSMovDataPackage dataPackage;
        private MovieHlsData movieHlsData;
        private MovieHlsData movieHlsHDData;
        private string movieWindowName = "MovieWindow";
        private string Sharing360VideoMsgBoxTitleLocalizationKey = "STRING_MessageMenu_Title_360VideoSharing";
        private string Sharing360VideoMsgBoxInfoLocalizationKey = "STRING_MessageMenu_Message_360VideoSharing";
        private string Sharing360VideoMsgBoxNotifyReJoinInfoLocalizationKey = "STRING_MessageMenu_Message_360VideoSharing_Rejoin";
        /// <summary>
        /// Static counter shared by all movie windows; each Open and each new player key increments
        /// it, so two windows never build the same key suffix within one run.
        /// </summary>
        private static int idx = 0;
        /// <summary>
        /// Counter value baked into the current player key and sent to others as extraData.idx; -1
        /// until the first Open, and overwritten whenever GetNowMovieTextureKey creates a new key.
        /// </summary>
        private int nowMovieTextureIdx = -1;
        /// <summary>
        /// Empty means this window owns no player yet; GetNowMovieTextureKey fills it and
        /// DestroyNowHlsPlayer clears it after the player is destroyed.
        /// </summary>
        private string nowHlsPlayerKey = string.Empty;
        /// <summary>
        /// Volume chosen by the user, as an int taken from the volume bar's float; muting and
        /// region rules set the player to 0 without changing this value, and private talk plays it
        /// at a tenth.
        /// </summary>
        private int nowVolume = 50;
        /// <summary>
        /// Player volume captured when the audio button mutes, written back to the volume view on
        /// unmute.
        /// </summary>
        private int muteBeforeVolume = 50;
        private string videoLoadFailTitleKey = "STRING_360video_Title_LoadFail";
        private string videoLoadFailMsgKey = "STRING_360video_Message_LoadFail";
        private string videoDecodeFailTitleKey = "STRING_360video_Title_DecodeFailed";
        private string videoDecodeFailMsgKey = "STRING_360video_Message_DecodeFailed";
        /// <summary>
        /// Set by PlayOnMovieTexture so Update reports the video texture's memory size once a
        /// texture exists; lastRecordTextureMemoryTime limits that wait to 30 seconds.
        /// </summary>
        private bool bReadyToRecordTextureMemory = false;
        private float lastRecordTextureMemoryTime = 0;
        /// <summary>
        /// Instance id of the recorded texture, used by OnDestroy to remove the record; stays -1 if
        /// no texture was ever recorded.
        /// </summary>
        private int recordTextureMemoryId = -1;
        private System.TimeSpan duration;
        private System.TimeSpan currentTime;
        /// <summary>
        /// Number of buffering-started notifications in a row, with no buffering-ended between
        /// them, after which OnBufferingChanged stops and restarts the player.
        /// </summary>
        private int MaxBufferingCount = 40;
        private bool isMute = false;
        public bool IsPlay { get { return isPlay; } }
        public bool Is360Video { get { return movieHlsData==null?false: movieHlsData.is360Video; } }
        private const int k_DefaultVolume = 50;

        /// <summary>
        /// Local view of whether the video is playing; PlayPauseChange, PlayOnMovieTexture,
        /// PauseAndSeekToCurrentPos and received state set it, and Update clears it when the player
        /// reports Ended.
        /// </summary>
        private bool isPlay = false;

        /// <summary>
        /// Seconds of local playback while the window is not published, sent as view telemetry from
        /// OnDestroy when the window is still unpublished.
        /// </summary>
        private float localPlayTotalTime = 0;

        private int goInstanceId = -1;
        private bool isSelfPublished = false;
        /// <summary>
        /// Last "play" or "pause" state received from the publisher; receivers use it to restore
        /// playback after buffering restarts and app resume.
        /// </summary>
        private string lastPlayPauseStatus;
        /// <summary>
        /// True from time-bar press until one second after release; Update passes its negation to
        /// SetCurrentPlayTime on the view.
        /// </summary>
        private bool isPlayTimeBarPressDown = false;
        /// <summary>
        /// Seconds picked on the time bar, used by SeekByUITime and sent to others by
        /// SyncSeekTimeToOthers.
        /// </summary>
        private float nowPlayTime;
        private bool isPrivateTalkStart = false;
        /// <summary>
        /// Counts consecutive buffering-started notifications; every play, pause or seek entry
        /// point resets it so a fresh action starts a new count.
        /// </summary>
        private int bufferingCount = 0;
        /// <summary>
        /// True while this window's video is shown in the 360 sphere, set by the local confirm or
        /// by received extra data; it stops the private-talk reduction and decides whether
        /// ShowHide360VideoOnClient hides the sphere.
        /// </summary>
        private bool is360Mode = false;
        /// <summary>
        /// True once Init360VideoMode bound this window's player to the sphere, so OnDestroy
        /// un-inits the sphere only when this window set it up.
        /// </summary>
        private bool isPanelInitTo360Mode = false;
        /// <summary>
        /// Set by OnMediaPlayerError; while true, play/pause, 360, publish, audio and time-bar
        /// handlers return at once, and nothing in this class sets it back to false.
        /// </summary>
        private bool isErrorOccur = false;

        /// <summary>
        /// True only after Open received a data package; windows built from someone else's
        /// published data skip the error panel in OnMediaPlayerError.
        /// </summary>
        private bool isSelfOpened = false;
        private bool isClosed = false;
        /// <summary>
        /// Guards ClientChangeMovieStatus so its listener registration runs once per window.
        /// </summary>
        private bool isRegisterEvents = false;
        /// <summary>
        /// Handle of the running close wait, kept so a second CloseImp stops the first before
        /// starting a new one.
        /// </summary>
        private Coroutine waitUnCastingUnPublishingThenCloseCoroutine = null;

        public override void Close()
        {
            // Sets isClosed after the base close so CheckVolumeAndSyncDataWhenExit360Mode and the
            // application-pause handler stop sending updates for this window.
            Debug.Log("[PDSContentWindowMovMenuController::Close]");
            base.Close();
            this.isClosed = true;
        }

        /// <summary>
        /// Tears the window down in order: uncasts every big screen this window is casting to,
        /// unpublishes without the pause-and-seek step, removes the listeners, destroys the player,
        /// then waits for the outstanding web requests before raising the close event.
        /// </summary>
        public void CloseImp()
        {
            if (isCastingToBigScreens != null)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; i++)
                {
                    if (isCastingToBigScreens[i])
                    {
                        // The final true asks the base to uncast immediately; the trailing false
                        // passes false for inNeedToMoveToHmd.
                        UnCastToScreen(i, null, null, true, false);
                    }
                }
            }
            if (IsPublished)
            {
                // Passing true skips PauseAndSeekToCurrentPos in UnPublishWindow, since the player
                // is destroyed a few lines later.
                UnPublishWindow(true);
            }
            Debug.Log("[PDSContentWindowMovMenuController::CloseImp]");
            EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360Video);
            EventBus.StopListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
            EventBus.StopListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PDSStackUiDeviceApplicationPauseEvent>(OnSelfPDSContentWindowApplicationPause);
            DestroyNowHlsPlayer();
            // Stops an earlier wait so only one PDSCloseMovWindowEvent is raised even if CloseImp
            // runs twice.
            if (waitUnCastingUnPublishingThenCloseCoroutine != null)
            {
                StopCoroutine(waitUnCastingUnPublishingThenCloseCoroutine);
                waitUnCastingUnPublishingThenCloseCoroutine = null;
            }
            waitUnCastingUnPublishingThenCloseCoroutine = StartCoroutine(WaitUnCastingUnPublishingThenClose());
        }

        /// <summary>
        /// Polls each frame while an uncast or unpublish request is still running, for at most 5
        /// seconds of unscaled time, so the close also proceeds when time scale is 0 or a request
        /// never answers; either way it waits one more frame and then raises the close event for
        /// the right hand.
        /// </summary>
        IEnumerator WaitUnCastingUnPublishingThenClose()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][WaitUnCastingUnPublishingThenClose]");
            float tempTimer = 0;
            while (tempTimer < 5 && (this.IsUncasting || this.IsUnPublishing))
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            yield return null;
            EventBus.TriggerEvent(new PDSCloseMovWindowEvent(Hand.RIGHT, gameObject, null));
        }

        protected override void OnDestroy()
        {

            Debug.Log($"[PDSContentWindowMovMenuController::OnDestroy]");
            Debug.Log($"[PDSContentWindowMovMenuController][OnDestroy] Remove memory usage");
            // Removes this window's texture memory record by game object id; the texture id is -1
            // when Update never managed to record one.
            EventBus.TriggerEvent(new RemoveContentWindowTextureMemoryUsageEvent(gameObject.GetInstanceID(), recordTextureMemoryId));
            //no need to close subwindow, because parent destroy subviews also
            if (!IsPublished) //not publish to other call send
            {
                // Create temporary telemetry view content event
                // It will update total view time in server
                Debug.Log($"[PDSContentWindowMovMenuController::OnDestroy] TelemetryViewContentEvent, FileType.Movie");
                EventBus.TriggerEvent(new TelemetryViewContentEvent(TelemetryContentCategory.File, FileType.Movie, localPlayTotalTime));
            }

            base.OnDestroy();

            // The sphere is shared, so it is hidden and un-initialised only when this window was
            // the one that bound its player to it.
            if (isPanelInitTo360Mode)
            {
                UnInit360VideoMode();
            }

            DestroyNowHlsPlayer();
            EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360Video);
            EventBus.StopListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
            EventBus.StopListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PDSStackUiDeviceApplicationPauseEvent>(OnSelfPDSContentWindowApplicationPause);
        }

        private void Start()
        {
            // Starts a watchdog that reloads the video when the plane stays without a texture.
            ReloadVideoWhenDataPackageExistAndEmptyTextureTimeout();
        }
        private void ReloadVideoWhenDataPackageExistAndEmptyTextureTimeout()
        {
            // Observable.Interval emits 0, 1, 2 … once a second; the first Where runs on every
            // tick, the second keeps only non-zero multiples of 15, so a reload happens on ticks
            // 15, 30, 45 … whenever the plane has no texture at that tick, and AddTo ties the
            // subscription's lifetime to this component.
            print($"[ReloadVideoWhenDataPackageExistAndEmptyTextureTimeout] Start tracking");
            int shouldReloadCountThreshold = 15;
            Observable.Interval(System.TimeSpan.FromSeconds(1))
                .Where(_ => CheckShouldReload())
                .Where(unitIdx => unitIdx > 0 && unitIdx % shouldReloadCountThreshold == 0)
                .Subscribe(_ => ReloadWithCurrentData())
                .AddTo(this);
        }
        /// <summary>
        /// True when a package was opened, a player exists and is not buffering, yet the movie
        /// plane's material has no texture; GetHlsPlayer creates a player when none exists under
        /// the key, so the check itself can create one.
        /// </summary>
        private bool CheckShouldReload()
        {
            JalveVik.MovieTexture nowMovieTexture = GetHlsPlayer();
            return
                dataPackage != null
                && nowMovieTexture != null
                && nowMovieTexture.IsBuffering() == false
                && movMenuView.IsMoviePlaneMaterialNoTexture();
        }
        public override void Open(object inInfo)
        {
            // The base call runs even for null info, which then only logs and returns without
            // registering listeners.
            base.Open(inInfo);

            if (inInfo == null)
            {
                Debug.LogError("[PDSContentWindowMovMenuController][Open] inInfo is null");
                return;
            }

            // The blocker stays on until buffering ends or a publish or unpublish request
            // completes, as those paths turn it off.
            uiView.SetBlockerActive(true);
            isSelfOpened = true;
            dataPackage = inInfo as PDSMovDataPackage;

            if (dataPackage == null)
            {
                Debug.LogError("[PDSContentWindowMovMenuController][Open] dataPackage is null");
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController][Open] isOpenWith360Mode : {dataPackage.isOpenWith360Mode}");
            statusBarMovCtrl = (PDSStatusBarForMovWindowController)statusBar;
            statusBarMovCtrlView = (PDSStatusBarForMovWindowView)statusBar.StatusBarView;

            // Advances the shared counter for this opening; the key itself is built lazily later
            // by GetNowMovieTextureKey.
            idx++;
            nowMovieTextureIdx = idx;
            // The stream data arrives asynchronously; everything in this callback runs only on
            // success, and a null result leaves the window without a player.
            GetMovieFileHlsData(dataPackage.fileData.name, dataPackage.fileData.underFolder, (MovieHlsData data) => {
                if (data == null)
                {
                    Debug.LogError("[PDSContentWindowMovMenuController][Open] movie hls data is null");
                    return;
                }
                movieHlsData = data;
                movMenuView.SetDuration(movieHlsData.totalVideoDuration);
                statusBarMovCtrlView.SetTitleText(data.filename);
                // Playback starts before the forced-360 flag and HD lookup, so the first frame
                // does not wait for the second request.
                PlayOnMovieTexture();
                movMenuView.SetAudioVolume(nowVolume);

                if (Force360Video)
                {
                    data.is360Video = true;
                }

                statusBarMovCtrlView.SetVideoIs360(data.is360Video);

                // Builds the HD name by inserting "_HD" before the last dot, e.g. "talk.mp4" gives
                // "talk_HD.mp4" and "a.b.mp4" gives "a.b_HD.mp4"; a name without a dot skips the
                // HD lookup.
                int extPos = dataPackage.fileData.name.LastIndexOf(".");
                if (extPos != -1)
                {
                    string hdFileName = dataPackage.fileData.name.Insert(extPos, "_HD");
                    // This second request replaces nowGetHlsDataCallback, which is safe here
                    // because the first response has already been delivered.
                    Get360HDMovieData(hdFileName, dataPackage.fileData.underFolder);
                }

                // Opens straight into the sphere only when the data says 360 and the package asked
                // for 360 mode.
                if (data.is360Video && dataPackage.isOpenWith360Mode)
                {
                    Debug.Log($"[PDSContentWindowMovMenuController::Open] open with 360 mode");
                    On360ModeClick();
                }
            });

            // Listeners are added here, after the request is issued; CloseImp and OnDestroy remove
            // the same seven.
            EventBus.StartListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
            goInstanceId = gameObject.GetInstanceID();
            EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360Video);
            EventBus.StartListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PDSStackUiDeviceApplicationPauseEvent>(OnSelfPDSContentWindowApplicationPause);
        }

        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            //[Reset to default volume] 
            void ResetVolume(int defaultVolume)
            {
                nowVolume = defaultVolume;
                // Mute follows the default, so with k_DefaultVolume at 50 this always unmutes.
                isMute = defaultVolume == 0;
                GetHlsPlayer()?.SetVolume(defaultVolume);
                movMenuView.SetMute(isMute);
                movMenuView.SetAudioVolume(defaultVolume);
            }
            Debug.Log($"[PDSContentWindowMovMenuController::OnPlayerJoinedRoom] Reset to default volume: {k_DefaultVolume}");
            ResetVolume(k_DefaultVolume);
        }

        private void OnLocalPlayerEnterSubregion(EnterSubregionEvent theEvent)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][OnLocalPlayerEnterSubregion] Local user entered region: {theEvent.regionId}");
            // Region changes only recompute volume; playback state is untouched.
            SetVolumeByCheckRegion();
        }

        private void OnPrivateTalkStart(PrivateTalkStartEvent theEvent)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][OnPrivateTalkStart]");
            // The flag set here can be overwritten in AdjustVideoVolumeByPrivateTalkStatus when
            // the private talk manager exists, since that method reads the manager's own status.
            isPrivateTalkStart = true;
            SetVolumeByCheckRegion();
        }

        private void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][OnPrivateTalkStop]");
            isPrivateTalkStart = false;
            SetVolumeByCheckRegion();
        }

        private void OnMovieTextureCanBeReplacedChanged(MovieTextureCanBeReplacedChangedEvent theEvent)
        {
            // Enables publishing only while MovieTextureManager reports the shared-video limit is
            // not exceeded.
            Debug.Log($"[PDSContentWindowMovMenuController::OnMovieTextureCanBeReplacedChanged] IsExceedShareVideo: {MovieTextureManager.Instance.IsExceedShareVideo()}");

            statusBarMovCtrlView.SetPublishBtnEnable(!MovieTextureManager.Instance.IsExceedShareVideo());
        }

        private void OnMovieTextureDestroyed(MovieTextureDestoryedEvent theEvent)
        {
            // Every window receives this event; only the one whose current key matches reacts.
            if (theEvent.key != this.nowHlsPlayerKey)
            {
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController::OnMovieTextureDestroyed]");
            if (theEvent.movieTexture != null)
            {
                // Detaches the plane from the destroyed texture, then shows a black frame and the
                // stopped indicator so the plane keeps no stale image.
                theEvent.movieTexture.RemoveVideoTexture(movMenuView.MoviePlane);
            }
            movMenuView.SetBlackTextureToMovieObj();
            movMenuView.ShowVideoStopped(true);
        }

        private void OnEnter360Video(Enter360VideoEvent theEvent)
        {
            Debug.Log($"[PDSContentWindowMovMenuController::OnEnter360Video] IsPublished:{IsPublished} isPlay:{isPlay}");
            // Another 360 video started, so an unpublished local video that is playing gets
            // paused; published windows keep their shared state and nothing is synced here.
            if (!IsPublished && isPlay)
            {
                isPlay = PlayPauseChange();
                
            }
        }

        private void Get360HDMovieData(string hdFileName, string folder)
        {
            Debug.Log($"[PDSContentWindowMovMenuController::Get360HDMovieData]");
            // Stores whatever arrives, so a missing HD file leaves movieHlsHDData null and
            // publishing then sends no HD data.
            GetMovieFileHlsData(hdFileName, folder, (MovieHlsData data) => {
                Debug.Log($"[PDSContentWindowMovMenuController::Get360HDMovieData]");
                if (data == null)
                {
                    Debug.LogWarning($"[PDSContentWindowMovMenuController::Get360HDMovieData] not find hd movie data");
                }
                movieHlsHDData = data;
            });
        }

        /// <summary>
        /// A single callback slot: each GetMovieFileHlsData call overwrites it, and any response,
        /// success or error, is delivered to whatever callback is stored at that time.
        /// </summary>
        private delegate void OnGetHlsData(MovieHlsData movHlsData);
        private OnGetHlsData nowGetHlsDataCallback = null;
        private void GetMovieFileHlsData(string inFilename, string inUnderFolder, OnGetHlsData callback)
        {
            Debug.Log("[PDSContentWindowMovMenuController::OpenMovieFileHls]");

            // Request parameters: file path and folder from the caller, token of the current file
            // room, the local user's id and page index 1.
            FileNameTokenUid fileNameTokenUid = new FileNameTokenUid();
            fileNameTokenUid.filepath = inFilename;
            fileNameTokenUid.underFolder = inUnderFolder;
            fileNameTokenUid.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                fileNameTokenUid.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                fileNameTokenUid.Uid = "1";
            }
            fileNameTokenUid.PageIndex = 1; //start from one

            nowGetHlsDataCallback = callback;

            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            webHelper.OpenHlsMovieFileRequest(fileNameTokenUid, OnMovieHlsComplete, OnOpenMovieHlsError);
        }

        private void OnMovieHlsComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowMovMenuController][OnMovieHlsComplete]");
            // JsonUtility parses into a fresh MovieHlsData; if that yields null, a generic request
            // error event is raised and the stored callback is not called.
            MovieHlsData data = JsonUtility.FromJson<MovieHlsData>(inStr);
            if (data == null)
            {
                Debug.LogError("Open HLS movie return invalid data : " + inStr);
                EventBus.TriggerEvent(new FileRequestErrorEvent(""));
                return;
            }

            if (nowGetHlsDataCallback != null)
            {
                nowGetHlsDataCallback(data);
            }
        }

        private void OnOpenMovieHlsError(string inStr)
        {
            Debug.LogError($"[PDSContentWindowMovMenuController::OnOpenMovieHlsError: {inStr}");
            // The callback still runs with null, so Open and Get360HDMovieData see the failure
            // through their null checks.
            EventBus.TriggerEvent(new FileRequestErrorEvent(""));
            if (nowGetHlsDataCallback != null)
            {
                nowGetHlsDataCallback(null);
            }
        }
        public void OnPlayPauseBtnClicked()
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::OnPlayPauseBtnClicked isErrorOccur return");
                return;
            }
            // Toggles the player, then writes the new play or pause state into the published data
            // and sends it through the status bar.
            isPlay = PlayPauseChange();
            SyncPublishedData(isPlay);
        }
        public void OnReloadBtnClicked()
        {
            ReloadWithCurrentData();
        }
        /// <summary>
        /// Published data wins: a published window is rebuilt from it, otherwise the original
        /// package is opened again, which starts a new stream-data request.
        /// </summary>
        void ReloadWithCurrentData()
        {
            print($"[PDSContentWindowMovMenuController][ReloadWithCurrentData]");
            if (myPublishedContentWindowData != null)
            {
                print($"[PDSContentWindowMovMenuController][ReloadWithCurrentData] Reload with published data");
                SetupPublishedContentWindowData(myPublishedContentWindowData);
            }
            else if (dataPackage != null)
            {
                print($"[PDSContentWindowMovMenuController][ReloadWithCurrentData] Reload with data package");
                Open(dataPackage);
            }
        }
        /// <summary>
        /// Toggles by player state and returns the resulting play flag: Prepared plays, Pause
        /// resumes, Start pauses (false), Ended or UninitSource restart the stream, and any other
        /// state only logs; a missing player and unknown states both return true.
        /// </summary>
        private bool PlayPauseChange(bool isImmediately = false)
        {
            bufferingCount = 0;
            bool isPlay = true;
            // Captures the position before the state changes, so movieHlsData holds where playback
            // was at the moment of the toggle.
            UpdateCurrentPlayTime();
            JalveVik.MovieTexture nowMovTexture = GetHlsPlayer();
            if (nowMovTexture == null)
            {
                Debug.Log("[PDSContentWindowMovMenuController::OnPlayPauseBtnClicked: movieTexture is null, cannot create a movietexutre");
                return isPlay;
            }
            switch (nowMovTexture.GetState())
            {
                case JalveVik.MovieTexture.State.Prepared:
                    nowMovTexture.Play();
                    isPlay = true;
                    break;
                case JalveVik.MovieTexture.State.Pause:
                    nowMovTexture.Resume();
                    isPlay = true;
                    break;
                case JalveVik.MovieTexture.State.Start:
                    nowMovTexture.Pause();
                    isPlay = false;
                    break;
                case JalveVik.MovieTexture.State.Ended:
                case JalveVik.MovieTexture.State.UninitSource:
                    this.PlayOnMovieTexture();
                    isPlay = true;
                    break;
                default:
                    Debug.LogError($"OnPlayPauseBtnClicked other state:{nowMovTexture.GetState()}");
                    break;
            }
            // Reapplies region, mute and private-talk volume after every transition, as a
            // restarted player needs its volume set again.
            SetVolumeByCheckRegion();
            return isPlay;
        }

        /// <summary>
        /// Needs movieHlsData already loaded; binds the player to the movie plane, replaces its
        /// error handlers with OnMediaPlayerError only, sets the HLS URL and starts or resumes,
        /// then arms texture memory recording.
        /// </summary>
        public void PlayOnMovieTexture()
        {
            bufferingCount = 0;

            Debug.Log("[PDSContentWindowMovMenuController][Enter][PlayOnMovieTexture] duration : " + movieHlsData.totalVideoDuration);
            JalveVik.MovieTexture nowMovTexture = GetHlsPlayer();

            if (nowMovTexture == null)
            {
                Debug.LogError("[PDSContentWindowMovMenuController][Enter][PlayOnMovieTexture] cannot get a hls player return");
                return;
            }
            nowMovTexture.SetTextureToVideoTexture(movMenuView.MoviePlane);
            // Clearing first keeps repeated calls from stacking several error handlers on the same
            // player.
            nowMovTexture.RemoveAllErrorEvent();
            nowMovTexture.AddErrorEvent(OnMediaPlayerError);
            nowMovTexture.SetVideoUrl(movieHlsData.GetHlsFullUrl(), true, movieHlsData.assetInfoId);
            if (nowMovTexture.GetState() == JalveVik.MovieTexture.State.Pause)
            {
                nowMovTexture.Resume();
            }
            else
            {
                nowMovTexture.Play();
            }
            isPlay = true;
            movMenuView.ShowVideoStopped(false);

            bReadyToRecordTextureMemory = true;
            lastRecordTextureMemoryTime = 0;
        }

        /// <summary>
        /// Seeks to the time implied by the shared start timestamp, converting seconds to the
        /// player's milliseconds; a result of -1 (video ended) seeks nothing.
        /// </summary>
        private void SeekToCurrectTime(JalveVik.MovieTexture nowTexture)
        {
            bufferingCount = 0;
            float tempSeekTo = GetNowPlayDurationByHlsData();
            if (tempSeekTo >= 0)
            {
                Debug.Log($"[PDSContentWindowMovMenuController][SeekToCurrectTime] {tempSeekTo * 1000f}");
                nowTexture.Seek(tempSeekTo * 1000f);
            }
        }

        /// <summary>
        /// Elapsed seconds since movieStartTime, e.g. start 1,000,000 ms and now 1,090,000 ms gives
        /// 90; if that reaches totalVideoDuration (say 60) the result is -1, and anything below 2
        /// seconds, including negative values from a start time in the future, becomes 0.
        /// </summary>
        private float GetNowPlayDurationByHlsData()
        {
            var nowUnitTimeStamp = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            var tempSeekTo = (nowUnitTimeStamp - movieHlsData.movieStartTime) / 1000f;
            Debug.Log($"[PDSContentWindowMovMenuController][GetNowPlayDurationByHlsData] nowUnitTimeStamp:{nowUnitTimeStamp}, movie statrtTime:{movieHlsData.movieStartTime}, temapSeekTo:{tempSeekTo}");

            if (tempSeekTo >= movieHlsData.totalVideoDuration)
            {
                tempSeekTo = -1;
            }

            if (tempSeekTo < 2 && tempSeekTo != -1)
            {
                tempSeekTo = 0;
            }

            Debug.Log($"[PDSContentWindowMovMenuController][GetNowPlayDurationByHlsData] tempSeekTo : {tempSeekTo} secs");
            return tempSeekTo;
        }

        /// <summary>
        /// Returns the player under this window's key, creating one with the given replaceable flag
        /// when the manager has none; a new player gets the buffering and first-frame handlers
        /// attached once, at creation.
        /// </summary>
        private JalveVik.MovieTexture GetHlsPlayer(bool isCanbeReplaced = true)
        {
            var key = GetNowMovieTextureKey();
            if (nowHlsPlayerKey != key)
            {
                DestroyNowHlsPlayer();
            }
            var movTexture = MovieTextureManager.Instance.Get(key);
            if (movTexture == null)
            {
                movTexture = MovieTextureManager.Instance.Create(key, IMediaPlayer.StreamProtocol.LocalAndHLS, isCanbeReplaced);
                movTexture.OnBufferingChanged += OnBufferingChanged;
                movTexture.addRenderFirstFrameEvent(OnFirstFrame);
            }
            return movTexture;
        }
        /// <summary>
        /// Lookup only, never creates; Update and the volume methods use it so polling does not
        /// bring a player into existence.
        /// </summary>
        private JalveVik.MovieTexture GetNowHlsPlayer()
        {
            return MovieTextureManager.Instance.Get(nowHlsPlayerKey);
        }


        /// <summary>
        /// Builds the key once as local user id + "MovieWindow" + counter, e.g. id "u7" and counter
        /// 3 give "u7MovieWindow3", and returns the cached key afterwards; it needs the local user
        /// profile to be loaded.
        /// </summary>
        private string GetNowMovieTextureKey()
        {
            if (string.IsNullOrEmpty(nowHlsPlayerKey))
            {
                idx++;
                nowMovieTextureIdx = idx;
                nowHlsPlayerKey = VRMeetingDataManager.instance.UsersData.Me.Profile.Id + movieWindowName + nowMovieTextureIdx.ToString();
            }
            return nowHlsPlayerKey;
        }
        /// <summary>
        /// Clears the buffering delegate, error handlers and first-frame handler before destroying,
        /// then empties the key so the next GetHlsPlayer builds a new key with a new counter; if no
        /// player exists under the key, the key is kept.
        /// </summary>
        private void DestroyNowHlsPlayer()
        {
            var nowTexture = MovieTextureManager.Instance.Get(nowHlsPlayerKey);
            if (nowTexture != null)
            {
                nowTexture.OnBufferingChanged = null;
                nowTexture.RemoveAllErrorEvent();
                nowTexture.removeRenderFirstFrameEvent(OnFirstFrame);
                MovieTextureManager.Instance.Destory(nowHlsPlayerKey);
                nowHlsPlayerKey = string.Empty;
            }
        }

        /// <summary>
        /// Binds the current player to the shared sphere and shows it; only after the user confirms
        /// does the window switch to 360 mode, play at full volume regardless of region, reset the
        /// play mode to Normal and, if it is the publisher, sync the new state.
        /// </summary>
        public void On360ModeClick()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][On360ModeClick]");
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::On360ModeClick isErrorOccur return");
                return;
            }
            // Init360VideoMode returns early without a player, yet Show still runs afterwards.
            Init360VideoMode();
            Video360SphereManager.Instance.SetPublishBtnStatus(IsPublished); // to show
            Video360SphereManager.Instance.Show((bool isConfirmed) => {
                Debug.Log($"[PDSContentWindowMovMenuController][On360ModeClick] isConfirmed:{isConfirmed}");
                if (!isConfirmed)
                {
                    return; 
                }
                this.is360Mode = true;
                Debug.Log($"[PDSContentWindowMovMenuController][On360ModeClick] isConfirmed true, update volume and sync data");
                // true treats the user as in the window's region, so the sphere plays at
                // nowVolume, or 0 when muted, even if the window sits elsewhere.
                UpdateVolumeByRegion(true);
                Video360SphereManager.Instance.SetPlayMode(Control360PanelController.PlayMode.Normal);

                if (IsPublished && isSelfPublished)
                {
                    SyncPublishedData(isPlay);
                }
            });
        }

        public void On360ModeExit()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][On360ModeExit]");
            is360Mode = false;
            // Only the publisher releases the sphere's media player and control bar here; for
            // receivers ShowHide360VideoOnClient handles it.
            if (isSelfPublished)
            {
                Video360SphereManager.Instance.UnInitMediaPlayerAndControlBar();
            }
            statusBar.StatusBarView.ReEnableOwnerName();
        }

        /// <summary>
        /// Requires an existing player and sphere instance; passes the player's MediaPlayer
        /// component plus title, duration, volume and mute state to the sphere's control bar,
        /// marking it as published when asked.
        /// </summary>
        private void Init360VideoMode(bool isPublished = false)
        {
            MovieTexture nowTexture = MovieTextureManager.Instance.Get(nowHlsPlayerKey);
            if (nowTexture == null)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController][Init360VideoMode] nowTexture is null");
                return;
            }

            if (Video360SphereManager.Instance == null)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController][Init360VideoMode] Video360Sphere.Instance is null");
                return;
            }
            // Set before the sphere calls so OnDestroy knows to un-init the sphere even if those
            // calls fail partway.
            isPanelInitTo360Mode = true;
            Video360SphereManager.Instance.HideErrorMsg();
            Video360SphereManager.Instance.SetAVProMediaPlayer(nowTexture.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>(), isPublished);
            Video360SphereManager.Instance.Init360ControlBar(statusBarMovCtrl, movieHlsData.filename, nowTexture, movieHlsData.totalVideoDuration, nowVolume, isMute, isPublished);
        }

        /// <summary>
        /// Hides and releases the sphere; for a published window it first clears the publish-show
        /// state so receivers are not left in shared 360 mode.
        /// </summary>
        private void UnInit360VideoMode()
        {
            isPanelInitTo360Mode = false;
            if (IsPublished)
            {
                Video360SphereManager.Instance.SetIsPublishShow(false);
            }
            Video360SphereManager.Instance.Hide();
            Video360SphereManager.Instance.UnInitMediaPlayerAndControlBar();
        }

        /// <summary>
        /// When leaving 360 mode, the publisher pauses the shared video and sends that pause, then
        /// every window recomputes its region and private-talk volume; a closed window does
        /// nothing.
        /// </summary>
        public void CheckVolumeAndSyncDataWhenExit360Mode()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][CheckVolumeAndSyncDataWhenExit360Mode] isClosed:{isClosed}");
            if (isClosed)
            {
                Debug.Log($"[PDSContentWindowMovMenuController][CheckVolumeAndSyncDataWhenExit360Mode] isClosed true, don't need to update to server");
                return;
            }
            if (IsPublished && isSelfPublished)
            {
                //stop video
                if (isPlay)
                {
                    isPlay = PlayPauseChange();
                }
                Debug.Log($"[PDSContentWindowMovMenuController][CheckVolumeAndSyncDataWhenExit360Mode] isPlay:{isPlay}");
                SyncPublishedData(isPlay);
            }
            SetVolumeByCheckRegion();
        }

        public bool GetIsPlayTimeBarPressDown()
        {
            return isPlayTimeBarPressDown;
        }

        /// <summary>
        /// Publishes in order: error guard, a player that the manager may not take for other
        /// windows, current position captured, paused state and 360 settings serialized, then the
        /// server update; success flips the published flags and UI, failure restores the buttons
        /// and uncasts.
        /// </summary>
        public void PublishWindow()
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::PublishWindow isErrorOccur return");
                return;
            }
            // The false flag only takes effect when a player is created here; an existing player
            // is made non-replaceable by the next check.
            if (null == GetHlsPlayer(false))
            {
                ShowLimitedVideoDialog();
                return;
            }

            // The manager refuses when no more non-replaceable players are allowed, which shows
            // the same no-player dialog.
            if (!MovieTextureManager.Instance.SetCanBeReplaced(GetNowMovieTextureKey(), false))
            {
                ShowLimitedVideoDialog();
                return;
            }

            UpdateCurrentPlayTime();

            Debug.Log("[PDSContentWindowMovMenuController][PublishWindow]");

            PDSContentWindowMovExtraData extraData = new PDSContentWindowMovExtraData();
            extraData.idx = this.nowMovieTextureIdx;
            // A window is always published paused; UpdateUIAndSendMessageWhenPublished also pauses
            // the local player at the captured position so both sides match.
            extraData.state = "pause";
            extraData.is360VideoMode = Video360SphereManager.Instance.IsShow;
            extraData.playModeOf360 = (int)Video360SphereManager.Instance.GetPlayMode();
            // HD data is sent only when the "_HD" request found a file; receivers on iOS in non-VR
            // mode switch to it.
            if (movieHlsHDData != null)
            {
                extraData.hdData = movieHlsHDData;
            }
            UpdatePublishedContentWindowData(JsonUtility.ToJson(movieHlsData), JsonUtility.ToJson(extraData), true);
            // Fills the size from the opened file only when the published data has none yet, so a
            // size already set is kept.
            if (dataPackage != null && dataPackage.fileData != null && myPublishedContentWindowData.fileSize <= 0)
            {
                myPublishedContentWindowData.fileSize = dataPackage.fileData.size;
            }

            statusBarMovCtrl.UpdateDataToServer(
                () => {
                    // The flags are set only after the server accepted the data, so a failed
                    // request leaves the window unpublished.
                    IsPublished = true;
                    isSelfPublished = true;
                    UpdateUIAndSendMessageWhenPublished();
                    if (myPublishedContentWindowData != null)
                    {
                        EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(myPublishedContentWindowData.guid));
                    }
                    EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(goInstanceId));

                    statusBar.StatusBarView.SetLockTransformBtnEnable(true);
                    statusBar.StatusBarView.ShowLockTransformBtn(true);
                    statusBar.StatusBarView.ShowUnlockTransformBtn(false);

                    // A window already cast to a big screen enters cast mode on the status bar and
                    // its transform lock button is disabled.
                    List<int> indice = GetCastingToBigScreenIndice();
                    Debug.Log($"[PDSContentWindowMovMenuController][PublishWindow] GetCastingToBigScreenIndice count : {indice.Count}");
                    if (indice.Count > 0)
                    {
                        statusBar.SetToCastToBigScreenMode();
                        statusBar.StatusBarView.SetLockTransformBtnEnable(false);
                    }
                    SetLaserPenColliderActive(true);

                    // In a container-type meeting space, publishing by the room owner raises an
                    // extra event marking the published window as the room creator's.
                    if(VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                    {
                        Debug.Log($"[PDSContentWindowMovMenuController][PublishWindow] It's container space");
                        if (VRMeetingViverseForBusinessManager.Instance.IsSelfCurrentRoomOwner())
                        {
                            Debug.Log($"[PDSContentWindowMovMenuController][PublishWindow] User is container space owner");
                            EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));
                        }
                    }

                    // Telemetry records whether sharing started on a big screen or on the public
                    // panel.
                    if(IsCastingToAnyBigScreen())
                    {
                        EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.File, FileType.Movie, TelemetrySharingTarget.BigScreen, myPublishedContentWindowData.guid));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(TelemetryContentCategory.File, FileType.Movie, TelemetrySharingTarget.PublicPanel, myPublishedContentWindowData.guid));
                    }
                },
                (string inErr) => {
                    Debug.LogError($"[PDSContentWindowMovMenuController][PublishWindow] Error : {inErr}");
                    statusBar.StatusBarView.SwitchToPublishBtn();
                    statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
                    uiView.SetBlockerActive(false);
                    // Get cast to big screen index and information, then simulate to trigger unpublish by click cast to big screen button
                    bool isCastingToBigScrn = false;
                    int castingToBigScrnIdx = -1;
                    List<int> indice = GetCastingToBigScreenIndice();
                    for (int i = 0; i < indice.Count; ++i)
                    {
                        if (IsCastingToBigScreen(indice[i]))
                        {
                            isCastingToBigScrn = true;
                            castingToBigScrnIdx = indice[i];
                            Debug.Log($"[PDSContentWindowMovMenuController][PublishWindow] Was casting as big screen, index : {castingToBigScrnIdx}");
                            break;
                        }
                    }
                    if (isCastingToBigScrn)
                    {
                        Debug.Log($"[PDSContentWindowMovMenuController][PublishWindow] Try to uncast big screen, index : {castingToBigScrnIdx}");
                        statusBar.StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(castingToBigScrnIdx, true);
                    }
                }
            );

            // Blocks input while the request runs; the success path clears it in
            // UpdateUIAndSendMessageWhenPublished and the failure path above.
            uiView.SetBlockerActive(true);
        }

        private void ShowLimitedVideoDialog()
        {
            Debug.LogError("[UpdateMovData][PDSContentWindowMovMenuController][ShowLimitedVideoDialog] no available player can be use !!!! no publish");
            // Error-priority confirm dialog with fixed English title and text; its confirm
            // callback does nothing.
            VRMeetingDialogManager.instance.OpenDialog("DialogOptionOk", VRMeetingDialogManager.DialogPriority.Error, VRMeetingDialogManager.DialogType.Confirm, "Publish fail", "There's no available player can be use for publish!!", OnDialogConfirmed);
        }

        private void OnDialogConfirmed()
        {
        }

        /// <summary>
        /// Stores the player position in movieHlsData.currentTime (ms) and sets movieStartTime to
        /// now minus that position; e.g. position 30,000 of 120,000 gives currentTime 30,000 and a
        /// start 30 seconds ago, while a position within the last 2 seconds (119,000) stores 0 and
        /// a start of now, so receivers begin from the top.
        /// </summary>
        private void UpdateCurrentPlayTime()
        {
            var movTex = GetHlsPlayer();
            if (movTex == null)
            {
                return;
            }
            //get current time
            var nowUnitTimstamp = System.DateTimeOffset.Now.ToUnixTimeMilliseconds();
            if (movTex.GetCurrentPosition() <= movTex.GetDuration() - 2000)
            {
                var currentTime = movTex.GetCurrentPosition();
                nowUnitTimstamp -= (long)movTex.GetCurrentPosition();
                movieHlsData.currentTime = (long)movTex.GetCurrentPosition();
            }
            else
            {
                movieHlsData.currentTime = 0L;
            }
            Debug.LogFormat("[PDSContentWindowMovMenuController][UpdateCurrentPlayTime] nowUnitTimstamp: {0}, {1}, {2}", System.DateTimeOffset.Now.ToUnixTimeMilliseconds(), movTex.GetCurrentPosition(), nowUnitTimstamp);
            movieHlsData.movieStartTime = nowUnitTimstamp;
        }

        /// <summary>
        /// Creates the published data on the first call, with the room token and, when asked, the
        /// local user as owner; every call then rewrites the transform, content type "mov" and both
        /// JSON payloads.
        /// </summary>
        public void UpdatePublishedContentWindowData(string inGenericData, string inExtraData, bool inNeedToAssignOwner)
        {
            if (myPublishedContentWindowData == null)
            {
                PublishedContentWindowData newData = new PublishedContentWindowData();
                newData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                if (inNeedToAssignOwner)
                {
                    newData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                    newData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }
                myPublishedContentWindowData = newData;
            }
            RecordTransformAndUpdateToPublishedContentWindowData();
            myPublishedContentWindowData.contentType = "mov";
            myPublishedContentWindowData.genericData = inGenericData;
            myPublishedContentWindowData.extraData = inExtraData;
            Debug.Log($"[UpdateMovData][PDSContentWindowMovMenuController][UpdatePublishedContentWindowData] myPublishedContentWindowData.genericData");
        }

        /// <summary>
        /// Copies world position, Euler rotation and local scale into the published data; a window
        /// without published data is skipped with a warning.
        /// </summary>
        public override void RecordTransformAndUpdateToPublishedContentWindowData()
        {
            Debug.Log($"[UpdateMovData][PDSContentWindowMovMenuController][RecordTransformAndUpdateToPublishedContentWindowData] scale:{transform.localScale.x}");
            if (myPublishedContentWindowData == null)
            {
                Debug.LogWarning("[UpdateMovData][PDSContentWindowMovMenuController][RecordTransformAndUpdateToPublishedContentWindowData] myPublishedContentWindowData is null");
                return;
            }
            myPublishedContentWindowData.posX = transform.position.x;
            myPublishedContentWindowData.posY = transform.position.y;
            myPublishedContentWindowData.posZ = transform.position.z;

            myPublishedContentWindowData.rotEulerX = transform.rotation.eulerAngles.x;
            myPublishedContentWindowData.rotEulerY = transform.rotation.eulerAngles.y;
            myPublishedContentWindowData.rotEulerZ = transform.rotation.eulerAngles.z;

            // An x scale below 0.1, e.g. 0.05, is not recorded; the sphere manager's stored
            // original panel scale is written for all three axes instead.
            if (transform.localScale.x >= 0.1f)
            {
                myPublishedContentWindowData.scaleX = transform.localScale.x;
                myPublishedContentWindowData.scaleY = transform.localScale.y;
                myPublishedContentWindowData.scaleZ = transform.localScale.z;
            }
            else
            {
                var oriPanelSize = Video360SphereManager.Instance.GetOriPanelScale();
                Debug.LogWarning($"[UpdateMovData][PDSContentWindowMovMenuController][RecordTransformAndUpdateToPublishedContentWindowData] oriPanelSize:{oriPanelSize}");
                myPublishedContentWindowData.scaleX = oriPanelSize.x;
                myPublishedContentWindowData.scaleY = oriPanelSize.y;
                myPublishedContentWindowData.scaleZ = oriPanelSize.z;
            }

        }

        private void UpdateUIAndSendMessageWhenPublished()
        {

            // Pauses at the position captured in PublishWindow before telling others, so publisher
            // and receivers start from the same frame.
            PauseAndSeekToCurrentPos();


            Debug.Log("[PDSContentWindowMovMenuController][UpdateUIAndSendMessageWhenPublished] Published a content window, guid : " + myPublishedContentWindowData.guid);
            VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);

            uiView.SetBlockerActive(false);
            Video360SphereManager.Instance.SetPublishBtnStatus(IsPublished);
        }

        /// <summary>
        /// Pauses at movieHlsData.currentTime (or -1 for the start); if the player then reports a
        /// position 100 ms or more away, e.g. 44,800 against 45,000, it seeks there and pauses
        /// again, and isPlay ends up false in every case where a player exists.
        /// </summary>
        private void PauseAndSeekToCurrentPos()
        {
            bufferingCount = 0;
            var movTexture = GetHlsPlayer();
            if (movTexture == null)
            {
                Debug.LogError("[PDSContentWindowMovMenuController][PauseAndSeekToCurrentPos] nowTexture is null");
                return;
            }

            var tempPause = GetHlsDataCurrentPos();
            movTexture.Pause(tempPause);
            Debug.Log($"[PDSContentWindowMovMenuController][PauseAndSeekToCurrentPos] pauseTime:{tempPause}");
            if ((Mathf.Abs(movTexture.GetCurrentPosition() - tempPause) >= 100))
            {
                movTexture.Seek(tempPause);
                movTexture.Pause();
            }
            isPlay = false;

        }
        /// <summary>
        /// currentTime is in milliseconds; values of 3 or less, including 0, give -1, otherwise the
        /// stored time is returned, e.g. 5,000 stays 5,000.
        /// </summary>
        private float GetHlsDataCurrentPos()
        {
            float tempCurrentTime = -1;
            if (movieHlsData.currentTime <= 3)
            {
                tempCurrentTime = -1;
            }
            else
            {
                tempCurrentTime = movieHlsData.currentTime;
            }
            return tempCurrentTime;
        }

        /// <summary>
        /// Unpublishes locally at once: flags cleared, player made replaceable, position captured
        /// and sphere controls disabled; the server delete then runs, and its completion or failure
        /// handler re-enables input.
        /// </summary>
        public void UnPublishWindow(bool immediately = false)
        {
            Debug.Log("[PDSContentWindowMovMenuController][UnPublishWindow]");
            string currentWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.Movie, TelemetrySharingTarget.PublicPanel, currentWindowGuid));
            uiView.SetBlockerActive(true);
            SetLaserPenColliderActive(false);
            // Lets the manager reuse this window's player for other windows again once it is no
            // longer shared.
            MovieTextureManager.Instance.SetCanBeReplaced(GetNowMovieTextureKey(), true);
            UpdateCurrentPlayTime();
            IsPublished = false;
            isSelfPublished = false;

            Video360SphereManager.Instance.SetOwnerIsMeFlag(true);
            Video360SphereManager.Instance.SetPublishBtnStatus(IsPublished); // to hide
            Video360SphereManager.Instance.DisableControls(true);

            if (myPublishedContentWindowData != null)
            {
                Debug.Log("[PDSContentWindowMovMenuController][UnPublishWebView] try to unpublish window guid : " + myPublishedContentWindowData.guid);
                IsUnPublishing = true;
                VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
                webHelper.DeleteContentWindowDataRequest(myPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed);

                // Only the owner re-pauses at the captured position, and only when not closing,
                // since CloseImp destroys the player right after.
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id && !immediately)
                {
                    PauseAndSeekToCurrentPos();
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowMovMenuController][UnPublishWebView] this window has no PublishedContentWindowData, cannot unpublish");
                uiView.SetBlockerActive(false);
                Video360SphereManager.Instance.DisableControls(false);
            }
        }

        /// <summary>
        /// Broadcasts the delete with the status bar's timestamp, restores the drag, scale and
        /// transform buttons of an unpublished window, and drops the published data by passing null
        /// to SetupPublishedContentWindowData.
        /// </summary>
        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowMovMenuController][OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);
            IsUnPublishing = false;
            uiView.SetBlockerActive(false);
            Video360SphereManager.Instance.DisableControls(false);

            var multiplayerManager = VRMeetingMultiplayerManager.instance;
            if (multiplayerManager)
            {
                multiplayerManager.SendDeleteContentWindowMessage(myPublishedContentWindowData.guid, statusBarMovCtrl.GetTimeStampInMiliSec());
            }
            if (myPublishedContentWindowData != null)
            {
                EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(myPublishedContentWindowData.guid));
            }

            statusBar.StatusBarView.ShowLockTransformBtn(false);
            statusBar.StatusBarView.ShowUnlockTransformBtn(false);
            SetEnableDrag(true);
            statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(true);

            if (VRSystem.instance.IsNonVRMode)
            {
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(true);
            }

            SetupPublishedContentWindowData(null);
            // Note: publish to world centre counter will be update by 'PDSStackUiNumManager' handling 'PDSExtendContentWindowNumChangedEvent'
            EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(goInstanceId));
        }

        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError($"[PDSContentWindowMovMenuController][OnDeleteContentWindowDataRequestFailed] inErr : {inErr}");
            // Releases the blocker and sphere controls after the failed delete.
            IsUnPublishing = false;
            uiView.SetBlockerActive(false);
            Video360SphereManager.Instance.DisableControls(false);
        }

        /// <summary>
        /// Applies published data from the server or another client: transform first, then movie
        /// data and extra state; the player is re-synced only when start time, current time or play
        /// state differ from what this window held before.
        /// </summary>
        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowMovMenuController][SetupPublishedContentWindowData]");
            base.SetupPublishedContentWindowData(inData);

            // Null only resets the base state; unpublish completion uses this to drop the data.
            if (inData == null)
            {
                return;
            }

            if (IsDestroyed)
            {
                return;
            }


            this.transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
            this.transform.rotation = Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            this.transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

            long preMovieStartTime = 0;
            long preCurrentTime = 0;
            // Previous play state comes from the last received state for receivers, and from the
            // local isPlay for the publisher, whose own changes never arrive as
            // lastPlayPauseStatus.
            bool preIsPlaying = "play" == lastPlayPauseStatus;
            if (isSelfPublished)
            {
                preIsPlaying = isPlay;
            }

            if (movieHlsData != null)
            {
                preMovieStartTime = movieHlsData.movieStartTime;
                preCurrentTime = movieHlsData.currentTime;
            }

            // Received data replaces the local movie data entirely, so the earlier start and
            // current times are saved above for comparison.
            movieHlsData = JsonUtility.FromJson<MovieHlsData>(inData.genericData);
            if (Force360Video)
            {
                movieHlsData.is360Video = true;
            }
            PDSContentWindowMovExtraData extra = JsonUtility.FromJson<PDSContentWindowMovExtraData>(inData.extraData);
            Debug.Log("[UpdateMovData][PDSContentWindowMovMenuController][SetupPublishedContentWindowData] movieHlsData");

            if (movieHlsData != null)
            {
                Debug.Log("[PDSContentWindowMovMenuController][SetupPublishedContentWindowData] Found data, try to load and show it");
                Debug.Log($"[PDSContentWindowMovMenuController::SetupPublishedContentWindowData] inData.ownerId: {inData.ownerId}, myid: {VRMeetingDataManager.instance.UsersData.Me.Profile.Id}");
                Debug.Log($"[PDSContentWindowMovMenuController::SetupPublishedContentWindowData] is360Mode:{extra.is360VideoMode}, playModeOf360:{extra.playModeOf360}, preMovieStartTime: {preMovieStartTime}, movieStartTime:{movieHlsData.movieStartTime}, preDuration:{preCurrentTime}, currentTime:{movieHlsData.currentTime}, preIsPlaying:{preIsPlaying}, state:{extra.state}");
                bool isMovieStartTimeChanged = !(preMovieStartTime == movieHlsData.movieStartTime);
                bool isCurrTimeChanged = !(preCurrentTime == movieHlsData.currentTime);
                bool isStateChanged = !(preIsPlaying == ("play" == extra.state));

                // Only iOS in non-VR mode swaps to the HD stream, copying its name, paths, URLs
                // and asset id; duration and the 360 flag stay those of the published stream.
                if(!string.IsNullOrEmpty(extra.hdData.filename)
                    && VRSystem.instance.IsNonVRMode
                    && VRSystem.instance.CurrentPlatform == VRSystem.VRPlatform.IOS)
                {
                    movieHlsData.filename = extra.hdData.filename;
                    movieHlsData.hlsFilePath = extra.hdData.hlsFilePath;
                    movieHlsData.mediaServiceURL = extra.hdData.mediaServiceURL;
                    movieHlsData.hlsUrl = extra.hdData.hlsUrl;
                    movieHlsData.assetInfoId = extra.hdData.assetInfoId;
                }
                // E.g. a publisher seek changes start and current time, so the player re-syncs and
                // the duration is refreshed; a move of the window alone changes none of them and
                // leaves playback untouched.
                if (isMovieStartTimeChanged || isCurrTimeChanged || isStateChanged)
                {
                    ClientChangeMovieStatus(extra);
                    movMenuView.SetDuration(movieHlsData.totalVideoDuration);
                }
                movMenuView.SetAudioVolume(nowVolume);
                SetVolumeByCheckRegion();

                var playMode = (Control360PanelController.PlayMode)extra.playModeOf360;
                // True when the local user owns the published window; the sphere uses this owner
                // flag.
                var longOwnerId = inData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                Video360SphereManager.Instance.SetOwnerIsMeFlag(longOwnerId);
                ShowHide360VideoOnClient(inData.ownerId, inData.ownerName, extra.is360VideoMode, isMovieStartTimeChanged || isCurrTimeChanged || isStateChanged, extra.state, playMode);
            }
            else
            {
                Debug.LogError("[PDSContentWindowMovMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                if (IsPublished)
                {
                    UnPublishWindow(true);
                }
                else
                {
                    MovieTextureManager.Instance.Destory(movieWindowName + nowMovieTextureIdx.ToString());
                }
            }
        }

        /// <summary>
        /// Mirrors the publisher's 360 state: a sphere left open by a window not in 360 mode is
        /// hidden, the owner only gets full volume, and receivers get the sphere initialised with
        /// an invitation dialog when 360 starts, released when it stops, plus play/pause notices
        /// and play-mode updates.
        /// </summary>
        private void ShowHide360VideoOnClient(string ownerId, string ownerName, bool nowIs360Mode, bool isStatusChanged, string nowState, Control360PanelController.PlayMode nowPlayMode)
        {
            Debug.Log($"[PDSContentWindowMovMenuController::ShowHide360VideoOnClient] is360Mode:{nowIs360Mode}, playMode:{nowPlayMode}");
            if (Video360SphereManager.Instance == null)
            {
                Debug.Log($"[PDSContentWindowMovMenuController::ShowHide360VideoOnClient] Video360Sphere is null return");
                return;
            }

            if (Video360SphereManager.Instance.IsShow)
            {
                // Checked against the previous is360Mode, before nowIs360Mode overwrites it below.
                if (!this.is360Mode)
                {
                    Video360SphereManager.Instance.Hide();
                }
            }
 
            this.is360Mode = nowIs360Mode;
            // The owner's sphere is driven by the owner's own controls, so no dialogs or mode
            // changes are pushed to it.
            if (Video360SphereManager.Instance.IsOwnedByMe)
            {
                UpdateVolumeByRegion(true);
                return;
            }

            var preIsPublishShow = Video360SphereManager.Instance.IsPublishShow;

            Video360SphereManager.Instance.SetIsPublishShow(nowIs360Mode);
            Video360SphereManager.Instance.SetOwnerName(ownerName);

            if (Video360SphereManager.Instance.IsShow != nowIs360Mode)
            {
                if (nowIs360Mode)
                {
                    // A receiver already in publish-show state is not initialised or prompted
                    // again.
                    if (!preIsPublishShow)
                    {
                        Init360VideoMode(this.IsPublished);
                        Video360SphereManager.Instance.SetPublishBtnStatus(IsPublished); // to show
                        ShowEnter360ModeDialog();
                    }
                }
                else
                {
                    UnInit360VideoMode();
                }
            }
            // When 360 sharing ends, any of the three prompts still open are closed so they cannot
            // be answered late.
            if (!nowIs360Mode)
            {
                VRMeetingDialogManager.instance.CloseDialog("StopPrivateTalkDialogWhenEnter360Mode");
                VRMeetingDialogManager.instance.CloseDialog("Enter360ModeDialog");
                VRMeetingDialogManager.instance.CloseDialog("Enter360ModeCanRejoinDialog");
            }
            if (Video360SphereManager.Instance.IsShow)
            {
                // A play/pause notice appears only while the sphere is visible and the shared
                // status really changed.
                if (isStatusChanged)
                {
                    Video360SphereManager.Instance.ShowPlayPauseNotify(nowState == "play");
                }
            }
            if (nowPlayMode != Video360SphereManager.Instance.GetPlayMode())
            {
                Video360SphereManager.Instance.SetPlayMode(nowPlayMode);
            }
        }
        /// <summary>
        /// Re-reads the status bar references, since this path can run without Open, updates title
        /// and 360 flag, then drives a non-replaceable player to the received state and registers
        /// five listeners once; application-pause and player-joined listeners are not among them.
        /// </summary>
        private void ClientChangeMovieStatus(PDSContentWindowMovExtraData nowExtra)
        {
            statusBarMovCtrl = (PDSStatusBarForMovWindowController)statusBar;
            statusBarMovCtrlView = (PDSStatusBarForMovWindowView)statusBar.StatusBarView;

            statusBarMovCtrlView.SetTitleText(movieHlsData.filename);
            statusBarMovCtrlView.SetVideoIs360(movieHlsData.is360Video);

            if(null == GetHlsPlayer(false))
            {
                return;
            }

            lastPlayPauseStatus = nowExtra.state;
            // Stored before the player is driven so buffering restarts and app resume can restore
            // the same state.
            isPlay = "play" == lastPlayPauseStatus;

            SetVideoStatusAndPos(nowExtra.state);
            if (!isRegisterEvents)
            {
                EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360Video);
                EventBus.StartListeningEvent<MovieTextureDestoryedEvent>(OnMovieTextureDestroyed);
                EventBus.StartListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
                EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStart);
                EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);

                isRegisterEvents = true;
            }
        }

        /// <summary>
        /// Two passes: UpdateVolumeByRegion sets nowVolume, 0 for mute or another region, then
        /// AdjustVideoVolumeByPrivateTalkStatus may overwrite it; e.g. same region, unmuted, volume
        /// 50 and private talk on ends at 5.
        /// </summary>
        private void SetVolumeByCheckRegion()
        {
            bool isInSameRegion = IsUserAndWindowAreInSameRegion();
            Debug.Log($"[PDSContentWindowMovMenuController::SetVolumeByCheckRegion]isInSameRegion:{isInSameRegion}");
            UpdateVolumeByRegion(isInSameRegion);
            AdjustVideoVolumeByPrivateTalkStatus(isInSameRegion);
        }

        /// <summary>
        /// Uses the lookup-only getter, so with no player nothing happens; true means nowVolume
        /// unless muted, false always means 0.
        /// </summary>
        private void UpdateVolumeByRegion(bool isSameRegion)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][UpdateVolumeByRegion] isSameRegion: {isSameRegion}, mov");
            if (isSameRegion)
            {
                if (!isMute)
                {
                    Debug.Log($"[PDSContentWindowMovMenuController][UpdateVolumeByRegion] isMute false, set volume to {nowVolume}");
                    GetNowHlsPlayer()?.SetVolume(nowVolume);
                }
                else
                {
                    Debug.Log($"[PDSContentWindowMovMenuController][UpdateVolumeByRegion] isMute true, set volume to 0");
                    GetNowHlsPlayer()?.SetVolume(0f);
                }
            }
            else
            {
                Debug.Log($"[PDSContentWindowMovMenuController][UpdateVolumeByRegion] not in same region, set volume to zero");
                GetNowHlsPlayer()?.SetVolume(0f);
            }
        }

        /// <summary>
        /// Applies only in the same region, unmuted and outside 360 mode; the manager's live
        /// status, when available, overrides the event flag, and private talk plays at a tenth
        /// truncated to int, e.g. 50 gives 5 and 7 gives 0.
        /// </summary>
        private void AdjustVideoVolumeByPrivateTalkStatus(bool isSameRegion)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute{isMute}, isSameRegion:{isSameRegion} isPrivateTalkStart:{isPrivateTalkStart}");
            if (!isSameRegion)
            {
                return;
            }
            if (isMute)
            {
                return;
            }

            if (this.is360Mode)
            {
                return;
            }

            if (VRMeetingPrivateTalkManager.HasInstance)
            {
                this.isPrivateTalkStart = VRMeetingPrivateTalkManager.instance.IsPrivateTalking();
                Debug.Log($"[PDSContentWindowMovMenuController][AdjustVideoVolumeByPrivateTalkStatus] IsPrivateTalking:{isPrivateTalkStart}");
            }
            if (isPrivateTalkStart)
            {
                var privateTalkVolume = (int)(nowVolume * 0.1f);
                Debug.Log($"[PDSContentWindowMovMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStart set volume to {privateTalkVolume}");
                GetNowHlsPlayer()?.SetVolume(privateTalkVolume);
            }
            else
            {
                Debug.Log($"[PDSContentWindowMovMenuController][AdjustVideoVolumeByPrivateTalkStatus] isMute false, isPrivateTalkStop, set volume to {nowVolume}");
                GetNowHlsPlayer()?.SetVolume(nowVolume);
            }
        }

        /// <summary>
        /// Compares the subregion id at the window's position with the user's region, the current
        /// self region when no id is passed; if the lookup throws, the user counts as in the same
        /// region so the video stays audible.
        /// </summary>
        private bool IsUserAndWindowAreInSameRegion(string userInWhichRegion = "")
        {
            string inWhichRegion = string.Empty;
            try
            {
                inWhichRegion = VRMeetingSubregionManager.instance.GetSubregionIdForPoint(this.transform.position);
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController][IsUserAndWindowAreInSameRegion] GetSubregionIdForPoint error: " + ex + ", return true");
                return true;
            }

            if (string.IsNullOrEmpty(userInWhichRegion))
            {
                userInWhichRegion = VRMeetingUserSubregionManager.instance.CurrentSelfRegion;
            }
            Debug.Log($"[PDSContentWindowMovMenuController][IsUserAndWindowAreInSameRegion] Local user entered region: " + userInWhichRegion + ", in region:" + inWhichRegion);
            if (userInWhichRegion == inWhichRegion)
            {
                Debug.Log($"[PDSContentWindowMovMenuController][IsUserAndWindowAreInSameRegion] same region return true");
                return true;
            }
            else
            {
                Debug.Log($"[PDSContentWindowMovMenuController][IsUserAndWindowAreInSameRegion] different region return false");
                return false;
            }
        }

        /// <summary>
        /// The blocker mirrors buffering; 40 buffering-started notifications without a
        /// buffering-ended between them stop the player and restart it, returning the publisher or
        /// an unpublished window to its own state and a receiver to the last received state.
        /// </summary>
        private void OnBufferingChanged(object obj, bool isBuffering)
        {
            Debug.LogFormat("[PDSContentWindowMovMenuController][OnBufferingChanged] isBuffering:{0}, bufferingCount:{1}", isBuffering, bufferingCount);
            uiView.SetBlockerActive(isBuffering);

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
                var nowTexture = GetHlsPlayer();
                if (nowTexture == null)
                {
                    Debug.LogError($"[PDSContentWindowMovMenuController][OnBufferingChanged] nowTexture is null");
                    return;
                }
                nowTexture.StopImmediately();
                // Holds the play flag from before the restart, as PlayOnMovieTexture below sets
                // isPlay to true.
                var localPlayPaused = isPlay;

                if (isSelfPublished || !this.IsPublished)
                {
                    // PlayOnMovieTexture also resets bufferingCount, so a restart begins a fresh
                    // count of 40.
                    PlayOnMovieTexture();
                    if (!localPlayPaused)
                    {
                        PauseAndSeekToCurrentPos();
                    }
                    else
                    {
                        // A playing window jumps to the time implied by the shared start
                        // timestamp; -1 means the video has ended, so it stops and releases the
                        // blockers instead.
                        var tempSeekTo = GetNowPlayDurationByHlsData();
                        if (tempSeekTo < 0)
                        {
                            nowTexture.Stop();
                            Debug.Log($"[UpdateMovData][PDSContentWindowWebPageMenuController][SetVideoStatusAndPos] seek time is less then 0:{tempSeekTo}, no need to do play or seek");
                            movMenuView.SetBlockerActive(false);
                            Video360SphereManager.Instance.DisableControls(false);
                            // no seek
                        }
                        else if (null != nowTexture)
                        {
                            SeekToCurrectTime(nowTexture);
                        }
                        else
                        {
                            Debug.LogError($"[UpdateMovData][PDSContentWindowWebPageMenuController][SetVideoStatusAndPos] nowTexture is null");
                        }
                    }
                }
                else
                {
                    // Receivers of another user's window follow the publisher's last state rather
                    // than their own.
                    SetVideoStatusAndPos(this.lastPlayPauseStatus);
                }
            }
        }

        private void OnFirstFrame()
        {
            Debug.LogFormat("[PDSContentWindowMovMenuController][OnFirstFrame]");
            
            // When the stream data carried no duration, the player's duration in milliseconds is
            // used, e.g. 93,500 gives 93.5 seconds, and both the window and sphere bars are
            // updated.
            if(movieHlsData.totalVideoDuration == 0)
            {   
                MovieTexture tempMovTexture = GetNowHlsPlayer();
                if(null == tempMovTexture)
                {
                    Debug.LogError($"[PDSContentWindowMovMenuController][OnFirstFrame] tempMovTexture is null");
                }
                else
                {
                    movieHlsData.totalVideoDuration = tempMovTexture.GetDuration() / 1000f;
                    movMenuView.SetDuration(movieHlsData.totalVideoDuration);
                    Video360SphereManager.Instance.SetDuration(movieHlsData.totalVideoDuration);
                }
            }
            // Once frames render, volume rules are applied again and any earlier error panel is
            // hidden on the window and sphere.
            SetVolumeByCheckRegion();
            movMenuView.ShowVideoErrorPanel(false);
            if (Video360SphereManager.Instance != null)
            {
                Video360SphereManager.Instance.HideErrorMsg();
            }
        }

        /// <summary>
        /// First gets the player running: a restart from UninitSource or Ended, a resume from
        /// Pause, otherwise Play; then "pause" pauses at the shared current time, and any other
        /// state seeks to the time elapsed since the shared start.
        /// </summary>
        private void SetVideoStatusAndPos(string state)
        {
            bufferingCount = 0;

            var movTexture = GetHlsPlayer();
            if (movTexture == null)
            {
                Debug.LogError("[PDSContentWindowMovMenuController][SetVideoStatusAndPos] nowTexture is null");
                return;
            }
            if (movTexture.GetState() == JalveVik.MovieTexture.State.UninitSource || movTexture.GetState() == JalveVik.MovieTexture.State.Ended)
            {
                PlayOnMovieTexture();
            }
            else if (movTexture.GetState() == JalveVik.MovieTexture.State.Pause)
            {
                movTexture.Resume();
            }
            else
            {
                movTexture.Play();
            }

            if (state == "pause")
            {
                PauseAndSeekToCurrentPos();
            }
            else
            {
                var tempSeekTo = GetNowPlayDurationByHlsData();
                if (tempSeekTo < 0)
                {
                    // -1 from GetNowPlayDurationByHlsData means the shared video has already
                    // ended, so the player stops and the blockers are released instead of seeking.
                    movTexture.Stop();
                    Debug.Log($"[UpdateMovData][PDSContentWindowWebPageMenuController][SetVideoStatusAndPos] seek time is less then 0:{tempSeekTo}, no need to do play or seek");
                    movMenuView.SetBlockerActive(false);
                    Video360SphereManager.Instance.DisableControls(false);
                    // no seek
                }
                else
                {
                    SeekToCurrectTime(movTexture);
                }
            }

        }
        /// <summary>
        /// Serializes the current movie data and the given play state, with 360 mode, play mode and
        /// HD data, into the published data without changing its owner, then sends it; on success
        /// the same guid message used for new publishes tells others to reload it, and
        /// isImmediately goes to UpdateDataToServer.
        /// </summary>
        private void SyncPublishedData(bool isPlay, bool onlyVolume = false, bool isImmediately = false)
        {
            if (GetHlsPlayer() == null)
            {
                return;
            }
            Debug.Log($"[UpdateMovData][PDSContentWindowWebPageMenuController][SyncPublishedData] MovieHlsData" );

                PDSContentWindowMovExtraData extraData = new PDSContentWindowMovExtraData();
                extraData.idx = this.nowMovieTextureIdx;
                if (!isPlay)
                {
                    extraData.state = "pause";
                }
                else
                {
                    extraData.state = "play";
                }
                extraData.is360VideoMode = Video360SphereManager.Instance.IsShow;
                extraData.playModeOf360 = (int)Video360SphereManager.Instance.GetPlayMode();
                if (movieHlsHDData != null)
                {
                    extraData.hdData = movieHlsHDData;
                }
                UpdatePublishedContentWindowData(JsonUtility.ToJson(movieHlsData), JsonUtility.ToJson(extraData), false);
               
                statusBarMovCtrl.UpdateDataToServer(
                () =>
                {
                    Debug.Log("[PDSContentWindowMovMenuController][SyncPublishedData] Published a content window, guid : " + myPublishedContentWindowData.guid);
                    VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(myPublishedContentWindowData.guid);
                },
                (string inErr) => {
                    Debug.Log($"[PDSContentWindowMovMenuController][SyncPublishedData] Error : {inErr}");
                },
                isImmediately
            );
        }

        public bool IsMute()
        {
            return isMute;
        }

        /// <summary>
        /// Sets the player's volume straight from the bar, bypassing region and private-talk rules
        /// until they next run; 0 marks the window muted, any other value unmutes, and nowVolume
        /// keeps the truncated int.
        /// </summary>
        public void OnVolumeChanged(float volume)
        {
            JalveVik.MovieTexture nowTexture = GetHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController::OnVolumeChanged] volume:{volume}");
            nowTexture.SetVolume(volume);
            if (volume == 0)
            {
                isMute = true;
                movMenuView.SetMute(true);
            }
            else
            {
                isMute = false;
                movMenuView.SetMute(false);
            }
            nowVolume = (int)volume;
        }
        public void OnVolumeBarPressUp(Hand hand, InputInfo info)
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::OnVolumeBarPressUp isErrorOccur return");
                return;
            }
        }

        /// <summary>
        /// Toggles mute and moves the volume view: muting remembers the player's current volume and
        /// sets the view to 0, unmuting sets the view back to the remembered volume; the player
        /// volume itself is not set in this method.
        /// </summary>
        public void OnAudioBtnClicked()
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::OnAudioBtnClicked isErrorOccur return");
                return;
            }
            MovieTexture nowTexture = GetHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController::OnAudioBtnClicked] isMute:{isMute}");
            isMute = !isMute;
            if (isMute)
            {
                muteBeforeVolume = (int)nowTexture.GetVolume();
                movMenuView.SetAudioVolume(0);
                Debug.Log($"[PDSContentWindowMovMenuController::OnAudioBtnClicked] isMute:{isMute}, muteBeforeVolume:{muteBeforeVolume}");
            }
            else
            {
                movMenuView.SetAudioVolume(muteBeforeVolume);
                Debug.Log($"[PDSContentWindowMovMenuController::OnAudioBtnClicked] isMute:{isMute}, muteBeforeVolume:{muteBeforeVolume}");
            }
        }

        /// <summary>
        /// Disabling blocks the menu and greys the play/pause button; enabling unblocks and sets
        /// the button from the player's state, which can create a player.
        /// </summary>
        public void DisableControls(bool isDisable)
        {
            movMenuView.SetBlockerActive(isDisable);

            if (isDisable)
            {
                movMenuView.SetPlayPauseBtnStateDisable();
                return;
            }
   
            MovieTexture nowTexture = GetHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }
            movMenuView.SetPlayPauseBtnStateEnable(nowTexture.GetState());
        }

        private void ShowEnter360ModeDialog()
        {
            
            string ownerName = "";
            if(Video360SphereManager.Instance != null)
            {
                ownerName = Video360SphereManager.Instance.OwnerName;
            }
            // The owner name is inserted into the localized message through the dialog's
            // string-format parameters.
            string[] oInsertd = {ownerName};
            Debug.Log($"[PDSContentWindowMovMenuController][ShowEnter360ModeDialog] ownerName: {oInsertd[0]}");
            VRMeetingDialogManager.instance.OpenDialog("Enter360ModeDialog", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.AltatroConfirmCancel, Sharing360VideoMsgBoxTitleLocalizationKey, Sharing360VideoMsgBoxInfoLocalizationKey, "STRING_ContentWindow_AcceptRejectPermissionWindow_AcceptBtnText", "STRING_ContentWindow_AcceptRejectPermissionWindow_RejectBtnText", 
            OnConfirmEnter360ModeDialog, OnCancelEnter360ModeDialog, alwaysMoveInFrontOfPlayer: true, useStringFormatInMsg: true,
            msgParms: oInsertd);
        }
        /// <summary>
        /// Shows the sphere only if 360 sharing is still active, since ShowHide360VideoOnClient
        /// clears IsPublishShow when the publisher leaves 360 mode; on confirm the video plays at
        /// full volume regardless of region.
        /// </summary>
        private void OnConfirmEnter360ModeDialog()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][OnConfirmEnter360ModeDialog] Video360Sphere.Instance.IsPublishShow: {Video360SphereManager.Instance.IsPublishShow}");
            if (!Video360SphereManager.Instance.IsPublishShow)
            {
                return;
            }
            Video360SphereManager.Instance.Show((isConfirmed) => {
                if (!isConfirmed)
                {
                    return;
                }
                Debug.Log($"[PDSContentWindowMovMenuController][OnConfirmEnter360ModeDialog] Show isConfirmed true, UpdateVolumeByRegion");
                UpdateVolumeByRegion(true);
            }, true);
        }

        /// <summary>
        /// A declined invitation shows an info dialog about rejoining; when the 2D menu is open the
        /// message key is switched for this window and stays switched for later dialogs.
        /// </summary>
        private void OnCancelEnter360ModeDialog()
        {
            if (VRMeeting2DMenuManager.IsOpen)
            {
                Sharing360VideoMsgBoxNotifyReJoinInfoLocalizationKey = "STRING_Viewer_Rejoin360video_Message";
            }
            Debug.Log("[PDSContentWindowMovMenuController][OnCancelEnter360ModeDialog]");
            VRMeetingDialogManager.instance.OpenDialog("Enter360ModeCanRejoinDialog", VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.AltatroConfirm, Sharing360VideoMsgBoxTitleLocalizationKey, Sharing360VideoMsgBoxNotifyReJoinInfoLocalizationKey, "STRING_MessageMenu_Btn_OK", "STRING_MessageMenu_Btn_OK", null);
        }

        /// <summary>
        /// Only the publisher sends play-mode changes; receivers take them from received data.
        /// </summary>
        public void On360PlayModeChanged(JalveVik.Control360PanelController.PlayMode mode)
        {
            Debug.Log($"[PDSContentWindowMovMenuController][On360PlayModeChanged] {mode} isSelfPublished:{isSelfPublished}");
            if (!isSelfPublished)
            {
                return;
            }
            SyncPublishedData(this.isPlay);
        }

        /// <summary>
        /// Polls the existing player each frame without creating one, keeping the play flag, button
        /// state and time bar current and adding to local viewing time while an unpublished video
        /// plays.
        /// </summary>
        void Update()
        {
            var nowMovTexture = GetNowHlsPlayer();
            if (nowMovTexture == null)
            {
                return;
            }
            if (nowMovTexture.GetState() == JalveVik.MovieTexture.State.Ended)
            {
                isPlay = false;
            }
            movMenuView.SetBtnState(nowMovTexture.GetState());
            currentTime = System.TimeSpan.FromMilliseconds(nowMovTexture.GetCurrentPosition());
            duration = System.TimeSpan.FromMilliseconds(nowMovTexture.GetDuration());

            movMenuView.SetCurrentPlayTime(nowMovTexture.GetCurrentPosition() / 1000f, !isPlayTimeBarPressDown);
            if (isPlay && !IsPublished)
            {
                localPlayTotalTime += Time.deltaTime;
            }

            // Records the texture's size, format and mipmap use once the player produces a
            // texture; if none appears within 30 seconds of summed frame time after
            // PlayOnMovieTexture, it stops waiting until the next play.
            if(bReadyToRecordTextureMemory)
            {
                Texture2D tempMovTexture = nowMovTexture.GetTexture();
                if(tempMovTexture != null)
                {
                    Debug.Log($"[PDSContentWindowMovMenuController][Update] WaitToRecordTextureMemory success");
                    bReadyToRecordTextureMemory = false;

                    recordTextureMemoryId = tempMovTexture.GetInstanceID();
                    TextureInfo tempTextureInfo = new TextureInfo(recordTextureMemoryId,
                                                                tempMovTexture.width,
                                                                tempMovTexture.height,
                                                                tempMovTexture.format,
                                                                tempMovTexture.mipmapCount > 0,
                                                                GetOwnerName(),
                                                                GetFileName(),
                                                                RecordContentType.contentWindowMov);
                    EventBus.TriggerEvent(new RecordContentWindowTextureMemoryUsageEvent(gameObject.GetInstanceID(), tempTextureInfo));
                }

                lastRecordTextureMemoryTime += Time.deltaTime;
                if(lastRecordTextureMemoryTime > 30f)
                {
                    Debug.Log($"[PDSContentWindowMovMenuController][Update] WaitToRecordTextureMemory fail");
                    lastRecordTextureMemoryTime = 0;
                    bReadyToRecordTextureMemory = false;
                }
            }
        }
        /// <summary>
        /// Re-evaluates the buttons whenever the number of content windows changes: publish is
        /// offered when the local user owns the window, the window has no owner or it is
        /// unpublished; over the movie limit only the publisher keeps the cast menu, casting
        /// disables transform and publish controls, and host lock is applied last so it overrides.
        /// </summary>
        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[PDSContentWindowMovMenuController][OnPDSContentWindowNumChangedEvent][Enter]");

            base.OnPDSContentWindowNumChangedEvent(inEvent);

            SetupOwnerButtons();

            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

            bool enablePublishBtn = false;
            if (myPublishedContentWindowData != null)
            {
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id || string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                {
                    enablePublishBtn = true;
                }
            }
            else
            {
                enablePublishBtn = true;
            }
            if (enablePublishBtn)
            {
                if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPublishedMovNumberLimit())
                {
                    Debug.Log("[PDSContentWindowMovMenuController][OnPDSContentWindowNumChangedEvent][SetPublishBtnEnable] false");

                    statusBar.StatusBarView.SwitchToOpenCastToScreenSubMenuBtn();
                    statusBar.StatusBarView.CastToScreenSubMenu.Hide();

                    statusBar.StatusBarView.SetPublishBtnEnable(false);

                    // Still can choose to unpublish if this window is published by self
                    statusBar.StatusBarView.SetCastRootBtnEnable(isSelfPublished);

                    // Receivers are told about the limit through the sphere's over-limit flag; the
                    // publisher's sphere flag is left as it is.
                    if (!isSelfPublished)
                    {
                        Video360SphereManager.Instance.SetOverLimit(true);
                    }
                }
                else
                {
                    Debug.Log("[PDSContentWindowMovMenuController][OnPDSContentWindowNumChangedEvent][SetPublishBtnEnable] true");
                    statusBar.StatusBarView.SetPublishBtnEnable(true);
                    statusBar.StatusBarView.SetCastRootBtnEnable(true);

                    if (!isSelfPublished)
                    {
                        Video360SphereManager.Instance.SetOverLimit(false);
                    }
                }
            }
            if (isSelfPublished)
            {
                statusBar.StatusBarView.SwitchToUnPublishBtn();
                statusBar.StatusBarView.SetUnPublishBtnEnable(true);
            }


            if (IsCastingToAnyBigScreen())
            {
                Debug.Log("[PDSContentWindowMovMenuController][OnPDSContentWindowNumChangedEvent] This is a window cast as big screen, need to disable scale and publish buttons");
                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);

                statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
                statusBar.StatusBarView.SetLockTransformBtnEnable(false);
            }

            if (IsHostControlLockedSharing)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowMovMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        /// <summary>
        /// On pause the player is paused internally without changing isPlay; on resume the
        /// publisher re-pauses at the stored position and sends that state immediately, and a
        /// receiver that was playing re-applies the last received state.
        /// </summary>
        void OnSelfPDSContentWindowApplicationPause(PDSStackUiDeviceApplicationPauseEvent theEvent)
        {
            if(IsDestroyed || isClosed)
            {
                Debug.Log($"[PDSContentWindowMovMenuController][OnSelfPDSContentWindowApplicationPause] inPause : {theEvent.isPause}, isDestoryed:{IsDestroyed}, isClosed:{isClosed} return");
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController][OnSelfPDSContentWindowApplicationPause] inPause : {theEvent.isPause}, isPlay:{isPlay}");
            if(theEvent.isPause)
            {
                var tempMovTexture = GetHlsPlayer();
                if(null != tempMovTexture)
                {
                    Debug.Log("[PDSContentWindowMovMenuController::OnSelfPDSContentWindowApplicationPause: nowTexture pause it");
                    tempMovTexture.PauseInternal(-1f);
                }
            }
            else
            {
                Debug.Log($"[PDSContentWindowMovMenuController][OnSelfPDSContentWindowApplicationPause] inPause false");
                if(isSelfPublished)
                {
                    // PauseAndSeekToCurrentPos leaves isPlay false, so the state sent right after
                    // is "pause" at the stored current time.
                    PauseAndSeekToCurrentPos();
                    // Emits updated signal to trigger other clients start playing video.
                    SyncPublishedData(this.isPlay, false, true);
                }
                else
                {
                    if (isPlay)
                    {
                        SetVideoStatusAndPos(lastPlayPauseStatus);
                    }
                }
            }
        }
        public void SetSeekTimeOnUI(float seekTime)
        {
            Debug.Log($"[PDSContentWindowMovMenuController::SetSeekTime] seekTime:{seekTime}");
            movMenuView.SetCurrentPlayTime(seekTime, true);
        }
        /// <summary>
        /// While the flag is set, Update passes false as the second argument of SetCurrentPlayTime.
        /// </summary>
        public void OnPlayTimeBarPressDown(Hand hand, InputInfo info)
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::OnPlayTimeBarPressDown isErrorOccur return");
                return;
            }

            isPlayTimeBarPressDown = true;
        }

        public void OnPlayTimeBarPress(Hand hand, InputInfo info)
        {
        }

        /// <summary>
        /// Seeks to the time on the bar, sends it to others, and clears the press flag one second
        /// later.
        /// </summary>
        public void OnPlayTimeBarPressUp(Hand hand)
        {
            if (isErrorOccur)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController::OnPlayTimeBarPressUp isErrorOccur return");
                return;
            }
            SeekByUITime(true);
            Debug.Log($"[PDSContentWindowMovMenuController::OnPlayTimeBarPressUp] nowPlayTime:{nowPlayTime}");
            StartCoroutine(AfterOneSecondToResetPressDown());
        }

        /// <summary>
        /// Encodes the chosen time for others, e.g. 12.5 seconds gives currentTime 12,500 and a
        /// start timestamp 12,500 ms before now, then sends the current play state immediately.
        /// </summary>
        private void SyncSeekTimeToOthers()
        {
            movieHlsData.currentTime = (long)(nowPlayTime * 1000f);
            movieHlsData.movieStartTime = System.DateTimeOffset.Now.ToUnixTimeMilliseconds() - movieHlsData.currentTime;
            Debug.Log($"[PDSContentWindowMovMenuController][SyncSeekTimeToOthers], isPlay:{isPlay}, start time {movieHlsData.movieStartTime}, current time {movieHlsData.currentTime}");
            SyncPublishedData(isPlay, false, true);
        }

        /// <summary>
        /// Seeks the existing player to nowPlayTime in milliseconds, keeps it paused if it was
        /// paused, and always syncs the new position through SyncSeekTimeToOthers.
        /// </summary>
        private void SeekByUITime(bool isBySelf = false)
        {
            if (isBySelf)
            {
                nowPlayTime = movMenuView.GetCurrentPlayTime();
            }

            var nowTexture = GetNowHlsPlayer();
            if (nowTexture == null)
            {
                return;
            }
            Debug.Log($"[PDSContentWindowMovMenuController][SeekByUITime] seek to {nowPlayTime} sec, hls player key: {nowHlsPlayerKey}");
            nowTexture.Seek(nowPlayTime * 1000f);
            if (isPlay == false)
            {
                nowTexture.Pause();
            }
            SyncSeekTimeToOthers();
        }

        IEnumerator AfterOneSecondToResetPressDown()
        {
            yield return new WaitForSeconds(1);
            isPlayTimeBarPressDown = false;
        }


        public override void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            // The guid is read before the base call so the stop-sharing telemetry carries the
            // window's id, or an empty id when there is no published data.
            string currentWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);
            EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.Movie, TelemetrySharingTarget.BigScreen, currentWindowGuid));
        }

        public override bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowMovMenuController][CastToScreen]");
            // Leaving the public panel for a first big screen ends the panel's sharing telemetry
            // before the cast begins.
            if (IsPublished && !IsCastingToAnyBigScreen())
            {
                string currentWindowGuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(TelemetryContentCategory.File, FileType.Movie, TelemetrySharingTarget.PublicPanel, currentWindowGuid));
            }
            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        /// <summary>
        /// Ignored for windows not opened locally; otherwise it sets the error flag that blocks
        /// most controls, stops and clears the player, and shows a localized error on the window
        /// and the sphere.
        /// </summary>
        public void OnMediaPlayerError(object sender, JalveVik.IMediaPlayer.ErrorCode errorCode)
        {
            Debug.LogError($"[PDSContentWindowMovMenuController][OnMediaPlayerError] {errorCode} isSelfOpen:{isSelfOpened}");
            if (!isSelfOpened)
            {
                return;
            }
            movMenuView.SetBlockerActive(false);
            isErrorOccur = true;

            MovieTexture tempMovTexture = GetHlsPlayer();
            if (null == tempMovTexture)
            {
                Debug.LogError($"[PDSContentWindowMovMenuController][OnMediaPlayerError] tempMovTexture is null");
            }
            else
            {
                tempMovTexture.StopImmediatelyAndClear();
            }

            string errorTitleKey = "";
            string errorMsgKey = "";
            if(errorCode == IMediaPlayer.ErrorCode.DecodeFailed)
            {
                errorTitleKey = videoDecodeFailTitleKey;
                errorMsgKey = videoDecodeFailMsgKey;
            }
            else if(errorCode == IMediaPlayer.ErrorCode.LoadFailed)
            {
                errorTitleKey = videoLoadFailTitleKey;
                errorMsgKey = videoLoadFailMsgKey;
            }
            
            string tempTitle = "";
            // When no localized text is found, the key itself is shown as the title, and the
            // message below does the same.
            string tempTitleFromLanguage = LanguageManager.Instance.GetTextValue(errorTitleKey); 
            if(tempTitleFromLanguage != null)
            {
                tempTitle = tempTitleFromLanguage;
            }
            else
            {
                tempTitle = errorTitleKey;
            }

            string tempMsg = "";
            string tempMsgFromLanguage = LanguageManager.Instance.GetTextValue(errorMsgKey); 
            if(tempMsgFromLanguage != null)
            {
                tempMsg = tempMsgFromLanguage;
            }
            else
            {
                tempMsg = errorMsgKey;
            }

            movMenuView.ShowVideoErrorPanel(true, tempTitle, tempMsg);
            if (Video360SphereManager.Instance != null)
            {
                Video360SphereManager.Instance.ShowErrorMsg(tempTitle, tempMsg);
            }
        }
        /// <summary>
        /// Over the movie limit only the publisher keeps the cast root button; under the limit it
        /// is always enabled.
        /// </summary>
        public void SetIsSelfPublishedAndRefreshCastRootBtn(bool inIsSelfPublished)
        {
            isSelfPublished = inIsSelfPublished;

            if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPublishedMovNumberLimit())
            {
                statusBar.StatusBarView.SetCastRootBtnEnable(isSelfPublished);
            }
            else
            {
                statusBar.StatusBarView.SetCastRootBtnEnable(true);
            }
        }
        /// <summary>
        /// Only windows opened from a file package have a name; otherwise an empty string is
        /// returned.
        /// </summary>
        public string GetFileName()
        {
            Debug.Log($"[PDSContentWindowMovMenuController][GetFileName]");
            if (dataPackage != null && dataPackage.fileData != null)
            {
                Debug.Log($"[PDSContentWindowMovMenuController][GetFileName] fileData.name : {dataPackage.fileData.name}");
                return dataPackage.fileData.name;
            }
            Debug.LogError($"[PDSContentWindowMovMenuController][GetFileName] dataPackage or dataPackage.fileData is null");
            return "";
        }
        /// <summary>
        /// Published windows report the owner stored in the published data, or empty without data;
        /// unpublished windows report the local user's name.
        /// </summary>
        public string GetOwnerName()
        {
            if (IsPublished)
            {
                if (myPublishedContentWindowData != null)
                {
                    return myPublishedContentWindowData.ownerName;
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
        }
    }
}
