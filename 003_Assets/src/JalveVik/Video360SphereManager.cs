using System;
using UnityEngine;
using CommonComponent;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Movie;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PrivateTalk;
using RenderHeads.Media.AVProVideo;

namespace JalveVik
{
    /// <summary>
    /// Shows a movie window's video on the 360 sphere around the user, with its control panel.
    /// </summary>
    public class Video360SphereManager : MonoBehaviour
    {
        /// <summary>
        /// Single instance: Awake destroys any second copy.
        /// </summary>
        public static Video360SphereManager Instance { get; private set; }

        [SerializeField]
        private GameObject sphereObj;
        [SerializeField]
        private Control360PanelController controlPanel;

        private ApplyToMesh sphereApplyToMesh;
        private MediaPlayer mediaPlayer;
        private bool isShow = false;
        private bool isPublishShow = false;
        private bool isOwnedByMe = false;
        private bool isControlBarInited = false;
        private string ownerName = "";

        public bool IsShow { get { return isShow; } }
        public bool IsPublishShow { get { return isPublishShow; } }
        public bool IsOwnedByMe { get { return isOwnedByMe; } }
        public string OwnerName { get { return ownerName; } }
        public Control360PanelView ControlView { get { return controlPanel != null ? controlPanel.View : null; } }

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Debug.LogWarning("[Video360SphereManager::Awake] another instance exists, destroy self");
                Destroy(gameObject);
                return;
            }
            Instance = this;
            if (sphereObj != null)
            {
                sphereApplyToMesh = sphereObj.GetComponent<ApplyToMesh>();
                // The sphere and the panel start hidden until Show is called.
                sphereObj.SetActive(false);
            }
            if (controlPanel != null)
            {
                controlPanel.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            // Cleared only by its owner, so a destroyed duplicate does not unset the live
            // instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void InitSphere(Transform parent)
        {
            Debug.Log("[Video360SphereManager::InitSphere]");
            if (parent != null)
            {
                // worldPositionStays is false, so the local transform is kept relative to the new
                // parent.
                transform.SetParent(parent, false);
            }
            // Covers the case where Awake found no sphere component.
            if (sphereObj != null && sphereApplyToMesh == null)
            {
                sphereApplyToMesh = sphereObj.GetComponent<ApplyToMesh>();
            }
        }

        public void UnInitSphere()
        {
            Debug.Log("[Video360SphereManager::UnInitSphere]");
            // Hides first, so the teleport unlock and the exit event are sent before the player is
            // detached.
            if (isShow)
            {
                Hide();
            }
            UnInitMediaPlayerAndControlBar();
            isPublishShow = false;
            isOwnedByMe = false;
            ownerName = "";
        }

        public void SetAVProMediaPlayer(MediaPlayer player, bool isPublished)
        {
            // isPublished is only logged here.
            Debug.Log($"[Video360SphereManager::SetAVProMediaPlayer] isPublished:{isPublished}");
            mediaPlayer = player;
            if (sphereApplyToMesh != null)
            {
                sphereApplyToMesh.Player = player;
            }
        }

        public void Init360ControlBar(PDSStatusBarForMovWindowController statusBarMovCtrl, string title, MovieTexture texture, double duration, int volume, bool isMute, bool isPublished)
        {
            Debug.Log($"[Video360SphereManager::Init360ControlBar] title:{title}, isPublished:{isPublished}");
            if (controlPanel == null)
            {
                Debug.LogError("[Video360SphereManager::Init360ControlBar] controlPanel is null");
                return;
            }
            // opened by self when not shown from someone else's published window
            if (!isPublished)
            {
                isOwnedByMe = true;
            }
            // The duration is narrowed from double to float.
            controlPanel.SetMovieCore(statusBarMovCtrl, texture, (float)duration);
            controlPanel.InitTitle(title);
            controlPanel.InitVolumeUI(volume, isMute);
            // This flag gates the panel's UnInit, Hide, SetPlayMode and DisableControls calls.
            isControlBarInited = true;
        }

        public void UnInitMediaPlayerAndControlBar()
        {
            Debug.Log("[Video360SphereManager::UnInitMediaPlayerAndControlBar]");
            if (controlPanel != null && isControlBarInited)
            {
                controlPanel.UnInit();
            }
            isControlBarInited = false;
            if (sphereApplyToMesh != null)
            {
                sphereApplyToMesh.Player = null;
            }
            mediaPlayer = null;
        }

        public void Show(Action<bool> onShowCallback, bool isShowByPublish = false)
        {
            Debug.Log($"[Video360SphereManager::Show] isShowByPublish:{isShowByPublish}");
            // During a private talk the user must confirm first. OK shows the sphere and reports
            // true; Cancel reports false without showing it.
            if (VRMeetingPrivateTalkManager.instance != null && VRMeetingPrivateTalkManager.instance.IsPrivateTalking())
            {
                VRMeetingDialogManager.instance.OpenDialog(VRMeetingDialogManager.DialogIdStopPrivateTalkWhenEnter360Mode,
                    VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
                    "STRING_MessageMenu_Title_360VideoSharing", "STRING_MessageMenu_Message_360VideoSharing",
                    "STRING_MessageMenu_Btn_OK", "STRING_MessageMenu_Btn_Cancel",
                    () =>
                    {
                        ShowSphere(isShowByPublish);
                        onShowCallback?.Invoke(true);
                    },
                    () =>
                    {
                        onShowCallback?.Invoke(false);
                    });
                return;
            }
            ShowSphere(isShowByPublish);
            onShowCallback?.Invoke(true);
        }

        private void ShowSphere(bool isShowByPublish)
        {
            // Set even when the sphere is already shown. Only SetIsPublishShow or UnInitSphere
            // clears it.
            if (isShowByPublish)
            {
                isPublishShow = true;
            }
            // An already shown sphere sends no second lock or enter event.
            if (isShow)
            {
                return;
            }
            isShow = true;
            if (sphereObj != null)
            {
                sphereObj.SetActive(true);
            }
            if (controlPanel != null)
            {
                controlPanel.gameObject.SetActive(true);
            }
            SetMyIsPlaying360Video(true);
            // Teleport stays locked under the key "360VideoSphere" until Hide releases it with the
            // same key.
            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(true, "360VideoSphere"));
            EventBus.TriggerEvent(new Enter360VideoEvent());
        }

