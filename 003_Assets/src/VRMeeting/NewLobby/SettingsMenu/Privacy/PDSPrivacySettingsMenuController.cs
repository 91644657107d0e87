using CommonComponent;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.SavedData;

namespace VRMeeting.NewLobby.SettingsMenu.Privacy
{
    /// <summary>
    /// The privacy page of the settings menu: its view's buttons change the privacy settings (each one saved at once by
    /// the page's model) and the view shows them.
    /// </summary>
    public class PDSPrivacySettingsMenuController : MenuController
    {
        private PDSPrivacySettingsMenuView privacySettingsMenuView;
        private PDSPrivacySettingsMenuModel privacySettingsMenuModel;

        private LaunchSettingsMenuMethod launchSettingsMenuMethod = LaunchSettingsMenuMethod.Manually;

        public LaunchSettingsMenuMethod LaunchMethod
        {
            get { return launchSettingsMenuMethod; }
        }

        public void SetLaunchSettingsMenuMethod(LaunchSettingsMenuMethod method)
        {
            launchSettingsMenuMethod = method;
        }

        protected override void Awake()
        {
            base.Awake();
            // The view field is only assigned in SetMenuView, so these calls rely on base.Awake
            // having filled it.
            privacySettingsMenuView.EnableDeviceGeneralSettings();
            privacySettingsMenuView.DisableSettingsForVB();
            // Friend-related rows appear only when the friend graph is supported.
            privacySettingsMenuView.EnableFriendRelatedSettings(AddressBookUtils.IsSupportFriendGraph);
        }

        protected override void SetMenuView(MenuView view)
        {
            privacySettingsMenuView = view as PDSPrivacySettingsMenuView;
        }

        protected override void CreateMenuModel()
        {
            privacySettingsMenuModel = new PDSPrivacySettingsMenuModel();
        }

        /// <summary>
        /// Each time the page is shown, every control is redrawn from the model, so nothing stale
        /// survives from the last visit.
        /// </summary>
        protected virtual void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            privacySettingsMenuView.ChangeLanguage();
            // This runs before the controls are filled and before any press handler can change the
            // model.
            privacySettingsMenuModel.SaveDataBeforeChanged();

            privacySettingsMenuView.ToggleDoNotDisturb(privacySettingsMenuModel.DoNotDisturb);
            privacySettingsMenuView.ToggleAllowPrivateTalk(privacySettingsMenuModel.AllowPrivateTalk);
            // Location and safe-zone size are two-way choices rather than on/off toggles, so each
            // has its own show method.
            ShowLocation();
            privacySettingsMenuView.ToggleAgoraProxy(privacySettingsMenuModel.AgoraProxy);
            privacySettingsMenuView.ToggleSafeZone(privacySettingsMenuModel.SafeZone);
            ShowSafeZoneSize();
            privacySettingsMenuView.ToggleSafeZoneMute(privacySettingsMenuModel.SafeZoneMute);
            privacySettingsMenuView.ToggleSafeZoneNameplateCard(privacySettingsMenuModel.SafeZoneNameplateCard);
            privacySettingsMenuView.ToggleEncryptWhileSharing(privacySettingsMenuModel.EncryptWhileSharing);
            privacySettingsMenuView.ToggleGlobalSearch(privacySettingsMenuModel.GlobalSearch);
            privacySettingsMenuView.ToggleShowOnlineStatus(privacySettingsMenuModel.ShowOnlineStatus);
            privacySettingsMenuView.ToggleShowVRLocation(privacySettingsMenuModel.ShowVRLocation);
            privacySettingsMenuView.ToggleAllowFriendSeeMyFriend(privacySettingsMenuModel.AllowFriendSeeMyFriend);
            // The value is stored as a number. Only 1 shows as agreed, and any other value shows
            // as off.
            privacySettingsMenuView.ToggleApplicationUsageTracking(privacySettingsMenuModel.AgreeUserDataCollect == 1);

