/*
 * Gathers privacy, safe-zone, network, sharing, name-card and data-collection settings behind
 * properties. Each property forwards to one of three places: PDSSettingsUtils for local settings,
 * VRMeetingAddressBookDataManager.instance for name-card visibility, or the current user's record
 * plus VRMeetingVFBOMCManager for usage tracking. Nothing is cached except originalAgoraProxy,
 * which SaveDataBeforeChanged fills so that later AgoraProxy writes can tell whether the value
 * changed before raising a RestartAppEvent. The name-card properties dereference the address-book
 * instance directly, so it must exist before they are read or written.
 */
using UnityEngine;
using VRMeeting.Events.Sticky;
using VRMeeting.AddressBook;

using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Menu
{
    public class PDSPrivacySettingsMenuModel
    {
        #region Private Settings

        public bool DoNotDisturb
        {
            get
            {
                return PDSSettingsUtils.GetDoNotDisturb();
            }
            set
            {
                PDSSettingsUtils.SaveDoNotDisturb(value);
            }
        }

        public bool AllowPrivateTalk
        {
            get
            {
                return PDSSettingsUtils.GetAllowPrivateTalk();
            }
            set
            {
                PDSSettingsUtils.SaveAllowPrivateTalk(value);
            }
        }

        /// <summary>
        /// Location is the one private setting kept as an enum value, and it is passed through to
        /// PDSSettingsUtils unchanged.
        /// </summary>
        public LocationSettingOption LocationSetting
        {
            get
            {
                return PDSSettingsUtils.GetLocation();
            }
            set
            {
                PDSSettingsUtils.SaveLocation(value);
            }
        }

        #endregion

        #region Safe Zone

        public bool SafeZone
        {
            get
            {
                return PDSSettingsUtils.GetSafeZone();
            }
            set
            {
                PDSSettingsUtils.SaveSafeZone(value);
            }
        }

        public SavedData.SafeZoneSizeType SafeZoneSizeType
        {
            get
            {
                return PDSSettingsUtils.GetSafeZoneSizeType();
            }
            set
            {
                PDSSettingsUtils.SaveSafeZoneSizeType(value);
            }
        }

        public bool SafeZoneMute
        {
            get
            {
                return PDSSettingsUtils.GetSafeZoneMute();
            }
            set
            {
                PDSSettingsUtils.SaveSafeZoneMute(value);
            }
        }

        public bool SafeZoneNameplateCard
        {
            get
            {
                return PDSSettingsUtils.GetSafeZoneNameplateCard();
            }
            set
            {
                PDSSettingsUtils.SaveSafeZoneNameplateCard(value);
            }
        }

        #endregion

        #region Network

        /// <summary>
        /// Snapshot of AgoraProxy taken by SaveDataBeforeChanged. If that call never happens it
        /// stays false, so a write of true is then treated as a change.
        /// </summary>
        private bool originalAgoraProxy = false;

        public bool AgoraProxy
        {
            get
            {
                return PDSSettingsUtils.GetAgoraProxy();
            }
            set
            {
                PDSSettingsUtils.SaveAgoraProxy(value);

                {
                    // Every write saves and raises a RestartAppEvent. The flag is true only when
                    // the new value differs from the snapshot: with snapshot false, setting true
                    // gives true and setting false gives false.
                    if (originalAgoraProxy == value)
                    {
                        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Settings.RestartAppEvent(
                            VRMeeting.Events.Settings.RestartAppEvent.RestartAppReason.ApplyAgoraProxy,
                            false));
                    }
                    else
                    {
                        CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Settings.RestartAppEvent(
                            VRMeeting.Events.Settings.RestartAppEvent.RestartAppReason.ApplyAgoraProxy,
                            true));
                    }
                }
            }
        }

        #endregion

        #region Advanced Settings

        public bool EncryptWhileSharing
        {
            get
            {
                return PDSSettingsUtils.GetEncryptWhileSharing();
            }
            set
            {
                PDSSettingsUtils.SaveEncryptWhileSharing(value);
            }
        }

        #endregion

        #region Name Card - Privacy Page

        /// <summary>
        /// The name-card settings live on the address-book manager rather than in PDSSettingsUtils,
        /// so whatever that manager does on assignment happens here unchanged.
        /// </summary>
        public bool GlobalSearch
        {
            get
            {
                return VRMeetingAddressBookDataManager.instance.AmISearchable;
            }
            set
            {
                VRMeetingAddressBookDataManager.instance.AmISearchable = value;
            }
        }

        public bool ShowOnlineStatus
        {
            get
            {
                return VRMeetingAddressBookDataManager.instance.ShowOnlineStatusSetting;
            }
            set
            {
                VRMeetingAddressBookDataManager.instance.ShowOnlineStatusSetting = value;
            }
        }

        public bool ShowVRLocation
        {
            get
            {
                return VRMeetingAddressBookDataManager.instance.ShowLocationSetting;
            }
            set
            {
                VRMeetingAddressBookDataManager.instance.ShowLocationSetting = value;
            }
        }

        public bool AllowFriendSeeMyFriend
        {
            get
            {
                return VRMeetingAddressBookDataManager.instance.AllowFriendSeeMyFriend;
            }
            set
            {
                VRMeetingAddressBookDataManager.instance.AllowFriendSeeMyFriend = value;
            }
        }

        #endregion

        #region Profile Control - User Data Collect permission

        /// <summary>
        /// Usage-tracking consent is an int, not a bool; the getter returns whatever is stored on
        /// the current user's record.
        /// </summary>
        public int AgreeUserDataCollect
        {
            get
            {
                return VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting;
            }
            set
            {
                // The local value is assigned before the server request, and both callbacks only
                // log. The server's reply therefore never changes the stored value, even on
                // failure.
                VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting = value;
                // SetUserDataCollect receives the same int that was just stored locally.
                CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetUserDataCollect(value, new VfbOmcCompletedCallback<VfbResponse>((VfbResponse vfbResponse) => 
                {
                    UnityEngine.Debug.Log("[PDSPrivacySettingsMenuModel][AgreeUserDataCollect] SetUserDataCollect result: " + vfbResponse.message);
                }), new VfbOmcFailedCallback((ErrorResponse inErr) => 
                {
                    UnityEngine.Debug.LogError("[PDSPrivacySettingsMenuModel][AgreeUserDataCollect] SetUserDataCollect err: " + inErr.Msg);
                }));
            }
        }
        #endregion

        ~PDSPrivacySettingsMenuModel()
        {
        }

        /// <summary>
        /// Call this before any AgoraProxy write so the restart flag compares against the value the
        /// user started from.
        /// </summary>
        public void SaveDataBeforeChanged()
        {
            originalAgoraProxy = this.AgoraProxy;
        }
    }
}