        public void Hide()
        {
            Debug.Log($"[Video360SphereManager::Hide] isShow:{isShow}");
            if (!isShow)
            {
                return;
            }
            isShow = false;
            if (controlPanel != null)
            {
                // The panel's own Hide is called only when the control bar was initialized.
                if (isControlBarInited)
                {
                    controlPanel.Hide();
                }
                controlPanel.gameObject.SetActive(false);
            }
            if (sphereObj != null)
            {
                sphereObj.SetActive(false);
            }
            SetMyIsPlaying360Video(false);
            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(false, "360VideoSphere"));
            EventBus.TriggerEvent(new Exit360VideoEvent());
        }

        private void SetMyIsPlaying360Video(bool isPlaying)
        {
            // Player info is sent to the network only when the data manager's setter returns true.
            if (VRMeetingDataManager.instance == null || !VRMeetingDataManager.instance.UsersData.SetMyIsPlaying360Video(isPlaying))
            {
                return;
            }
            if (VRMeetingMultiplayerManager.instance != null && NetworkManager.instance != null)
            {
                PlayerInfo myInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
                NetworkManager.instance.SetPlayerInfo(myInfo);
            }
        }

        public void SetIsPublishShow(bool isPublishShow)
        {
            Debug.Log($"[Video360SphereManager::SetIsPublishShow] {isPublishShow}");
            this.isPublishShow = isPublishShow;
        }

        public void SetOwnerIsMeFlag(bool isOwnedByMe)
        {
            this.isOwnedByMe = isOwnedByMe;
        }

        public void SetOwnerName(string ownerName)
        {
            // A null name becomes empty.
            this.ownerName = ownerName ?? "";
            if (ControlView != null)
            {
                ControlView.SetOwnerName(this.ownerName);
            }
        }

        public void SetPublishBtnStatus(bool isPublished)
        {
            if (controlPanel != null)
            {
                controlPanel.SetUIStatus(isPublished, isOwnedByMe);
            }
        }

        public void SetOverLimit(bool isOverLimit)
        {
            if (controlPanel != null)
            {
                controlPanel.SetOverLimit(isOverLimit);
            }
        }

        public void SetPlayMode(Control360PanelController.PlayMode mode)
        {
            if (controlPanel != null && isControlBarInited)
            {
                controlPanel.SetPlayMode(mode);
            }
        }

        public Control360PanelController.PlayMode GetPlayMode()
        {
            // Without a panel this falls back to Normal mode and unit scale.
            return controlPanel != null ? controlPanel.GetPlayMode() : Control360PanelController.PlayMode.Normal;
        }

        public Vector3 GetOriPanelScale()
        {
            return controlPanel != null ? controlPanel.GetOriPanelScale() : Vector3.one;
        }

        public void SetDuration(double duration)
        {
            if (ControlView != null)
            {
                ControlView.SetDuration((float)duration);
            }
        }

        public void DisableControls(bool isDisable)
        {
            if (controlPanel != null && isControlBarInited)
            {
                controlPanel.DisableControls(isDisable);
            }
        }

        public void ShowPlayPauseNotify(bool isPlay)
        {
            if (ControlView != null)
            {
                ControlView.ShowPlayPauseNotify(isPlay);
            }
        }

        public void ShowErrorMsg(string title, string msg)
        {
            if (controlPanel != null)
            {
                controlPanel.ShowErrorMsg(title, msg);
            }
        }

        public void HideErrorMsg()
        {
            if (controlPanel != null)
            {
                controlPanel.HideErrorMsg();
            }
        }
    }
}