            // Listening starts only after the view is filled and stops in OnDisable, so a hidden
            // page does not react to events.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            // Focus and leave-focus events are paired across enable and disable, and both are
            // keyed by the game object name.
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only language changes are handled here. Other setting changes leave the shown
            // controls as they are until the page is shown again.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                privacySettingsMenuView.ChangeLanguage();
            }
        }

        private void ShowLocation()
        {
            // Any option other than Allow is shown as Never.
            if (privacySettingsMenuModel.LocationSetting == LocationSettingOption.Allow)
            {
                privacySettingsMenuView.SetLocationAllow();
            }
            else
            {
                privacySettingsMenuView.SetLocationNever();
            }
        }

        private void ShowSafeZoneSize()
        {
            // Any size type other than Personal is shown as Social.
            if (privacySettingsMenuModel.SafeZoneSizeType == SafeZoneSizeType.Personal)
            {
                privacySettingsMenuView.SetSafeZoneSizePersonal();
            }
            else
            {
                privacySettingsMenuView.SetSafeZoneSizeSocial();
            }
        }

        public void OnDoNotDisturbPressed()
        {
            // Every press handler first changes the model, then shows the model's value back, so
            // the view always matches what the model holds.
            privacySettingsMenuModel.DoNotDisturb = !privacySettingsMenuModel.DoNotDisturb;
            privacySettingsMenuView.ToggleDoNotDisturb(privacySettingsMenuModel.DoNotDisturb);
        }

        public void OnAllowPrivateTalkPressed()
        {
            privacySettingsMenuModel.AllowPrivateTalk = !privacySettingsMenuModel.AllowPrivateTalk;
            privacySettingsMenuView.ToggleAllowPrivateTalk(privacySettingsMenuModel.AllowPrivateTalk);
        }

        public void OnLocationAllowPressed()
        {
            privacySettingsMenuModel.LocationSetting = LocationSettingOption.Allow;
            ShowLocation();
        }

        public void OnLocationNeverPressed()
        {
            privacySettingsMenuModel.LocationSetting = LocationSettingOption.Never;
            ShowLocation();
        }

        public void OnAgoraProxyPressed()
        {
            privacySettingsMenuModel.AgoraProxy = !privacySettingsMenuModel.AgoraProxy;
            privacySettingsMenuView.ToggleAgoraProxy(privacySettingsMenuModel.AgoraProxy);
        }

        public void OnSafeZonePressed()
        {
            privacySettingsMenuModel.SafeZone = !privacySettingsMenuModel.SafeZone;
            privacySettingsMenuView.ToggleSafeZone(privacySettingsMenuModel.SafeZone);
        }

        public void OnSafeZoneSizePersonalPressed()
        {
            privacySettingsMenuModel.SafeZoneSizeType = SafeZoneSizeType.Personal;
            ShowSafeZoneSize();
        }

        public void OnSafeZoneSizeSocialPressed()
        {
            privacySettingsMenuModel.SafeZoneSizeType = SafeZoneSizeType.Social;
            ShowSafeZoneSize();
        }

        public void OnSafeZoneMutePressed()
        {
            privacySettingsMenuModel.SafeZoneMute = !privacySettingsMenuModel.SafeZoneMute;
            privacySettingsMenuView.ToggleSafeZoneMute(privacySettingsMenuModel.SafeZoneMute);
        }

        public void OnSafeZoneNameplateCardPressed()
        {
            privacySettingsMenuModel.SafeZoneNameplateCard = !privacySettingsMenuModel.SafeZoneNameplateCard;
            privacySettingsMenuView.ToggleSafeZoneNameplateCard(privacySettingsMenuModel.SafeZoneNameplateCard);
        }

        public void OnEncryptWhileSharingPressed()
        {
            privacySettingsMenuModel.EncryptWhileSharing = !privacySettingsMenuModel.EncryptWhileSharing;
            privacySettingsMenuView.ToggleEncryptWhileSharing(privacySettingsMenuModel.EncryptWhileSharing);
        }

        public void OnGlobalSearchPressed()
        {
            privacySettingsMenuModel.GlobalSearch = !privacySettingsMenuModel.GlobalSearch;
            privacySettingsMenuView.ToggleGlobalSearch(privacySettingsMenuModel.GlobalSearch);
        }

        public void OnShowOnlineStatusPressed()
        {
            privacySettingsMenuModel.ShowOnlineStatus = !privacySettingsMenuModel.ShowOnlineStatus;
            privacySettingsMenuView.ToggleShowOnlineStatus(privacySettingsMenuModel.ShowOnlineStatus);
        }

        public void OnShowVRLocationPressed()
        {
            privacySettingsMenuModel.ShowVRLocation = !privacySettingsMenuModel.ShowVRLocation;
            privacySettingsMenuView.ToggleShowVRLocation(privacySettingsMenuModel.ShowVRLocation);
        }

        public void OnAllowFriendSeeMyFriendPressed()
        {
            privacySettingsMenuModel.AllowFriendSeeMyFriend = !privacySettingsMenuModel.AllowFriendSeeMyFriend;
            privacySettingsMenuView.ToggleAllowFriendSeeMyFriend(privacySettingsMenuModel.AllowFriendSeeMyFriend);
        }

        // Usage tracking is 1 when the user agrees, 0 when not (as the admin console keeps it).
        public void OnApplicationUsageTrackingPressed()
        {
            // A stored value other than 0 or 1 counts as not agreed and becomes 1 on the next
            // press.
            privacySettingsMenuModel.AgreeUserDataCollect = privacySettingsMenuModel.AgreeUserDataCollect == 1 ? 0 : 1;
            privacySettingsMenuView.ToggleApplicationUsageTracking(privacySettingsMenuModel.AgreeUserDataCollect == 1);
        }

        // Scrolls the page to its safe zone section.
        public void GoToSafeZoneSection()
        {
            privacySettingsMenuView.GoToSafeZoneSection();
        }
    }
}
