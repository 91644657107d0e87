using System.Collections;
using CommonComponent;
using SyncImage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.RoomSubregion;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.VirtualDesktop;
using VRMeeting.Events.UI;
using VRMeeting.FileIO;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.RemoteDesktop;
using VRMeeting.Telemetry;
using VRMeeting.WebService;

/// @file PDSContentWindowVirtualDesktopMenuController.cs
/// @ingroup Group_VirtualDesktop
namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// @class PDSContentWindowVirtualDesktopMenuController
    /// @ingroup Group_VirtualDesktop
    /// @brief Virtual desktop content window controller. Allow virtual desktop content window to open via
    /// right hand panel, or via platform specific method. Allow to open remote desktop.
    /// 
    public class PDSContentWindowVirtualDesktopMenuController : PDSContentWindowBaseController
    {
        /// <summary>
        /// Stays -1 until InitVirtualDesktop or the owner coroutine assigns a monitor, so remote
        /// desktop windows keep -1. It is the key passed to every PDSVirtualDesktopManager call and
        /// the value compared against close and conference-call events.
        /// </summary>
        private int monitorId = -1;

        /// <summary>
        /// Render texture the manager returns for the local monitor; it is copied into rawImage
        /// only when it is non-null.
        /// </summary>
        private RenderTexture renderTexture;
        /// <summary>
        /// Shows the local monitor texture, or, while receiving, whatever texture
        /// SetImageFromServer copies in each frame.
        /// </summary>
        public RawImage rawImage;
        /// <summary>
        /// Its aspect ratio is always set as width divided by height, taken from the monitor size,
        /// the remote share reply, or the published texture size.
        /// </summary>
        public AspectRatioFitter aspectRatioFitter;

        /// <summary>
        /// Window title: an owner name followed by the localized desktop title with a monitor id or
        /// a placeholder inserted.
        /// </summary>
        public TextMeshProUGUI panelText;

        /// <summary>
        /// Enabled for remote desktops only after the control channel is joined; it is disabled for
        /// other users' windows and for the macOS capture path.
        /// </summary>
        public VirtualDesktopMouseControl virtualDesktopMouseControl;
        public VirtualDesktopKeyboardControl virtualDesktopKeyboardControl;
        public MeshFilter meshFilter;

        /// Whether this window is published by the local user
        private bool isSelfPublishedContentWindow = true;

        /// <summary>
        /// Sender side; its AgoraEncodeSender and GrpcJpgSender components are fetched with
        /// GetComponent whenever sending or loopback audio is changed.
        /// </summary>
        [SerializeField]
        private SyncImageCapture imageCapture;
        /// <summary>
        /// StartSendImage points this at the manager's monitor render texture, but only when the
        /// manager has one for monitorId.
        /// </summary>
        [SerializeField]
        private SyncImageRenderTexture imageRenderTexture;
        /// <summary>
        /// Receiver side; its AgoraDecodeReceiver or GrpcJpgReceiver is reset as the decoder before
        /// each receive starts.
        /// </summary>
        [SerializeField]
        private SyncImageRenderer imageRenderer;
        /// <summary>
        /// Activated when the remote control channel reports an exit or when the app pauses on a
        /// remote desktop window.
        /// </summary>
        [SerializeField]
        private GameObject remoteDesktopDisconnectDialog;

        public static bool IsEnableVirtualDesktopAudio = true;

        /// <summary>
        /// Toggled by ShowNumberLimitWarningMsg whenever a number limit check runs.
        /// </summary>
        [SerializeField]
        private GameObject numberLimitWarningMsgGo;

        [SerializeField]
        private TextMeshProUGUI numberLimitWarningMsg;

        /// <summary>
        /// Created lazily by Open or by the owner coroutine; UpdateContentWindowData only logs an
        /// error while it is still null.
        /// </summary>
        private PDSContentWindowVirtualDesktopMenuModel contentWindowModel;

        /// <summary>
        /// Set from Open, rebuilt from JSON in SetupPublishedContentWindowData, or created in the
        /// owner coroutine, and serialized back into the model's generic data. Most methods read it
        /// directly, so they need it to be non-null.
        /// </summary>
        private VirtualDesktopDataPackage virtualDesktopData;

        public int MonitorId
        {
            get
            {
                return monitorId;
            }
        }

        public PDSContentWindowVirtualDesktopMenuModel ContentWindowModel
        {
            get
            {
                return contentWindowModel;
            }
        }

        /// <summary>
        /// Unix epoch in UTC, the base for the millisecond timestamps sent with delete messages.
        /// </summary>
        private readonly System.DateTime timeOf1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        /// <summary>
        /// Set by StartReceivingImage and cleared by StopReceivingImage; it is the loop condition
        /// of SetImageFromServer and a gate for subregion muting and for the stop calls in
        /// OnDestroy and OnApplicationPause.
        /// </summary>
        private bool isReceivingImage = false;

        [SerializeField]
        private PDSContentWindowConCallController conCallController;

        /// <summary>
        /// Set to true by Open and by the owner coroutine; for another user's window it is copied
        /// from the published data. It selects the encoder and decoder path and gates loopback
        /// audio.
        /// </summary>
        public bool UseAgora;

        /// <summary>
        /// Copied from the data package in Open and SetupPublishedContentWindowData; decides the
        /// device-stop steps in CloseImp and OnApplicationPause and the region-based muting.
        /// </summary>
        private bool isUseRemoteDesktop = false;
        /// <summary>
        /// Last focus value seen by OnFocusChanged; since it starts false, a first call reporting
        /// false returns at once.
        /// </summary>
        private bool preIsFocus;
        /// <summary>
        /// Ensures StartSendImage registers OnFocusChanged only once, however often sending is
        /// restarted.
        /// </summary>
        private bool isRegisterFocusChanged;

        /// <summary>
        /// Accumulates scaled seconds while the window is unpublished; OnDestroy reports the total
        /// as view time.
        /// </summary>
        void Update()
        {
            if (!IsPublished)
            {
                localPlayTotalTime += Time.deltaTime;   
            }
        }

        private float localPlayTotalTime;

        /// <summary>
        /// Tears the window down in a fixed order: uncast every big screen, end the conference call
        /// or webcam, then either the unknown-window path or the known-window path. isUserDelete
        /// reaches ClosePrivateWindow; OnDestroy passes false so no delete message or service
        /// deletion is sent. Each path returns early when a manager singleton it needs is missing.
        /// </summary>
        public void CloseImp(bool isUserDelete = true)
        {
            // Each screen still casting is uncast immediately, with inNeedToMoveToHmd false, so
            // the later unpublish waits are not held up by a pending uncast.
            if (isCastingToBigScreens != null)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; ++i)
                {
                    if (isCastingToBigScreens[i])
                    {
                        UnCastToScreen(i, null, null, true, false);
                    }
                }
            }
            if (virtualDesktopData != null)
            {
                // Mirrors InitVirtualDesktop, which either joined a conference call or attached a
                // virtual webcam depending on the same flag.
                if (virtualDesktopData.isConferenceCall) {
                    conCallController.LeaveConferenceCall();
                } else {
                    conCallController.DetachVirtualWebcam();
                }
                
                // These three listeners are registered only by InitVirtualDesktop, so they are
                // removed only for non-remote windows. Listening stops before the close event is
                // raised, so this window does not react to its own close event while other
                // self-published windows can resume loopback audio.
                if (!virtualDesktopData.isRemoteDesktop)
                {
                    EventBus.StopListeningEvent<PDSContentWindowVirtualDesktopEnableAudioEvent>(
                       OnPDSContentWindowVirtualDesktopEnableAudio
                    );
                    EventBus.StopListeningEvent<PDSUpdateShareDeviceAudioEvent>(
                        OnPDSUpdateShareDeviceAudio
                    );
                    EventBus.StopListeningEvent<PDSContentWindowVirtualDesktopCloseEvent>(
                        OnPDSContentWindowVirtualDesktopClose
                    );
                    EventBus.TriggerEvent(new PDSContentWindowVirtualDesktopCloseEvent(gameObject.GetInstanceID()));
                }
            }
            
            // Taken when the manager is missing or maps monitorId to a different object, for
            // example another user's window or a remote desktop window.
            if (IsPublishWindowUnknown())
            {
                if (IsPublished) {
                    // An empty id is sent when no published data exists, so the telemetry call
                    // always has a string.
                    string uuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                    EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(
                        TelemetryContentCategory.VirtualDesktop,
                        FileType.VirtualDesktop,
                        TelemetrySharingTarget.PublicPanel,
                        uuid
                    ));
                }
                // Passing null makes the later close event carry no data package.
                ClosePrivateWindow(null, isUserDelete);
                if (isSelfPublishedContentWindow)
                {
                    EventBus.StopListeningEvent<CloseRemoteDesktopContentWindowEvent>(
                        OnRemoteDesktopContentWindowClose
                    );
                    EventBus.StopListeningEvent<CloseVirtualDesktopContentWindowEvent>(
                        OnVirtualDesktopContentWindowClose
                    );
                    EventBus.StopListeningEvent<PDSSwitchToConCallWindowEvent>(
                        OnSwitchToConCallWindow
                    );
                }
                // For remote desktops the device is told to stop sharing and the control channel
                // is left before the incoming stream is stopped; without a RemoteDesktopManager
                // these steps are skipped.
                if (isUseRemoteDesktop)
                {
                    if (RemoteDesktopManager.instance == null)
                    {
                        Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CloseImp] RemoteDesktopManager.instance NULL, return");
                        return;
                    }
                    RemoteDesktopManager.instance.SendStopShareToDevice(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId);
                    RemoteDesktopManager.instance.LeaveControlChannel(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId);
                    StopReceivingImage();
                }

                // This path ends here; the remaining steps run only for windows the manager maps
                // to this object.
                return;
            }

            if (IsPublished)
            {
                Debug.Log(
                    "[PDSContentWindowVirtualDesktopMenuController][OnCloseBtnPressUp][IsPublished] close it guid: " +
                    myPublishedContentWindowData.guid
                );

                // Both directions are stopped, since a published window may be both capturing for
                // others and rendering a stream.
                StopSendImage();
                StopReceivingImage();
                
                string uuid = myPublishedContentWindowData == null ? "" : myPublishedContentWindowData.guid;
                EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(
                    TelemetryContentCategory.VirtualDesktop,
                    FileType.VirtualDesktop,
                    TelemetrySharingTarget.PublicPanel,
                    uuid
                ));
            }

            // Clears the manager's private flag and wireframe for this monitor, then closes with
            // the data package so the close event carries it; without a manager it returns before
            // IsPublished is reset.
            if (isSelfPublishedContentWindow)
            {
                if (PDSVirtualDesktopManager.instance == null) {
                    Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CloseImp] PDSVirtualDesktopManager.instance NULL, return");
                    return;
                }
                PDSVirtualDesktopManager.instance.SetPrivateWindow(monitorId, false);
                PDSVirtualDesktopManager.instance.DisableWireframeByMonitorId(monitorId);
                ClosePrivateWindow(virtualDesktopData, isUserDelete);
                
                EventBus.StopListeningEvent<CloseRemoteDesktopContentWindowEvent>(
                    OnRemoteDesktopContentWindowClose
                );
                EventBus.StopListeningEvent<CloseVirtualDesktopContentWindowEvent>(
                    OnVirtualDesktopContentWindowClose
                );
                EventBus.StopListeningEvent<PDSSwitchToConCallWindowEvent>(
                    OnSwitchToConCallWindow
                );
            }
            IsPublished = false;
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnCloseBtnPressUp][Leave]");
        }

        /// <summary>
        /// Returns true when PDSVirtualDesktopManager is absent or when the instance id it holds
        /// for monitorId differs from this GameObject's GetInstanceID.
        /// </summary>
        private bool IsPublishWindowUnknown()
        {
            bool isUnknown = false;
            if (PDSVirtualDesktopManager.instance == null) {
                isUnknown = true;
            } 
            else if (
                PDSVirtualDesktopManager.instance != null &&
                gameObject.GetInstanceID() != PDSVirtualDesktopManager.instance.GetMonitorInstanceIdByMonitorId(monitorId)
            )
            {
                isUnknown = true;
            }
            return isUnknown;
        }

        /// <summary>
        /// When the window is published and isDeleteData is true, sends a network delete with a
        /// millisecond timestamp, marks IsUnPublishing, and asks the web service to delete the
        /// stored data; both service callbacks clear the flag. Any earlier wait coroutine is
        /// stopped first so only one close event stays pending.
        /// </summary>
        private void ClosePrivateWindow(object inOtherInfo, bool isDeleteData = true)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][ClosePrivateWindow][Enter] IsPublished : " + IsPublished.ToString() + ", isDeleteData:" + isDeleteData.ToString());            
            if (IsPublished && isDeleteData)
            {
                // Send deletion message via network
                VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage (
                    MyPublishedContentWindowData.guid, GetTimeStampInMiliSec()
                );

                IsUnPublishing = true;

                // Delete from service
                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                helper.DeleteContentWindowDataRequest(MyPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed, true);
            }
            if (waitUnCastingUnPublishingThenCloseCoroutine != null)
            {
                StopCoroutine(waitUnCastingUnPublishingThenCloseCoroutine);
                waitUnCastingUnPublishingThenCloseCoroutine = null;
            }
            waitUnCastingUnPublishingThenCloseCoroutine = StartCoroutine(WaitUnCastingUnPublishingThenClose(inOtherInfo));
        }


        private Coroutine waitUnCastingUnPublishingThenCloseCoroutine = null;
        private Coroutine checkDesktopIsInitializedAndOpenItInPersonalOfficeCoroutine = null;

        /// <summary>
        /// Polls every frame on unscaled time until neither uncasting nor unpublishing is pending
        /// or 5 seconds pass, waits one more frame, then raises the close event for the right hand.
        /// For example, if the service answers after 1.2 s the event fires about a frame later; if
        /// it never answers, after about 5 s.
        /// </summary>
        private IEnumerator WaitUnCastingUnPublishingThenClose(object inOtherInfo)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][WaitUnCastingUnPublishingThenClose]");

            float tempTimer = 0.0f;
            while (tempTimer < 5.0f && (IsUncasting || IsUnPublishing)) // time out for waiting is set to 5 s
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            yield return null;

            // Any non-null argument only selects the branch; the event carries the current
            // virtualDesktopData, not the argument itself.
            if (inOtherInfo != null)
            {
                EventBus.TriggerEvent(
                    new PDSCloseVirtualDesktopWindowEvent(CommonComponent.Hand.RIGHT, this.gameObject, virtualDesktopData)
                );
            } 
            else
            {
                EventBus.TriggerEvent(
                    new PDSCloseVirtualDesktopWindowEvent(CommonComponent.Hand.RIGHT, this.gameObject, null)
                );
            }
        }

        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnDeleteContentWindowDataRequestComplete]");
            IsUnPublishing = false;
        }
        
        /// <summary>
        /// The flag is cleared on failure too, so a failed delete does not hold the close coroutine
        /// until its timeout.
        /// </summary>
        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][OnDeleteContentWindowDataRequestFailed] Err : " + inErr);
            IsUnPublishing = false;
        }

        /// <summary>
        /// Reports view time only for unpublished windows, runs the base teardown, then for
        /// self-published windows releases the monitor in the manager and calls CloseImp(false) so
        /// nothing is deleted on the server; other windows only stop an active stream.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!IsPublished)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnDestroy] TelemetryViewContentEvent, FileType.VirtualDesktop");
                EventBus.TriggerEvent(new TelemetryViewContentEvent(
                    TelemetryContentCategory.VirtualDesktop,
                    FileType.VirtualDesktop,
                    localPlayTotalTime
                ));
            }

            base.OnDestroy();

            if (isSelfPublishedContentWindow)
            {
                if (PDSVirtualDesktopManager.instance != null)
                {
                    PDSVirtualDesktopManager.instance.UnDisplayMonitor(monitorId);
                    PDSVirtualDesktopManager.instance.SetMonitorPublish(monitorId, false);
                }
                CloseImp(false);
            }
            else
            {
                if (isReceivingImage)
                {
                    StopReceivingImage();
                }
            }
        }

        /// <summary>
        /// Any argument that is not a VirtualDesktopDataPackage marks the window as not
        /// self-published with a placeholder title and skips all setup.
        /// </summary>
        public override void Open(object inInfo)
        {
            base.Open(inInfo);
            virtualDesktopData = inInfo as VirtualDesktopDataPackage;
            if (virtualDesktopData == null)
            {
                panelText.text = "UnKnownVirtualDesktop";
                isSelfPublishedContentWindow = false;
                Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][Open] virtualDesktopData is null");
                return;
            }
            if (contentWindowModel == null)
            {
                contentWindowModel = new PDSContentWindowVirtualDesktopMenuModel();
            }
            
            // The remote flag must be set before either init runs, because StartReceivingImage
            // reads it to decide on muting.
            isUseRemoteDesktop = virtualDesktopData.isRemoteDesktop;
            UseAgora = true;
            
            if (virtualDesktopData.isRemoteDesktop) {
                InitRemoteDesktop();
            } else {
                InitVirtualDesktop();
            }
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][Open][Leave]");
        }

        /// <summary>
        /// Registers the remote close listener and asks the device to start sharing with its pin
        /// code and encode size. The success callback sets the aspect ratio, starts receiving on
        /// the RDC channel with an empty token and engine encryption, and joins the control
        /// channel, enabling the mouse only when joining succeeds. A pin code error is only logged.
        /// </summary>
        private void InitRemoteDesktop()
        {
            // The device id is passed through GetHideString before logging.
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][InitRemoteDesktop] isRemoteDesktop " + SyncStringUtils.GetHideString(virtualDesktopData.rdData.rdId, 3));
            EventBus.StartListeningEvent <CloseRemoteDesktopContentWindowEvent> (
                    OnRemoteDesktopContentWindowClose
                );

            RemoteDesktopManager.instance.SendStartShareToDevice(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId, virtualDesktopData.rdData.pinCode, virtualDesktopData.rdData.encodeWidth, virtualDesktopData.rdData.encodeHeight, (msg) =>
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SendStartShareToDevice] receive callback");
                // The float cast avoids integer division: a 1920 by 1080 screen gives 1.777…,
                // where integer division would give 1.
                aspectRatioFitter.aspectRatio = msg.ScreenWidth / (float)msg.ScreenHeight;

                string rdcChannelName = RemoteDesktopManager.instance.GetRDCChannelName();
                StartReceivingImage(msg.ScreenWidth, msg.ScreenHeight, rdcChannelName, "", true);

                RemoteDesktopManager.instance.JoinControlChannel((isSuccess, errCode) => {
                    Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][JoinControlChannel] {0}, {1}", isSuccess, errCode));
                    if (isSuccess)
                    {
                        virtualDesktopMouseControl.SetUseRemoteDesktop(true);
                        virtualDesktopMouseControl.CalculateUVOffset();
                        virtualDesktopMouseControl.enabled = true;
                    }
                }, (exitUserId) => {
                    Debug.Log("[PDSContentWindowVirtualDesktopMenuController][JoinControlChannel] exited " + SyncStringUtils.GetHideString(exitUserId, 3));
                    RemoteDesktopManager.instance.LeaveControlChannel(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId);
                    StopReceivingImage();
                    ShowRemoteDeviceDisconnectDialog();
                }) ;
            },
            (RemoteDesktopMessageUtils.PinCodeErrorMessage msg) =>
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SendStartShareToDevice] PinCodeErrorMessage receive callback");
            }
            );

            // Cleared after the share request has been issued and before the package is serialized
            // into the model, so the stored JSON holds an empty pin code.
            virtualDesktopData.rdData.pinCode = "";
            contentWindowModel.UpdateContentWindowData(this);
            contentWindowModel.SetGenericData(JsonUtility.ToJson(virtualDesktopData));

            // The conference call controller is switched off for remote desktop windows; CloseImp
            // still calls leave or detach on it.
            conCallController.ForceDisable();
        }

        /// <summary>
        /// Registers the close listener, takes monitorId from the package, sets the title, then
        /// sets up the monitor through the manager. The monitor, conference, audio and macOS steps
        /// run only when PDSVirtualDesktopManager exists; without it only the listener and title
        /// are set.
        /// </summary>
        private void InitVirtualDesktop()
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][InitVirtualDesktop] isRemoteDesktop");
            EventBus.StartListeningEvent <CloseVirtualDesktopContentWindowEvent> (
                    OnVirtualDesktopContentWindowClose
            );
            monitorId = virtualDesktopData.monitorId;
            virtualDesktopMouseControl.monitorId = monitorId;
            // string.Format inserts monitorId into the localized title template, after the local
            // user's name.
            panelText.text = VRMeetingDataManager.instance.UsersData.Me.Profile.Name + 
                        string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Title_Desktop"), 
                        monitorId);

            if (PDSVirtualDesktopManager.instance == null) {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][InitVirtualDesktop] PDSVirtualDesktopManager.instance NULL, return");
                return;
            }
            // Marks the monitor private and records this object for it; IsPublishWindowUnknown
            // later checks that record against this GameObject.
            PDSVirtualDesktopManager.instance.SetPrivateWindow(monitorId, true);
            PDSVirtualDesktopManager.instance.SetContentWindowObj(monitorId, gameObject);
            PDSVirtualDesktopManager.instance.DisplayMonitor(monitorId);
            renderTexture = PDSVirtualDesktopManager.instance.GetSelfMonitorRenderTexture(monitorId);
            if (renderTexture != null)
            {
                rawImage.texture = renderTexture;
            }
            // Uses the monitor's pixel size; a 2560 by 1440 monitor gives 1.777….
            aspectRatioFitter.aspectRatio = PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId) / (float)PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId);
            virtualDesktopMouseControl.SetUseRemoteDesktop(false);

            // Listener switch to conference call event
            EventBus.StartListeningEvent<PDSSwitchToConCallWindowEvent>(
                OnSwitchToConCallWindow
            );

            contentWindowModel.UpdateContentWindowData(this);
            contentWindowModel.SetGenericData(JsonUtility.ToJson(virtualDesktopData));

            // CloseImp undoes whichever of these two calls is made here.
            if (virtualDesktopData.isConferenceCall) {
                conCallController.JoinConferenceCall();
            } else {
                conCallController.AttachVirtualWebcam();
            }

            EventBus.StartListeningEvent<PDSContentWindowVirtualDesktopEnableAudioEvent>(
                   OnPDSContentWindowVirtualDesktopEnableAudio
            );
            EventBus.StartListeningEvent<PDSUpdateShareDeviceAudioEvent>(
                OnPDSUpdateShareDeviceAudio
            );

            EventBus.StartListeningEvent<PDSContentWindowVirtualDesktopCloseEvent>(
                OnPDSContentWindowVirtualDesktopClose
            );

            // On macOS players and the editor, mouse control is turned off and capture restarts on
            // the DisplayList entry at index monitorId, so monitorId must be a valid index into
            // that list.
            if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                virtualDesktopMouseControl.enabled = false;
                mcDesktopCapture.DesktopCapture.StopCapture();
                mcDesktopCapture.DesktopCapture.StartCapture(mcDesktopCapture.DesktopCapture.DisplayList[monitorId].id);
            }


        }

        /// <summary>
        /// Check if window displaying remote desktop
        /// </summary>
        /// <returns></returns>
        public bool IsRemoteDesktop()
        {
            return isUseRemoteDesktop;
        }

        /// <summary>
        /// Dereferences virtualDesktopData, so it may only be called after a data package has been
        /// set.
        /// </summary>
        public RemoteDesktopManager.RemoteDesktopData GetRDData()
        {
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][GetRDData] rdData: {0}", virtualDesktopData.rdData));
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][GetRDData] hostUserId: " + virtualDesktopData.rdData.hostUserId);
            return virtualDesktopData.rdData;
        }

        /// <summary>
        /// Open a virtual desktop window when user is owner. Usually this is in personal office.
        /// 此功能大致只有在 PO 中有效，因桌面畫面來源來自於同機裝置，而不能像會議室廣播給所有人（如他人機器並沒有桌面畫面資訊）。
        /// 此計算使用 Coroutine 主要原因是因為 PDSVirtualDesktopManager 剛被創立，要等到他初始化的時候（螢幕（畫面）初始化），這個函式才能成功運作。
        /// </summary>
        /// <param name="nowMonitorId"> 功能是用來輔助當這台同機中沒有此 monitorId 時，可以有一個備用的選擇，但最終 where should we open this vd windonw 沒有確定。 </param>
        private void InitOpenWhenIsOwner(int nowMonitorId) {

            // Proceeds only while no data package has been set on this window.
            if (virtualDesktopData != null) {
                Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][InitOpenWhenIsOwner] {0} -- virtualDesktopData is not null return", nowMonitorId));
                return;
            }

            // The check is on the operating system string, so every non-Windows system takes the
            // warning path below.
            if (SystemInfo.operatingSystem.Contains("Windows")) {

                // 極端情況．此時 PDSVirtualDesktopManager 不存在，因此先建立 PDSVirtualDesktopManager。
                // 這個 PDSVirtualDesktopManager 是在動態生成的，原本如果不是動態生成時，可以直接在原本的地方先改．接收到 AccessRoomPrenseterDataRequestCb 即可執行．
                // 但是目前是動態生成的，所以無法更改。透過在 VirtualDesktopUpdateManager 上面加上生成 PDSVirtualDesktopManager 的腳本．當接收到 AccessRoomPrenseterDataRequestCb 時
                // 檢查是否有 PDSVirtualDesktopManager 存在，如有存在則啥事都不用做，如果不存在把他給生成出來。這樣的優點是對原始碼修正比較少．如果原本就存在，可在 PDSVirtualDesktopManager 建立後幾秒
                // 再透過一些方式去執行原本的事情，且要做出那些事情，前置的變數宣告或執行歷程都得再做一次。
                if (PDSVirtualDesktopManager.instance == null) {
                    Debug.Log("[PDSContentWindowVirtualDesktopMenuController][InitOpenWhenIsOwner] Instantiate -- pdsVirtualDesktopManager");
                    EventBus.TriggerEvent(new InstantiatePdsVirtualDesktopManagerEvent());
                }

                // The coroutine field is never cleared, so any later call on this window only logs
                // a warning.
                if (checkDesktopIsInitializedAndOpenItInPersonalOfficeCoroutine == null) {
                    checkDesktopIsInitializedAndOpenItInPersonalOfficeCoroutine = StartCoroutine( CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice(nowMonitorId));
                } else {
                    Debug.LogWarning(string.Format("[PDSContentWindowVirtualDesktopMenuController][InitOpenWhenIsOwner] {0} -- coroutine is existed, return", nowMonitorId));
                }

                return;
            }

            Debug.LogWarning(string.Format("[PDSContentWindowVirtualDesktopMenuController][InitOpenWhenIsOwner] {0} -- platform is not Windows return", nowMonitorId));
            return;
        }


        /// <summary>
        /// Checks once per second until the manager exists and reports at least one monitor, then
        /// marks the window as self-published and published and opens a monitor. The setup matches
        /// InitVirtualDesktop except that the monitor is marked published rather than private and
        /// no audio or conference listeners are added. It ends by serializing a fresh package and
        /// pushing the state to the server.
        /// </summary>
        private IEnumerator CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice(int nowMonitorId) {

            // If PDSVirtualDesktopManager is not exist or no monitor in the scene, it means the PDSVirtualDesktopManager hasn't been initialized yet.
            // Get monitor count will get the monitor count after running PDSVirtualDesktopManager::GetMonitorScreen.
            while (PDSVirtualDesktopManager.instance == null || (PDSVirtualDesktopManager.instance != null && PDSVirtualDesktopManager.instance.GetMonitorsCount() == 0)) {
                Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] {0} -- wait initialize..", nowMonitorId));
                yield return new WaitForSeconds(1);
            }

            // The window may have been destroyed during the one-second waits, so nothing is set up
            // on a dead object.
            if (IsDestroyed) {
                Debug.LogWarning(string.Format("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] {0} -- already IsDestroyed", nowMonitorId));
                yield break;
            }

            isSelfPublishedContentWindow = true;
            IsPublished = true;
            UseAgora = true;

            statusBar.StatusBarView.SwitchToUnPublishBtn();

            if (PDSVirtualDesktopManager.instance == null) {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] PDSVirtualDesktopManager.instance NULL, break");
                yield break;
            }

            // When the requested monitor is unavailable, the lowest available index is used: if
            // monitor 2 is requested and only monitor 1 is available, monitor 1 opens.
            bool nowMonitorAvaliable = PDSVirtualDesktopManager.instance.isMonitorAvailable(nowMonitorId);
            if (!nowMonitorAvaliable) {
                int monitorNums = PDSVirtualDesktopManager.instance.GetMonitorsCount();
                for (int count = 0; count < monitorNums; ++count) {
                    if (PDSVirtualDesktopManager.instance.isMonitorAvailable(count)) {
                        nowMonitorId = count;
                        Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] get available monitor id: {0}", nowMonitorId));
                        nowMonitorAvaliable = true;
                        break;
                    }
                }
            }

            if (!nowMonitorAvaliable) {
                Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] isMonitorAvailable still false, destroy self");
                // Destroy is given the component, not the GameObject, so only this controller is
                // removed.
                Destroy(this);
                yield break;
            }

            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][CoroutineCheckDesktopIsInitializedAndOpenItInPersonalOffice] {0} start open desktop..", nowMonitorId));

            monitorId = nowMonitorId;
            virtualDesktopMouseControl.monitorId = monitorId;
            panelText.text = VRMeetingDataManager.instance.UsersData.Me.Profile.Name + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Title_Desktop"), monitorId);

            PDSVirtualDesktopManager.instance.SetMonitorPublish(monitorId, true);
            PDSVirtualDesktopManager.instance.SetContentWindowObj(monitorId, this.gameObject);

            PDSVirtualDesktopManager.instance.DisplayMonitor(monitorId);
            renderTexture = PDSVirtualDesktopManager.instance.GetSelfMonitorRenderTexture(monitorId);
            if (renderTexture != null) {
                rawImage.texture = renderTexture;
            }
            aspectRatioFitter.aspectRatio = PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId) / (float)PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId);

            EventBus.StartListeningEvent <CloseVirtualDesktopContentWindowEvent>(
                    OnVirtualDesktopContentWindowClose
            );
            EventBus.StartListeningEvent<PDSSwitchToConCallWindowEvent>(
                OnSwitchToConCallWindow
            );

            if (contentWindowModel == null) {
                contentWindowModel = new PDSContentWindowVirtualDesktopMenuModel();
            }

            // The package is rebuilt from the chosen monitor, so the stored data reflects any
            // fallback monitor id.
            virtualDesktopData = new VirtualDesktopDataPackage(0, 0, monitorId, false, true, false, true, null);
            contentWindowModel.UpdateContentWindowData(this);
            contentWindowModel.SetGenericData(JsonUtility.ToJson(virtualDesktopData));

            // Runs after IsPublished was set to true above, so the status bar sends the data to
            // the server.
            UpdateAgoraToServer();
        }

        /// <summary>
        /// Rebuilds button states after the window count changes; later steps override earlier
        /// ones. The private-limit check sets the warning and unpublish button, the published-limit
        /// check then sets the warning again and the publish button, and casting and host control
        /// locks disable buttons last.
        /// </summary>
        protected override void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowNumChangedEvent][Enter]");
            base.OnPDSContentWindowNumChangedEvent(inEvent);

            var numManager = ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance;
            if (numManager == null)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowNumChangedEvent] contentWindowNumManager NULL, return");
                return;
            }

            // The warning shown here is replaced by CheckPublishWpVdNumberLimit's result, so the
            // final warning follows the published limit.
            if (numManager.IsOverPrivateVirtualDesktopNumberLimit())
            {
                ShowNumberLimitWarningMsg(true);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
            }
            else
            {
                ShowNumberLimitWarningMsg(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(true);
            }

            // Update publish button
            CheckPublishWpVdNumberLimit();

            // Update owner menu button status according number change events
            SetupOwnerButtons();
            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();

            // this is a window is cast as big screen
            if (GetCastingToBigScreenIndice().Count > 0)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowNumChangedEvent] This is a window cast as big screen, need to disable scale and publish buttons");
                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetUnPublishBtnEnable(false);
                statusBar.StatusBarView.SetOpenScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(false);
                statusBar.StatusBarView.SetOpenTransformBarBtnEnable(false);
            }

            if (IsHostControlLockedSharing)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }

            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowNumChangedEvent][Leave]");
        }

        /// <summary>
        /// When the published whiteboard and desktop limit is exceeded, publishing is disabled and
        /// the cast button stays enabled only for a window already published; under the limit both
        /// are enabled.
        /// </summary>
        public void CheckPublishWpVdNumberLimit()
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CheckPublishWpVdNumberLimit][Enter]");

            var numManager = ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance;
            if (numManager == null)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CheckPublishWpVdNumberLimit] contentWindowNumManager NULL, return");
                return;
            }

            if (numManager.IsOverPublishedWpVdNumberLimit())
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CheckPublishWpVdNumberLimit] IsOverPublishedWpVdNumberLimit : true");
                ShowNumberLimitWarningMsg(true);

                statusBar.StatusBarView.SetPublishBtnEnable(false);
                statusBar.StatusBarView.SetCastRootBtnEnable(IsPublished);
            }
            else
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CheckPublishWpVdNumberLimit] IsOverPublishedWpVdNumberLimit : false");
                ShowNumberLimitWarningMsg(false);

                statusBar.StatusBarView.SetPublishBtnEnable(true);
                statusBar.StatusBarView.SetCastRootBtnEnable(true);
            }

            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][CheckPublishWpVdNumberLimit][Leave]");
        }

        /// <summary>
        /// Marks only the manager's state for monitorId, and does nothing when no manager exists.
        /// </summary>
        public void SetMonitorPublished(bool isPublished)
        {
            if (PDSVirtualDesktopManager.instance == null)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SetMonitorPublished] PDSVirtualDesktopManager.instance NULL, return");
                return;
            }

            PDSVirtualDesktopManager.instance.SetMonitorPublish(monitorId, isPublished);
        }

        /// <summary>
        /// Turns on loopback recording on the capture sender's Agora component; skipped on the gRPC
        /// path.
        /// </summary>
        public void StartReceivingAudio()
        {
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][StartReceivingAudio] goId: {0}", gameObject.GetInstanceID()));
            if (!UseAgora) {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][StartReceivingAudio] UseAgora == false, return");
                return;
            }
            imageCapture.GetComponent<AgoraEncodeSender>().EnableLoopbackRecording(true);
        }

        public void StopReceivingAudio()
        {
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][StopReceivingAudio] goId: {0}", gameObject.GetInstanceID()));
            if (!UseAgora) {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][StopReceivingAudio] UseAgora == false, return");
                return;
            }
            imageCapture.GetComponent<AgoraEncodeSender>().EnableLoopbackRecording(false);
        }

        /// <summary>
        /// On the Agora path, sets engine encryption for remote desktops, resets the decoder,
        /// listens for subregion changes and, for remote desktops only, mutes audio when the panel
        /// lies in a different region from the user. On the gRPC path, sets a one-second fetch
        /// interval and the texture size. Both paths then start fetching on roomId with the
        /// package's encryption flag, so virtualDesktopData must be set.
        /// </summary>
        public void StartReceivingImage(int width, int height, string roomId, string token, bool isRemoteDesktop = false, bool startRenderer = true)
        {
            if (UseAgora) {
                AgoraDecodeReceiver agoraDecodeReceiver = imageRenderer.GetComponent<AgoraDecodeReceiver>();
                agoraDecodeReceiver.SetUseEngineEncryption(isRemoteDesktop);
                imageRenderer.ResetDecoder(agoraDecodeReceiver);

                EventBus.StartListeningEvent<EnterSubregionEvent>(OnLocalPlayerEnterSubregion);

                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][StartReceivingImage] use AgoraDecodeReceiver");

                // Only mute on remote desktop. For virtual desktop case, don't mute remote, cos it affects virtual conference call
                if (isUseRemoteDesktop) {
                    bool isSameRegion = IsUserAndPanelInSameRegion();
                    Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][StartReceivingImage] isRemoteDesktop isSameRegion:{0}", isSameRegion));
                    agoraDecodeReceiver.MuteRemoteAudioStream(!isSameRegion);
                }
            } else {
                GrpcJpgReceiver grpcJpgReceiver = imageRenderer.GetComponent<GrpcJpgReceiver>();
                grpcJpgReceiver.SetGetTextureTime(1);
                grpcJpgReceiver.SetTextureSize(width, height);
                imageRenderer.ResetDecoder(grpcJpgReceiver);

                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][StartReceivingImage] use GrpcJpgReceiver");
            }

            imageRenderer.roomId = roomId;
            imageRenderer.token = token;
            // The room and token are stored on the renderer before the fetch starts.
            imageRenderer.StartGetTexture(roomId, token, virtualDesktopData.enableEncryption);

            isReceivingImage = true;

            // RefreshReceiver passes false so a second copy loop is not started next to the
            // existing one.
            if (startRenderer) {
                StartCoroutine(SetImageFromServer());
            }
        }

        /// <summary>
        /// Clearing the flag ends SetImageFromServer on its next frame; the subregion listener is
        /// removed so muting stops reacting.
        /// </summary>
        public void StopReceivingImage()
        {

            imageRenderer.StopGetTexture(false);
            isReceivingImage = false;
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][StopReceivingImage] StopListeningEvent");
            EventBus.StopListeningEvent<EnterSubregionEvent> (OnLocalPlayerEnterSubregion);
        }

        /// <summary>
        /// Only another user's published window on the Agora path is refreshed. It resets the
        /// decoder and starts receiving again with the same channel choice as
        /// SetupPublishedContentWindowData: the guid as both room and token for a desktop, or the
        /// RDC channel built from the host id and channelSpId with an empty token for a remote
        /// desktop.
        /// </summary>
        public void RefreshReceiver() {
            // Only refresh others' window
            if (!IsPublished) return;
            if (isSelfPublishedContentWindow) return;
            if (!UseAgora) return;

            AgoraDecodeReceiver agoraDecodeReceiver = imageRenderer.GetComponent<AgoraDecodeReceiver>();
            imageRenderer.ResetDecoder(agoraDecodeReceiver);
            if (!virtualDesktopData.isRemoteDesktop) {
                StartReceivingImage(virtualDesktopData.textureWidth, virtualDesktopData.textureHeight, myPublishedContentWindowData.guid, myPublishedContentWindowData.guid, false, false);
            } else 
            {
                string rdcChannelName = RemoteDesktopManager.GetRDCChannelName(virtualDesktopData.rdData.hostUserId, virtualDesktopData.rdData.channelSpId);
                StartReceivingImage(virtualDesktopData.textureWidth, virtualDesktopData.textureHeight, rdcChannelName, "", true, false);
            }
        }

        /// <summary>
        /// Raised when another desktop window closes. A self-published window with shared device
        /// audio enabled turns loopback recording back on only when the last recorded Agora
        /// connection's local uid equals its own sender id, so just that window takes over the
        /// audio.
        /// </summary>
        private void OnPDSContentWindowVirtualDesktopClose(PDSContentWindowVirtualDesktopCloseEvent theEvent)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowVirtualDesktopClose]");
            if (!isSelfPublishedContentWindow)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowVirtualDesktopClose] isSelfPublishedContentWindow == false, return");
                return;
            }
            if (!PDSPanelShareDeviceAudioController.EnableShareDeviceAudio)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowVirtualDesktopClose] PDSPanelShareDeviceAudioController.EnableShareDeviceAudio == false, return");
                return;
            }

            AgoraEncodeSenderRtcConnectionRepository repo = new AgoraEncodeSenderRtcConnectionRepository();
            var connection = repo.GetLast();
            if (connection == null)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowVirtualDesktopClose] connection == null, return");
                return;
            }
            var agoraEncodeSender = imageCapture.GetComponent<AgoraEncodeSender>();
            if (connection.localUid == agoraEncodeSender.SenderId)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowVirtualDesktopClose] connection.localUid == agoraEncodeSender.SenderId");
                StartReceivingAudio();
            }
        }

        /// <summary>
        /// Disabling turns loopback off on every self-published window; enabling turns it on only
        /// for the window whose sender matches the last recorded connection.
        /// </summary>
        private void OnPDSUpdateShareDeviceAudio(PDSUpdateShareDeviceAudioEvent theEvent)
        {
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][OnPDSUpdateShareDeviceAudio] isEnable: {0}", theEvent.isEnable));
            if (!isSelfPublishedContentWindow)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSUpdateShareDeviceAudio] isSelfPublishedContentWindow == false, return");
                return;
            }
            if (!theEvent.isEnable)
            {
                StopReceivingAudio();
                return;
            }

            AgoraEncodeSenderRtcConnectionRepository repo = new AgoraEncodeSenderRtcConnectionRepository();
            var connection = repo.GetLast();
            if (connection == null)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSUpdateShareDeviceAudio] connection == null, return");
                return;
            }
            var agoraEncodeSender = imageCapture.GetComponent<AgoraEncodeSender>();
            if (connection.localUid == agoraEncodeSender.SenderId)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSUpdateShareDeviceAudio] connection.localUid == agoraEncodeSender.SenderId");
                StartReceivingAudio();
            }
        }

        /// <summary>
        /// When another window announces it enabled audio, every other self-published window stops
        /// its loopback; the event from this window's own instance id is ignored.
        /// </summary>
        private void OnPDSContentWindowVirtualDesktopEnableAudio(PDSContentWindowVirtualDesktopEnableAudioEvent theEvent)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowEnableAudio]");
            if (!isSelfPublishedContentWindow)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowEnableAudio] isSelfPublishedContentWindow == false, return");
                return;
            }
            int sourceId = theEvent.goInstanceId;
            int myId = gameObject.GetInstanceID();
            if (sourceId == myId)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowEnableAudio] sourceId == myId, return");
                return;
            }

            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][OnPDSContentWindowEnableAudio] sourceId: {0}, myId: {1}", sourceId, myId));
            StopReceivingAudio();
        }

        /// <summary>
        /// Applies only while receiving a remote desktop; it mutes remote audio when the region the
        /// user entered differs from the panel's region and unmutes it otherwise.
        /// </summary>
        private void OnLocalPlayerEnterSubregion(EnterSubregionEvent theEvent) {
            if (!isReceivingImage) return;
            if (!isUseRemoteDesktop) return;
            AgoraDecodeReceiver agoraDecodeReceiver = imageRenderer.GetComponent<AgoraDecodeReceiver>();
            var isSameRegion = IsUserAndPanelInSameRegion(theEvent.regionId);
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][IsUserAndPanelInSameRegion] isSameRegion:{0}", isSameRegion));
            agoraDecodeReceiver.MuteRemoteAudioStream(!isSameRegion);
        }

        /// <summary>
        /// Looks up the panel's region from its world position and compares it with the given
        /// region, or with the user's current region when none is given. For example, with both in
        /// region A the result is true and audio stays on. An exception in the lookup also yields
        /// true, so audio is left unmuted.
        /// </summary>
        private bool IsUserAndPanelInSameRegion(string userInWhichRegion = "") {
            string panelInWhichRegion = string.Empty;
            try {
                panelInWhichRegion = VRMeetingSubregionManager.instance.GetSubregionIdForPoint(transform.position);
            } catch (System.Exception e) {
                Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][IsUserAndPanelInSameRegion] GetSubregionIdForPoint error: " + e + ", return true");
                return true;
            }
            if (string.IsNullOrEmpty(userInWhichRegion)) 
                userInWhichRegion = VRMeetingUserSubregionManager.instance.CurrentSelfRegion;
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][IsUserAndPanelInSameRegion] Local user entered region: " + userInWhichRegion + ", in region:"+ panelInWhichRegion);
            if(userInWhichRegion == panelInWhichRegion) {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][IsUserAndPanelInSameRegion] same region return true");
                return true;
            } else {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][IsUserAndPanelInSameRegion] different region return false");
                return false;
            }
        }

        /// <summary>
        /// Returns without a manager. It points the render texture at the monitor, registers the
        /// focus callback once, and sets capture and Agora push intervals of 0.033 s (about 30
        /// frames a second) and JPEG at fixed quality 75 sent every second. It stops any running
        /// send, enables exactly one sender according to UseAgora, and starts sending with the
        /// published guid as both room and token.
        /// </summary>
        public void StartSendImage(bool enableEncryption) {

            if (PDSVirtualDesktopManager.instance == null) return;

            // Prevent overriding render texture that receives image from others when host leave room and join another room
            if (PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorId) != null)
                imageRenderTexture.RenderTexture = PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorId);

            string sourceId = myPublishedContentWindowData.guid;
            string uuid = myPublishedContentWindowData.guid;

            if (!isRegisterFocusChanged)
            {
                RegisterSetFocusCallback(OnFocusChanged);
                isRegisterFocusChanged = true;
            }
                
            imageCapture.SetGetTextureTime(0.033f);
            
            AgoraEncodeSender AgoraEncodeSender = imageCapture.GetComponent<AgoraEncodeSender>();
            AgoraEncodeSender.SetPushPeriodTimeSec(0.033f);

            // The handler is given this window's Agora sender before Handle runs, so loopback
            // handling applies to this sender.
            AgoraEncodeSenderEnableLoopbackRecordingHandler AgoraEncodeSenderEnableLoopbackRecordingHandler = new AgoraEncodeSenderEnableLoopbackRecordingHandler();
            AgoraEncodeSenderEnableLoopbackRecordingHandler.WithSender(AgoraEncodeSender);
            AgoraEncodeSenderEnableLoopbackRecordingHandler.Handle();

            GrpcJpgSender GrpcJpgSender = imageCapture.GetComponent<GrpcJpgSender>();
            GrpcJpgSender.SetQuality(GrpcJpgSender.EncodeQaulityMode.Fixed, 75);
            GrpcJpgSender.SetPushPeriodTimeSec(1);
             
            
            // Sending is stopped before the senders are toggled so that the restart below uses the
            // new enable states.
            imageCapture.StopSendImage();

            if (UseAgora) {
                AgoraEncodeSender.SetEnable(true);
                GrpcJpgSender.SetEnable(false);
                
            } else {
                AgoraEncodeSender.SetEnable(false);
                GrpcJpgSender.SetEnable(true);
            }
            

            imageCapture.room = sourceId;
            imageCapture.token = uuid;
            imageCapture.StartSendImage(sourceId, uuid, enableEncryption);
        }

        public void StopSendImage() {
            imageCapture.StopSendImage();
        }

        /// <summary>
        /// Repeated notifications with the same value are dropped; otherwise the value is recorded
        /// and logged.
        /// </summary>
        private void OnFocusChanged(bool isFocus)
        {
            if (preIsFocus == isFocus)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController::OnFocusChanged] focus doesn't change, return");
                return;
            }
            preIsFocus = isFocus;
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController::OnFocusChanged] UseAgora:{0}, isFocus:{1}, isSelfPublishedContentWindow:{2}", UseAgora, isFocus, isSelfPublishedContentWindow));

            if (!IsPublished) return;
        }

        /// <summary>
        /// Restarts sending with the package's encryption flag, only for published windows.
        /// </summary>
        private void ResetCaptureByCaptureType()
        {
            if (!IsPublished) return;
            
            StartSendImage(virtualDesktopData.enableEncryption);
        }

        /// <summary>
        /// Casts statusBar to the virtual desktop status bar controller, so it needs that type;
        /// unpublished windows skip the update.
        /// </summary>
        private void UpdateAgoraToServer()
        {
            if (!IsPublished) return;
            Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController::UpdateAgoraToServer] UseAgora: {0}", UseAgora));
            ((PDSStatusBarForVirtualDesktopController)statusBar).UpdateDataToServer();
        }

        private void OnRemoteDesktopContentWindowClose(CloseRemoteDesktopContentWindowEvent theEvent) {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController::OnRemoteDesktopContentWindowClose]");
            CloseImp();
        }

        /// <summary>
        /// Every window receives this event, and only the one showing the given monitor closes.
        /// </summary>
        private void OnVirtualDesktopContentWindowClose(CloseVirtualDesktopContentWindowEvent theEvent) {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController::OnVirtualDesktopContentWindowClose]");
            if (theEvent.monitorId == monitorId) {
                CloseImp();
            }
        }

        public void SetLoadingBlockerActive(bool inShow, bool inWithLoadingCircle = true)
        {
            uiView.SetBlockerActive(inShow, inWithLoadingCircle);
        }

        /// <summary>
        /// Applies position, rotation and scale from the data, then rebuilds the package from the
        /// generic JSON and closes the window when that fails. Another user's window switches to
        /// receiving mode; for the local user's window the room creator takes the owner path, and a
        /// window the manager does not map to this object becomes a placeholder.
        /// </summary>
        public override void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData]");
            base.SetupPublishedContentWindowData(inData);
            if (inData == null)
            {
                return;
            }

            transform.position = new Vector3(inData.posX, inData.posY, inData.posZ);
            transform.rotation = Quaternion.Euler(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            transform.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

            // Keep conference call state across the data refresh
            bool wasConferenceCall = virtualDesktopData != null && virtualDesktopData.isConferenceCall;
            virtualDesktopData = JsonUtility.FromJson<VirtualDesktopDataPackage>(inData.genericData);
            if (virtualDesktopData == null)
            {
                Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData] SingleFileData not found, close self");
                CloseImp();
                return;
            }
            // Restores the flag captured before parsing onto the new package.
            virtualDesktopData.isConferenceCall = wasConferenceCall;

            if (inData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // Window published by another user
                ((PDSStatusBarForVirtualDesktopView)statusBar.StatusBarView).ShowReceiverRefreshBtn();
                isSupportRefresh = true;
                virtualDesktopMouseControl.enabled = false;
                isSelfPublishedContentWindow = false;
                UseAgora = virtualDesktopData.useAgora;
                Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData] useAgora:{0} isRemoteDesktop:{1}", UseAgora, virtualDesktopData.isRemoteDesktop));
                // The float cast on the width avoids integer division: 1280 by 720 gives 1.777….
                aspectRatioFitter.aspectRatio = (float)virtualDesktopData.textureWidth / virtualDesktopData.textureHeight;
                isUseRemoteDesktop = virtualDesktopData.isRemoteDesktop;
                if (!virtualDesktopData.isRemoteDesktop)
                {
                    StartReceivingImage(virtualDesktopData.textureWidth, virtualDesktopData.textureHeight, inData.guid, myPublishedContentWindowData.guid);
                }
                else
                {
                    string rdcChannelName = RemoteDesktopManager.GetRDCChannelName(virtualDesktopData.rdData.hostUserId, virtualDesktopData.rdData.channelSpId);
                    StartReceivingImage(virtualDesktopData.textureWidth, virtualDesktopData.textureHeight, rdcChannelName, "", true);
                }
                panelText.text = inData.ownerName + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Title_Desktop"), virtualDesktopData.monitorId);
            }
            else
            {
                // The user counts as room owner when the signed-in account is the current room's
                // creator.
                bool isRoomOwner = false;
                if (SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    isRoomOwner = true;
                }
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData] isPublishedByRoomCreator: " + myPublishedContentWindowData.isPublishedByRoomCreator.ToString() + ", IsRoomOwner:" + isRoomOwner.ToString());
                // Both conditions are needed: the window was published by the room creator and the
                // local user is that creator.
                if (myPublishedContentWindowData.isPublishedByRoomCreator && isRoomOwner)
                {
                    InitOpenWhenIsOwner(virtualDesktopData.monitorId);
                    return;
                }
                // Remote desktop windows are excluded because their monitorId stays -1 and never
                // maps to a monitor.
                if (IsPublishWindowUnknown() && !IsRemoteDesktop())
                {
                    Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData] IsPublishWindowUnknown isSelfPublishedContentWindow set false");
                    virtualDesktopMouseControl.enabled = false;
                    isSelfPublishedContentWindow = false;
                    StopReceivingImage();
                    panelText.text = inData.ownerName + string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Title_Desktop"), "UnKnown");
                    return;
                }
            }
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][SetupPublishedContentWindowData] Found SingleFileData, try to load and show it");
        }

        /// <summary>
        /// Pushes this controller's state and the current package JSON into the model; needs Open
        /// or the owner coroutine to have created the model.
        /// </summary>
        public void UpdateContentWindowData()
        {
            if (contentWindowModel != null)
            {
                contentWindowModel.UpdateContentWindowData(this);
                contentWindowModel.SetGenericData(JsonUtility.ToJson(virtualDesktopData));
                return;
            }
            Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][UpdateContentWindowData] contentWindowModel is null");
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, with the fraction dropped by the long cast.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            return (long)(System.DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }

        /// <summary>
        /// Copies the renderer material's main texture into rawImage every frame, so rawImage
        /// follows whatever texture the decoder swaps in; the loop ends one frame after
        /// isReceivingImage is cleared.
        /// </summary>
        private IEnumerator SetImageFromServer()
        {
            while (isReceivingImage)
            {
                rawImage.texture = imageRenderer.syncCameraImageRenderer.material.mainTexture;
                yield return null;
            }
        }

        /// <summary>
        /// The localized text is set even when hiding, so the message is current whenever it is
        /// shown.
        /// </summary>
        public void ShowNumberLimitWarningMsg(bool inShow)
        {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][ShowNumberLimitWarningMsg] inShow : " + inShow.ToString());
            string strMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWin_NumberLimit_Warning_Msg");
            numberLimitWarningMsg.text = strMsg;
            numberLimitWarningMsgGo.SetActive(inShow);
        }

        /// <summary>
        /// Acts only for the window showing the given monitor. The flag is set before joining, so a
        /// repeated event does not join twice.
        /// </summary>
        private void OnSwitchToConCallWindow(PDSSwitchToConCallWindowEvent inEvent) {
            if (inEvent.monitorId != monitorId) {
                return;
            }
            if (virtualDesktopData == null) {
                Debug.LogError("[PDSContentWindowVirtualDesktopMenuController][OnSwitchToConCallWindow] virtualDesktopData is null");
                return;
            }
            if (!virtualDesktopData.isConferenceCall) {
                virtualDesktopData.isConferenceCall = true;
                conCallController.JoinConferenceCall();
            }
        }

        /// <summary>
        /// The status bar check runs first, and when it returns false the base cast does not run.
        /// Stop-sharing telemetry for the public panel is sent only when a published window starts
        /// its first big screen cast.
        /// </summary>
        public override bool CastToScreen(int inScreenIndex = 0, 
            VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, 
            CallbackDefs.StringDelegate inErrCb = null
        )
        {
            Debug.Log("PDSContentWindowVirtualDesktopMenuController::CastToScreen");
            if (!((PDSStatusBarForVirtualDesktopController)statusBar).CastToScreen(inScreenIndex, inCb, inErrCb))
            {
                return false;
            }

            // TMS send stop sharing content event before cast to big screen only - must be guid of file source
            if (IsPublished && !IsCastingToAnyBigScreen())
            {
                string uuid = myPublishedContentWindowData==null?"":myPublishedContentWindowData.guid;
                EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(
                    TelemetryContentCategory.VirtualDesktop,
                    FileType.VirtualDesktop,
                    TelemetrySharingTarget.PublicPanel,
                    uuid
                ));
            }

            return base.CastToScreen(inScreenIndex, inCb, inErrCb);
        }

        public override void UnCastToScreen(int inScreenIndex = 0, 
            VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, 
            CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            // This function may be skipped in base function , use a temp variable to store it
            string uuid = myPublishedContentWindowData==null?"":myPublishedContentWindowData.guid;

            // Telemetry for the big screen target is sent after the base call, whatever its
            // outcome.
            base.UnCastToScreen(inScreenIndex, inCb, inErrCb, inImmediately, inNeedToMoveToHmd);

            // Trigger Telemetry event
            EventBus.TriggerEvent(
                new TelemetryStopSharingContentEvent(
                    TelemetryContentCategory.VirtualDesktop, 
                    FileType.VirtualDesktop, 
                    TelemetrySharingTarget.BigScreen,
                    uuid
                )
            );
        }

        /// <summary>
        /// When remote device is disconnected, show device disconnected dialog
        /// Also disable keyboard button and other button on panel
        /// </summary>
        private void ShowRemoteDeviceDisconnectDialog()
        {
            Debug.Log("PDSContentWindowVirtualDesktopMenuController::ShowRemoteDeviceDisconnectDialog");
            remoteDesktopDisconnectDialog.SetActive(true);
            virtualDesktopKeyboardControl.DisableKeyboardBtn();
            ((PDSStatusBarForVirtualDesktopView)statusBar.StatusBarView).SetAllBtnsDisabled();
        }

        public override void RefreshContentWindow() {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController::RefreshContentWindow]");
            RefreshReceiver();
        }

        /// <summary>
        /// Ignored after destruction, on Windows and macOS standalone players, and on resume; other
        /// platforms, including the editor, run it on pause. It stops any incoming stream, and for
        /// a self-published remote desktop it deletes the published data as ClosePrivateWindow
        /// does, stops the device share, leaves the control channel and shows the disconnect
        /// dialog, without starting the close coroutine.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus) {
            Debug.Log("[PDSContentWindowVirtualDesktopMenuController::OnApplicationPause] pauseStatus:" + pauseStatus.ToString());
            if (IsDestroyed)
            {
                Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnApplicationPause] isDestory return");
                return;
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                
                return;
            }
            if (!pauseStatus)
                return;

            Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnApplicationPause] pause, try to stop receiving");

            // Stop receiving remote image
            if (isReceivingImage)
            {
                StopReceivingImage();
            }

            // Close desktop
            if (isUseRemoteDesktop && isSelfPublishedContentWindow) // Publish window case
            {
                // Same network and service deletion as ClosePrivateWindow; the service callbacks
                // clear IsUnPublishing.
                if (IsPublished)
                {
                    VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());
                    IsUnPublishing = true;
                    VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                    helper.DeleteContentWindowDataRequest(MyPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed, true);
                }
                if (RemoteDesktopManager.instance == null)
                {
                    Debug.Log("[PDSContentWindowVirtualDesktopMenuController][OnApplicationPause] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                RemoteDesktopManager.instance.SendStopShareToDevice(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId);
                RemoteDesktopManager.instance.LeaveControlChannel(virtualDesktopData.rdData.rdId, virtualDesktopData.rdData.screenId);
                ShowRemoteDeviceDisconnectDialog();
            }
        }
    }
}
