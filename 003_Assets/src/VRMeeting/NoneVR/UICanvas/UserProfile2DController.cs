/*
 * Drives one participant's avatar tile in the 2D viewer. SetMenuView binds the UserProfile2DView
 * and resets hover state and timestamps. SetId followed by LoadUserInfo then fills the tile from
 * the online user record. While enabled, the tile listens on the EventBus and updates its
 * speaking, mute and recording icons, but only for events whose player id equals userId. Hovering
 * shows the action menu, and that menu's private-talk and pin buttons are turned back into
 * EventBus events. Most public setters write straight to userProfile2DView, so they need
 * SetMenuView to have run first.
 */
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Events.VoiceChat;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.ViewerModeUi;

using Object = UnityEngine.Object;
using CommonComponent;

namespace VRMeeting.NoneVR.UICanvas
{
    public class UserProfile2DController : MenuController
    {
        /// <summary>
        /// Grace period in seconds before the speaking indicator is cleared after a stop event, so
        /// short pauses in speech do not make it flicker.
        /// </summary>
        private readonly float DELAY_NOTIFY_TIME = 1f;

        [SerializeField] private Texture2D defaultAvatarIcon;
        /// <summary>
        /// Optional; every use is null-checked, so a tile without an action menu still works, just
        /// without hover actions.
        /// </summary>
        [SerializeField] private ViewerUserActionMenuController actionMenuController;

        public string UserId => userId;
        /// <summary>
        /// Empty string until LoadUserInfo has found the user, so callers such as
        /// OnProfilePointerClick never receive null.
        /// </summary>
        public string UserName => user == null || user.Profile == null ? "" : user.Profile.Name;
        public float BaseUpdateTime { get { return baseUpdateTime; } set { baseUpdateTime = value; } }
        public float LastUpdateTime => lastUpdateTime;
        /// <summary>
        /// Time.time at the moment SetUserPinnedMode(true) ran, or 0 while unpinned; callers can
        /// compare it across tiles to order pins.
        /// </summary>
        public float LastPinnedTime => lastPinnedTime;

        /// <summary>
        /// Seconds elapsed since lastStartSpeakingTime, or 0 while that stamp is zero or negative.
        /// </summary>
        public float LastSpeakingDuration
        {
            get
            {
                if (lastStartSpeakingTime <= 0) return 0;
                return Time.time - lastStartSpeakingTime;
            }
        }

        public int SpawnIndex { get { return spawnIndex; } set { spawnIndex = value; } }
        public bool IsPresenter { get { return isPresenter; } }
        public bool IsModelOwner { get { return isModelOwner; } }
        public bool IsCloseLeftEdge { set { isCloseLeftEdge = value; } }

        private string userId;
        private UserProfile2DView userProfile2DView;
        private User user;


        private bool isProfileHovering = false;

        public System.Action<UserProfile2DController> speakingCallback;
        public System.Action<bool> iconHoverCallback;
        public System.Action<UserProfile2DController, int> userSnapshotLoadDefaultRequestCallback;

        private float baseUpdateTime = 0;
        private float lastUpdateTime = 0;
        private float lastPinnedTime = 0;
        private float lastStartSpeakingTime = 0;

        private int spawnIndex = 0;

        private float delayNotifySpeakingEndTimer = 0f;
        private bool isPresenter = false;
        private bool isModelOwner = false;
        private bool isCloseLeftEdge = false;

        /// <summary>
        /// Besides storing the view, this hooks the action menu buttons to this tile and forces the
        /// not-hovered state, which hides the name and the menu. It also zeroes all timing fields,
        /// so a tile rebound to a new view starts with no pending speaking-end countdown.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            userProfile2DView = view as UserProfile2DView;
            if (actionMenuController != null)
            {
                actionMenuController.privateTalkButtonClickCb = OnPrivateTalkButtonClick;
                actionMenuController.pinButtonClickCb = OnPinButtonClick;
            }
            isProfileHovering = false;
            UpdateProfileNameVisible();
            UpdateProfileActionMenuVisible();

