/*
 * Shows one agenda room as a selectable row and reports its data when the row is clicked or
 * toggled. SetRoomItemInfo copies an AgendaRoomInfo into fields and pushes them to the
 * ViewerAgendaRoomItemView supplied by SetMenuView, so without a view only the fields change. When
 * a non-Home room needs a custom scene that is not yet downloaded, it asks
 * VRMeetingScenesAssetBundleManager to fetch it. Update then polls the manager, and
 * AssetBundleAgendaProgressEvent pushes progress into the view's download panel until the scene is
 * present. Clicks and toggle changes both send the same six values through callback.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.sceneAssetBundle;
using VRMeeting.Events.UI;
using UnityEngine.UI;

namespace VRMeeting.NoneVR
{
    public class ViewerAgendaRoomItemController : MenuController
    {
        /// <summary>
        /// Set by SetMenuView; every view call below checks it for null and only logs when it is
        /// missing.
        /// </summary>
        private ViewerAgendaRoomItemView roomItemView;
        [SerializeField] private Toggle itemToggle;
        
        /// <summary>
        /// 日程列表是否已开启详细信息模式(一行三行之分) 这里指的是详细信息模式
        /// </summary>
        private bool isDetailMode;
        
        // Room related data
        private string roomDate;
        private long roomStartTime;
        private string roomId;
        private string roomTitle;
        private string roomHostCode;
        private string roomGuestCode;
        private string roomToken; // Used to enter the room when the agenda is recurrent
        private int dayOffset;
        private string customScene;
        private AgendaRoomStatus roomStatus;
        private bool isRecurrent;
        private bool isHost;

        /// <summary>
        /// The setter changes the toggle without raising callback: the listener is removed, the
        /// value set, then re-added. Nothing happens when the value is unchanged or the toggle is
        /// not interactable, so code cannot switch a Home room's row.
        /// </summary>
        public bool IsToggleOn
        {
            get => itemToggle.isOn;
            set
            {
                if (itemToggle.isOn != value && IsInteractable)
                {
                    StopListenToggleEvent();
                    itemToggle.isOn = value;
                    ListenToggleEvent();
                }
            }
        }
        
        public bool IsInteractable
        {
            get => itemToggle.interactable;
            set
            {
                if (itemToggle.interactable != value)
                {
                    itemToggle.interactable = value;
                }
            }
        }
        
        // Getter
        public string RoomDate => roomDate;
        public long RoomStartTime => roomStartTime;
        public string RoomId => roomId;
        public string RoomTitle => roomTitle;
        public string RoomHostCode => roomHostCode;
        public string RoomGuestCode => roomGuestCode;
        public string RoomToken => roomToken;
        public int DayOffset => dayOffset;
        public string CustomScene => customScene;
        /// <summary>
        /// Assigning changes only the stored value; interactability, the in-meeting icon and the
        /// download check are refreshed only by SetRoomItemInfo and SetRoomDisplayMode.
        /// </summary>
        public AgendaRoomStatus RoomStatus
        {
            get => roomStatus;
            set { roomStatus = value; }
        }
        public bool IsRecurrent => isRecurrent;
        public bool IsHost => isHost;
        
        /// <summary>
        /// Receives room id, host or guest code (see IsDisplayHostInfo), start time, title, token
        /// (empty for non-recurrent rooms) and custom scene, in that order.
        /// </summary>
        public Action<string, string, long, string, string, string> callback;
        public Action<string> delayDownloadCb;
        
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            this.roomItemView = view as ViewerAgendaRoomItemView;
            ListenToggleEvent();
        }
        
        void OnEnable()
        {
            // Redraws the row text from the stored fields on each enable; the subscription pairs
            // with the removal in OnDisable, so a disabled row gets no progress events.
            OnLanguageChange();
            EventBus.StartListeningEvent<AssetBundleAgendaProgressEvent>(OnAssetBundleAgendaProgressEvent);
        }
        
        void OnDisable()
        {
            EventBus.StopListeningEvent<AssetBundleAgendaProgressEvent>(OnAssetBundleAgendaProgressEvent);
        }

        #region Interface
        public void SetRoomItemInfo(AgendaRoomInfo info)
        {
            roomId = info.roomId;
            roomDate = info.date;
            roomTitle = info.title;
            roomStartTime = info.startTime;
            roomHostCode = info.hostCode;
            roomGuestCode = info.guestCode;
            roomToken = info.token;
            dayOffset = info.dayOffset;
            roomStatus = info.agendaRoomStatus;
            isRecurrent = info.isRecurrent;
            isHost = info.isHost;
            customScene = info.customScene;

            // Home rooms are listed but cannot be selected, and this also blocks IsToggleOn from
            // changing them.
            IsInteractable = roomStatus != AgendaRoomStatus.Home;
            
            if (roomItemView != null)
            {
                roomItemView.UpdateInfo(roomDate, roomTitle, roomId, roomHostCode, roomGuestCode);
                roomItemView.SetRecurrentIconVisible(isRecurrent);
                // The view starts in non-detail mode with host info hidden, whatever isDetailMode
                // holds; SetRoomDisplayMode switches it.
                roomItemView.SetDisplayMode(false, false);
                roomItemView.SetInMeetingIconVisible(roomStatus == AgendaRoomStatus.InProgress);

                // A download starts only for a non-Home room with a non-empty scene name that the
                // manager reports missing; isNeedDownloadScene then lets HandleSceneDownload poll
                // until the scene arrives.
                if (roomStatus != AgendaRoomStatus.Home && customScene != "" && !VRMeetingScenesAssetBundleManager.Instance.CheckSceneAssetbundleDownloaded(customScene))
                {
                    SetSceneDownloadPanelActive(true);
                    isNeedDownloadScene = true;
                    
                    Debug.Log($"[ViewerAgendaRoomItemController::SetRoomItemInfo] Scene not ready, trigger scene download behaviour. scene:{customScene}");
                    VRMeetingScenesAssetBundleManager.Instance.CheckToDownloadSceneAsset(customScene, -1);
                }
                else
                {
                    isNeedDownloadScene = false;
                    SetSceneDownloadPanelActive(false);
                }
            }
            else
            {
                Debug.LogError("[ViewerAgendaRoomController::SetRoomItemInfo] Can't find view.");
            }
        }
        
        /// <summary>
        /// Detail mode shows host info only when IsDisplayHostInfo is true and hides the in-meeting
        /// icon, so an InProgress room shows the icon in compact mode but not in detail mode.
        /// </summary>
        public void SetRoomDisplayMode(bool isDetailMode)
        {
            this.isDetailMode = isDetailMode;
            if (roomItemView != null)
            {
                roomItemView.SetDisplayMode(isDetailMode, IsDisplayHostInfo());
                roomItemView.SetInMeetingIconVisible(roomStatus == AgendaRoomStatus.InProgress && !isDetailMode);
            }
            else
            {
                Debug.LogError("[ViewerAgendaRoomController::SetRoomItemInfo] Can't find view.");
            }
        }

        public void OnItemClick()
        {
            Debug.Log($"[ViewerAgendaRoomController::OnItemClick] roomId:{SyncStringUtils.GetHideString(roomId, 3)}");
            // A host in VR mode gets the host code, everyone else the guest code, and the token is
            // sent only for recurrent rooms.
            callback?.Invoke(roomId, IsDisplayHostInfo() ? roomHostCode : roomGuestCode, roomStartTime, roomTitle, isRecurrent ? roomToken : "", customScene);
        }

        private void ListenToggleEvent()
        {
            itemToggle.onValueChanged.AddListener((_) => { OnToggleValueChanged(itemToggle); });
        }

        private void StopListenToggleEvent()
        {
            itemToggle.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Fires for both switching on and off, and the callback arguments do not say which
        /// happened.
        /// </summary>
        private void OnToggleValueChanged(Toggle changeToggle)
        {
            Debug.Log($"[ViewerAgendaRoomController::OnToggleValueChanged] roomId:{SyncStringUtils.GetHideString(roomId, 3)}, {changeToggle.isOn}");
            callback?.Invoke(roomId, IsDisplayHostInfo() ? roomHostCode : roomGuestCode, roomStartTime, roomTitle, isRecurrent ? roomToken : "", customScene);
        }

        /// <summary>
        /// In non-VR mode host info is never shown, even to the host; otherwise it follows isHost.
        /// </summary>
        private bool IsDisplayHostInfo()
        {
            bool returnBool = false;
            if (!VRSystem.instance.IsNonVRMode)
            {
                returnBool = isHost;
            }
            
            return returnBool;
        }

        public void OnLanguageChange()
        {
            if (roomItemView != null)
            {
                roomItemView.UpdateInfo(roomDate, roomTitle, roomId, roomHostCode, roomGuestCode);
                roomItemView.OnLanguageChange();
            }
            else
            {
                Debug.LogWarning("[ViewerAgendaRoomController::OnLanguageChange] Can't find view.");
            }
        }
        
        public void SetSceneDownloadPanelActive(bool value)
        {
            if (roomItemView != null)
            {
                roomItemView.SetSceneDownloadPanelActive(value);
            }
        }
        
        public void SetWaitingSceneDownloadPanelActive(bool value)
        {
            if (roomItemView != null)
            {
                roomItemView.SetWaitingDownloadVisible(value);
            }
        }
        #endregion

        #region Scene download
        /// <summary>
        /// Hands the scene name to the owner of delayDownloadCb; this method leaves the row's own
        /// download state unchanged.
        /// </summary>
        public void OnDelaySceneDownloadButtonClick()
        {
            delayDownloadCb?.Invoke(customScene);
        }

        #region Event
        private void OnAssetBundleAgendaProgressEvent(AssetBundleAgendaProgressEvent theEvent)
        {
            if (roomItemView == null)
            {
                Debug.LogError("[ViewerAgendaRoomController::OnAssetBundleAgendaProgressEvent] Can't find view.");
                return;
            }
            
            // Progress is applied only for this row's scene and only while its panel is showing; a
            // value of 1 or more is clamped to 1 and hides the panel.
            if (customScene == theEvent.Scene && roomItemView.IsDownloadPanelVisible)
            {
                if (theEvent.Progress >= 1f)
                {
                    roomItemView.SetSceneDownloadProgress(1f);
                    roomItemView.SetSceneDownloadPanelActive(false);
                }
                else
                {
                    roomItemView.SetSceneDownloadPanelActive(true);
                    roomItemView.SetSceneDownloadProgress(theEvent.Progress);
                }
            }
        }
        #endregion
        
        private bool isNeedDownloadScene = false;
        private float lastCheckDownloadSceneTime = 0;
        private const float checkDownloadScenePeriod = 0.02f;
        /// <summary>
        /// Polls the manager while isNeedDownloadScene is set. With a period of 0.02, a check at
        /// Time.time 5.00 blocks further checks until Time.time passes 5.02, which is about every
        /// other frame at 60 frames per second. Once the scene is reported downloaded, the panel is
        /// hidden and polling stops.
        /// </summary>
        private void HandleSceneDownload()
        {
            // No scene
            if (string.IsNullOrEmpty(customScene))
                return;
            
            // No scene downloading process if room is home
            if (roomStatus == AgendaRoomStatus.Home)
                return;

            if (isNeedDownloadScene && Time.time > lastCheckDownloadSceneTime + checkDownloadScenePeriod)
            {
                lastCheckDownloadSceneTime = Time.time;
                if (VRMeetingScenesAssetBundleManager.Instance.CheckSceneAssetbundleDownloaded(customScene))
                {
                    roomItemView.SetSceneDownloadProgress(1f);
                    roomItemView.SetSceneDownloadPanelActive(false);
                    isNeedDownloadScene = false;
                }
                else
                {
                    // Unlike the event handler, this branch shows the panel even if it was hidden,
                    // so the manager's progress wins on each poll.
                    float progress = VRMeetingScenesAssetBundleManager.Instance.GetSceneDownloadProgress(customScene);
                    roomItemView.SetSceneDownloadPanelActive(true);
                    roomItemView.SetSceneDownloadProgress(progress);
                }
            }
        }
        #endregion

        private void Update()
        {
            HandleSceneDownload();
        }
    } 
}
