/*
 * Shows a floating window that mirrors a parent PDS window. SetParentUi stores the parent,
 * switches on the parent's mirror camera, gives that camera a render texture if it has none, and
 * shows that texture and the parent's title. Camera access goes through parentUi, so SetParentUi
 * must run before the mirror can display anything. While enabled, the window listens on the
 * EventBus: a close-child request for its parent or an accepted control request for the parent's
 * published window closes it, and a web page title change for the parent's GameObject updates its
 * title. Close resets the parent's status bar button and raises PDSCloseMirrorWindowForPdfEvent
 * carrying this controller.
 */
using UnityEngine;

using VRMeeting.Multiplayer;
using VRMeeting.Data;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.FloatingUi;
using CommonComponent;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiMirrorWindowController : PDSFloatingUiBaseController
    {
        [SerializeField]
        private PDSFloatingUiMirrorWindowView uiView;
        /// <summary>
        /// Camera owned by the parent UI; filled in by SetParentUi and read there for its target
        /// texture.
        /// </summary>
        private Camera mirrorCamera;

        /// <summary>
        /// Window being mirrored; null until SetParentUi. The camera helpers and the event filters
        /// below read it.
        /// </summary>
        protected PDSUiStackObj parentUi;

        /// <summary>
        /// Subscriptions are paired with those in OnDisable, so a disabled window receives no
        /// close, control or title events.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();
            EventBus.StartListeningEvent<PDSCloseChildMirrorWindowEvent>(OnPDSCloseChildMirrorWindowEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAcceptRequestControlContentWindowEvent>(OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent);
            EventBus.StartListeningEvent<PDSWebPageTitleChangeInformMirrorEvent>(OnPDSWebPageTitleChangeInformMirrorEvent);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<PDSCloseChildMirrorWindowEvent>(OnPDSCloseChildMirrorWindowEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAcceptRequestControlContentWindowEvent>(OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent);
            EventBus.StopListeningEvent<PDSWebPageTitleChangeInformMirrorEvent>(OnPDSWebPageTitleChangeInformMirrorEvent);
        }

        public virtual void SetParentUi(PDSUiStackObj inUi)
        {
            Debug.Log("[PDSFloatingUiMirrorWindowController][SetParentUi][Enter]");

            // Stored first because SetMirrorCamraActive and GetMirrorCamera route through
            // parentUi; with a null inUi they do nothing and return null, so mirrorCamera stays
            // null.
            parentUi = inUi;

            Debug.Log("[PDSFloatingUiMirrorWindowController][SetParentUi] Try to get mirror cam");

            // Enable mirror camera and get it
            SetMirrorCamraActive(true);

            mirrorCamera = GetMirrorCamera();

            if (null != mirrorCamera)
            {
                // Create RenderTexture for mirror camera
                if (null == mirrorCamera.targetTexture)
                {
                    mirrorCamera.targetTexture = uiView.CreateRenderTexture();
                }

                if (null != mirrorCamera.targetTexture)
                {
                    // Mip maps are turned off on whichever texture the camera ends up with,
                    // whether created here or reused.
                    mirrorCamera.targetTexture.useMipMap = false;

                    Debug.Log("[PDSFloatingUiMirrorWindowController][SetParentUi] Mirror cam target tex w : " + mirrorCamera.targetTexture.width.ToString() + ", h : " + mirrorCamera.targetTexture.height.ToString());

                    // Set RawImage display texture
                    uiView.SetDisplayTexture(mirrorCamera.targetTexture);
                }
                else
                {
                    Debug.LogError("[PDSFloatingUiMirrorWindowController][SetParentUi] CreateRenderTexture for mirror camera failed");
                }
            }
            else
            {
                Debug.LogError("[PDSFloatingUiMirrorWindowController][SetParentUi] mirrorCamera is null, please set it");
            }

            // Starts with the parent's current status bar title; later changes arrive through
            // OnPDSWebPageTitleChangeInformMirrorEvent.
            uiView.SetTitleText(inUi.StatusBar.StatusBarView.GetTitleText());

            Debug.Log("[PDSFloatingUiMirrorWindowController][SetParentUi][Leave]");
        }

        public virtual PDSUiStackObj GetParentUi()
        {
            return parentUi;
        }

        /// <summary>
        /// Both camera helpers have no effect, and the getter returns null, until a parent is set.
        /// </summary>
        public virtual void SetMirrorCamraActive(bool inActive)
        {
            if (null != parentUi)
            {
                parentUi.SetMirrorCameraActive(inActive);
            }
        }

        public virtual Camera GetMirrorCamera()
        {
            if (null != parentUi)
            {
                return parentUi.GetMirrorCamera();
            }
            return null;
        }

        /// <summary>
        /// Raises the UI click event for sound before closing; the event handlers below also close
        /// through this method, so they raise the same click event.
        /// </summary>
        public virtual void OnCloseBtnClick()
        {
            // For SFX
            EventBus.TriggerEvent<VRMeeting.Events.UI.ClickEvent>(new VRMeeting.Events.UI.ClickEvent());

            Close();
        }

        /// <summary>
        /// Does not call base.Close; the close consists of returning the status bar to its
        /// open-mirror button and raising PDSCloseMirrorWindowForPdfEvent with this controller for
        /// its listeners.
        /// </summary>
        public override void Close()
        {
            Debug.Log("[PDSFloatingUiMirrorWindowController][Close]");

            if (null != parentUi.StatusBar && null != parentUi.StatusBar.StatusBarView)
            {
                parentUi.StatusBar.StatusBarView.SwitchToOpenMirrowWindowBtn();
            }

            EventBus.TriggerEvent<PDSCloseMirrorWindowForPdfEvent>(new PDSCloseMirrorWindowForPdfEvent(this));
        }

        /// <summary>
        /// Acts only when the event's parent is the same Unity object as this window's parent,
        /// compared by GetInstanceID; a mirror window with a different parent ignores the event.
        /// </summary>
        private void OnPDSCloseChildMirrorWindowEvent(PDSCloseChildMirrorWindowEvent inEvent)
        {
            if (null == inEvent.parentUi)
            {
                Debug.LogError("[PDSFloatingUiMirrorWindowController][OnPDSCloseChildMirrorWindowEvent] parent ui is null");
                return;
            }

            if (null == parentUi)
            {
                Debug.LogError("[PDSFloatingUiMirrorWindowController][OnPDSCloseChildMirrorWindowEvent] self parent ui is null");
                return;
            }

            if (inEvent.parentUi.GetInstanceID() != parentUi.GetInstanceID())
            {
                Debug.LogError("[PDSFloatingUiMirrorWindowController][OnPDSCloseChildMirrorWindowEvent] not self parent ui");
                return;
            }

            OnCloseBtnClick();
        }

        /// <summary>
        /// Closes the mirror only when the accepted control request's guid equals the guid in the
        /// parent's published content window data; other guids leave it open.
        /// </summary>
        private void OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent(VRMeetingMultiplayerAcceptRequestControlContentWindowEvent inEvent)
        {
            Debug.Log("[PDSFloatingUiMirrorWindowController][OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent][Enter]");

            if (null == parentUi)
            {
                Debug.LogError("[PDSFloatingUiMirrorWindowController][OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent] self parent ui is null");
                return;
            }

            if (parentUi.MyPublishedContentWindowData.guid == inEvent.guid)
            {
                Debug.Log("[PDSFloatingUiMirrorWindowController][OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent] Got parent content window control, need to close mirror window, parent window guid : " + inEvent.guid);
                OnCloseBtnClick();
            }

            Debug.Log("[PDSFloatingUiMirrorWindowController][OnVRMeetingMultiplayerAcceptRequestControlContentWindowEvent][Leave]");
        }

        private void OnPDSWebPageTitleChangeInformMirrorEvent(PDSWebPageTitleChangeInformMirrorEvent inEvent)
        {
            Debug.Log("[PDSFloatingUiMirrorWindowController][OnPDSWebPageTitleChangeInformMirrorEvent][Enter] title : " + inEvent.title);

            // Matches on the parent GameObject's instance ID, the same value GetParentWindowGoId
            // returns.
            if (inEvent.windowGoId == parentUi.gameObject.GetInstanceID())
            {
                uiView.SetTitleText(inEvent.title);
            }

            Debug.Log("[PDSFloatingUiMirrorWindowController][OnPDSWebPageTitleChangeInformMirrorEvent][Leave]");
        }

        /// <summary>
        /// Returns the parent GameObject's instance ID for matching against events, or 0 when no
        /// parent is set.
        /// </summary>
        public int GetParentWindowGoId()
        {
            Debug.Log("[PDSFloatingUiMirrorWindowController][GetParentWindowGoId][Enter]");

            if (null != parentUi)
            {
                Debug.Log("[PDSFloatingUiMirrorWindowController][GetParentWindowGoId][Leave]");
                return parentUi.gameObject.GetInstanceID();
            }

            Debug.Log("[PDSFloatingUiMirrorWindowController][GetParentWindowGoId][Leave] No parent window");

            return 0;
        }
    }
}