            baseUpdateTime = 0f;
            lastUpdateTime = 0f;
            lastPinnedTime = 0f;
            lastStartSpeakingTime = 0f;
            delayNotifySpeakingEndTimer = 0f;
        }

        protected override void CreateMenuModel()
        {
        }

        public void SetId(string userId)
        {
            this.userId = userId;
        }

        public string GetId()
        {
            return userId;
        }

        /// <summary>
        /// Needs userId set through SetId first. If the user is not online, it logs and returns,
        /// leaving the view and the action menu unchanged. The GameObject is renamed to
        /// "ViewerUser_" plus the profile name, so tiles can be told apart in the hierarchy.
        /// </summary>
        public void LoadUserInfo()
        {
            user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);

            if (user == null)
            {
                Debug.LogError("[UserProfile2DController] Can't find target user. id" + userId);
                return;
            }

            userProfile2DView.name = "ViewerUser_" + user.Profile.Name;
            userProfile2DView.SetName(user.Profile.Name);
            userProfile2DView.SetupAvatarTexture(user, defaultAvatarIcon);

            if (actionMenuController != null)
                actionMenuController.SetUserInfo(userId, user.Profile.Name, GetProfileSnapshotMaterial());
        }

        public void SetPresenter(bool value)
        {
            isPresenter = value;
            userProfile2DView.SetPresenterIconVisible(isPresenter);
        }

        public void SetModelOwner(bool value)
        {
            isModelOwner = value;
            userProfile2DView.SetModelOwnerVisible(isModelOwner);
        }

        public void InitializeMuteStatue()
        {
            bool muteStatue = VRMeetingVoiceChatManager.instance.IsRemotePlayerMute(userId);
            userProfile2DView.SetMuteIconVisible(muteStatue);
        }

        public void SetDefaultSnapshotMaterial(Material mat)
        {
            Debug.Log("[UserProfile2DController::SetDefaultSnapshotMaterial] obj-name:" + userProfile2DView.name);
            userProfile2DView.SetDefaultSnapshot(mat);
        }

        /// <summary>
        /// Public wrapper that destroys the whole GameObject, not just this component.
        /// </summary>
        public void Destroy()
        {
            DestroySelf();
        }

        private void DestroySelf()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Subscriptions are paired one for one with OnDisable, so a disabled tile receives no
        /// updates. Language is refreshed here because a language change made while the tile was
        /// disabled was never delivered.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent>(
                OnOtherPlayerMuteStatusChanged);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUseRecordingChangeEvent>(
                OnOtherPlayerRecordingStatusChanged);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            userProfile2DView.ChangeLanguage();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent>(
                OnOtherPlayerMuteStatusChanged);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUseRecordingChangeEvent>(
                OnOtherPlayerRecordingStatusChanged);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// Counts down the grace period armed by OnOtherPlayerStoppedSpeaking. For example, with a
        /// stop event followed 0.4 s later by a start event, the timer is reset to 0 before it
        /// expires and the indicator never turns off.
        /// </summary>
        private void Update()
        {
            if (delayNotifySpeakingEndTimer > 0)
            {
                delayNotifySpeakingEndTimer -= Time.deltaTime;
                if (delayNotifySpeakingEndTimer <= 0)
                {
                    delayNotifySpeakingEndTimer = 0;
                    userProfile2DView.SetSpeaking(false);
                }
            }
        }

        private void OnOtherPlayerMuteStatusChanged(VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent theEvent)
        {
            if (userId == theEvent.senderPlayerId)
            {
                userProfile2DView.SetMuteIconVisible(theEvent.isMute);
            }
        }

        private void OnOtherPlayerRecordingStatusChanged(VRMeetingMultiplayerUseRecordingChangeEvent inEvent)
        {
            if (userId == inEvent.senderPlayerId)
            {
                userProfile2DView.SetRecordingIconVisible(inEvent.isRecording);
            }
        }

        /// <summary>
        /// Shows speaking at once and cancels any pending end countdown.
        /// </summary>
        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            if (theEvent.playerId == userId)
            {
                delayNotifySpeakingEndTimer = 0;
                userProfile2DView.SetSpeaking(true);
            }
        }

        /// <summary>
        /// Only arms the countdown; Update clears the indicator after DELAY_NOTIFY_TIME.
        /// </summary>
        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            if (theEvent.playerId == userId)
            {
                delayNotifySpeakingEndTimer = DELAY_NOTIFY_TIME;
            }
        }

        /// <summary>
        /// Only the Language setting matters to this tile; other settings changes are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                if (userProfile2DView != null)
                {
                    userProfile2DView.ChangeLanguage();
                }
            }
        }

        public void OnProfileHoverEnter()
        {
            isProfileHovering = true;
            UpdateProfileActionMenuVisible();
            if (iconHoverCallback != null)
                iconHoverCallback(isProfileHovering);
        }

        public void OnProfileHoverExit()
        {
            isProfileHovering = false;
            UpdateProfileActionMenuVisible();
            if (iconHoverCallback != null)
                iconHoverCallback(isProfileHovering);
        }

        /// <summary>
        /// Sends the material of the current snapshot, which is null when no view is bound, along
        /// with the name, which is "" before LoadUserInfo.
        /// </summary>
        public void OnProfilePointerClick()
        {
            EventBus.TriggerEvent(new ViewerModeOpenUserActionMenuEvent(userId, UserName, GetProfileSnapshotMaterial()));
        }

        private void UpdateProfileNameVisible()
        {
            if (isProfileHovering)
                userProfile2DView.SetNameVisible(true);
            else
                userProfile2DView.SetNameVisible(false);
        }

        /// <summary>
        /// The left-edge flag only applies when showing, so the menu can be laid out differently
        /// for tiles near the left edge; hiding always passes false.
        /// </summary>
        private void UpdateProfileActionMenuVisible()
        {
            if (userProfile2DView == null || actionMenuController == null)
                return;
            if (isProfileHovering)
            {
                actionMenuController.SetUiVisible(true, isCloseLeftEdge);
            }
            else
                actionMenuController.SetUiVisible(false, false);
        }

        public void SetProfileVisible(bool value)
        {
            userProfile2DView.SetLayoutVisible(value);
        }

        public Material GetProfileSnapshotMaterial()
        {
            if (userProfile2DView == null)
                return null;
            return userProfile2DView.GetSnapshotMaterial();
        }

        /// <summary>
        /// Changes only the timestamp and the pin icon. Pin requests from the action menu go out as
        /// events through OnPinButtonClick and come back here.
        /// </summary>
        public void SetUserPinnedMode(bool value)
        {
            Debug.Log("[UserProfile2DController::SetUserPinnedMode] userId:" + userId + ", value:" + value.ToString());
            if (value)
                lastPinnedTime = Time.time;
            else
                lastPinnedTime = 0;

            userProfile2DView.SetPinIconVisible(value);
        }

        /// <summary>
        /// The parameter comes from the action menu and shadows the field. The menu is hidden
        /// before the event is raised, so it is not left open over the private-talk menu.
        /// </summary>
        private void OnPrivateTalkButtonClick(string userId)
        {
            Debug.Log("[UserProfile2DController::OnPrivateTalkButtonClick] userId:" + userId);
            isProfileHovering = false;
            UpdateProfileActionMenuVisible();

            EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
        }

        /// <summary>
        /// Forwards the menu's requested pin state unchanged and does not touch the pin icon here.
        /// </summary>
        private void OnPinButtonClick(string userId, bool isPinned)
        {
            Debug.Log("[UserProfile2DController::OnPinButtonClick] userId:" + userId);
            isProfileHovering = false;
            UpdateProfileActionMenuVisible();

            EventBus.TriggerEvent(new ViewerModeUserPinEvent(userId, isPinned));
        }
    }
}
