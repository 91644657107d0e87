/*
 * Backs the general settings menu. Most properties read and write straight through
 * PDSSettingsUtils: each getter returns the stored setting, and each setter saves at once with
 * true as the second argument. Menu auto close, panel default size percentage, auto close panel
 * and low quality mode are plain fields of this instance instead. The new chat message switch goes
 * through the community manager singleton. Call SaveDataBeforeChanged before edits begin, because
 * the FacialTracking setter compares each new value to the snapshot that method takes and raises a
 * RestartAppEvent on every assignment.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.Settings;
using VRMeeting.SavedData;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.Menu
{
    public class PDSGeneralSettingsMenuModel
    {
        /// <summary>
        /// Facial tracking value captured by SaveDataBeforeChanged and compared by the
        /// FacialTracking setter. It stays false until that method runs.
        /// </summary>
        private bool originalFacialTracking;
        private VisualQuality originalVisualQuality;
        /// <summary>
        /// This field and the three below keep their values only in this object. They start at
        /// false or 0 and are never written through PDSSettingsUtils.
        /// </summary>
        private bool syncMenuAutoClose;
        /// <summary>
        /// Stored as given; no clamping to a percentage range happens here.
        /// </summary>
        private int panelDefaultSizePercentage;
        private bool autoClosePanel;
        private bool lowQualityMode;

        public bool SyncMenuAutoClose
        {
            get
            {
                return syncMenuAutoClose;
            }
            set
            {
                syncMenuAutoClose = value;
            }
        }

        public int PanelDefaultSizePercentage
        {
            get
            {
                return panelDefaultSizePercentage;
            }
            set
            {
                panelDefaultSizePercentage = value;
            }
        }

        public bool AutoClosePanel
        {
            get
            {
                return autoClosePanel;
            }
            set
            {
                autoClosePanel = value;
            }
        }

        /// <summary>
        /// Valid values are the members of NameCardController.VisibilityMode.
        /// </summary>
        public NameCardController.VisibilityMode NameplateCardSetting
        {
            get
            {
                return PDSSettingsUtils.GetNameplateCard();
            }
            set
            {
                // Like the other write-through setters here, the save happens on every assignment,
                // including repeats of the same value.
                PDSSettingsUtils.SaveNameplateCard(value, true);
            }
        }

        public VisualQuality VisualQualitySetting
        {
            get
            {
                return PDSSettingsUtils.GetVisualQuality();
            }
            set
            {
                PDSSettingsUtils.SaveVisualQuality(value, true);
            }
        }

        public ScreenshotResolutionType ScreenshotResolutionSetting
        {
            get
            {
                return PDSSettingsUtils.GetScreenshotResolution();
            }
            set
            {
                PDSSettingsUtils.SaveScreenshotResolution(value, true);
            }
        }

        /// <summary>
        /// Local only, like the fields above; nothing in this class applies it to rendering.
        /// </summary>
        public bool LowQualityMode
        {
            get
            {
                return lowQualityMode;
            }
            set
            {
                lowQualityMode = value;
            }
        }

        public bool AlwaysAskStaySignin
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskStaySignin();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskStaySignin(value, true);
            }
        }

        public bool AlwaysAskWhenLeaveMeeting
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenLeaveMeeting();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenLeaveMeeting(value, true);
            }
        }

        public bool AlwaysAskWhenQuittingApp
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenQuittingApp();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenQuittingApp(value, true);
            }
        }

        public bool AlwaysAskWhenDetectDifferentHeight
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenDetectDifferentHeight();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenDetectDifferentHeight(value, true);
            }
        }

        public bool AskTurnOnLiveCaptionsWhenSwitchSpace
        {
            get
            {
                return PDSSettingsUtils.GetAskTurnOnLiveCaptionsWhenSwitchSpace();
            }
            set
            {
                PDSSettingsUtils.SaveAskTurnOnLiveCaptionsWhenSwitchSpace(value, true);
            }
        }

        public bool FacialTracking
        {
            get
            {
                return PDSSettingsUtils.GetFacialTracking();
            }
            set
            {
                // The save comes first, so the stored setting is already updated when the restart
                // event below is raised.
                PDSSettingsUtils.SaveFacialTracking(value, true);

                // The event fires on every assignment, and its boolean tells whether the new value
                // differs from the snapshot. Example: with snapshot true, setting false sends
                // true; setting true again sends false, so toggling twice ends with a false flag.
                if (originalFacialTracking == value)
                {
                    // RestartAppType is cast to int because RestartAppEvent takes the reason as an
                    // integer.
                    EventBus.TriggerEvent(new RestartAppEvent((int)RestartAppType.ChangeFaceTrackBound, false));
                }
                else
                {
                    EventBus.TriggerEvent(new RestartAppEvent((int)RestartAppType.ChangeFaceTrackBound, true));
                }
            }
        }

        public bool AlwaysAskVersionCheck
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskVersionCheck();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskVersionCheck(value, true);
            }
        }

        public bool VirtualChairSafetyReminder
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskChairDisclaimer();
            }
            set
            {
                // The property name and the stored setting differ: this reads and writes the chair
                // disclaimer prompt through GetAlwaysAskChairDisclaimer and
                // SaveAlwaysAskChairDisclaimer.
                PDSSettingsUtils.SaveAlwaysAskChairDisclaimer(value, true);
            }
        }

        public bool AlwaysAskWhenClearWhiteboardCanvas
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenClearWhiteboardCanvas();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenClearWhiteboardCanvas(value, true);
            }
        }

        public bool AlwaysAskWhenDeleteWhiteboard
        {
            get
            {
                return PDSSettingsUtils.GetAlwaysAskWhenDeleteWhiteboard();
            }
            set
            {
                PDSSettingsUtils.SaveAlwaysAskWhenDeleteWhiteboard(value, true);
            }
        }

        public bool WhiteboardHighSensitivity
        {
            get
            {
                return PDSSettingsUtils.GetWhiteboardHighSensitivity();
            }
            set
            {
                PDSSettingsUtils.SaveWhiteboardHighSensitivity(value, true);
            }
        }

        public bool HandTracking
        {
            get
            {
                return PDSSettingsUtils.GetHandTracking();
            }
            set
            {
                PDSSettingsUtils.SaveHandTracking(value, true);
            }
        }

        public bool Pod
        {
            get
            {
                return PDSSettingsUtils.GetPod();
            }
            set
            {
                PDSSettingsUtils.SavePod(value, true);
            }
        }

        public bool TransitionAnimation
        {
            get
            {
                return PDSSettingsUtils.GetTransitionAnimation();
            }
            set
            {
                PDSSettingsUtils.SaveTransitionAnimation(value, true);
            }
        }

        public bool AutoClosePortals
        {
            get
            {
                return PDSSettingsUtils.GetAutoClosePortals();
            }
            set
            {
                PDSSettingsUtils.SaveAutoClosePortals(value, true);
            }
        }

        public bool AutoLockRemoveVisitors
        {
            get
            {
                return PDSSettingsUtils.GetAutoLockRemoveVisitors();
            }
            set
            {
                PDSSettingsUtils.SaveAutoLockRemoveVisitors(value, true);
            }
        }

        public bool ResumeBackToAltatro
        {
            get
            {
                return PDSSettingsUtils.GetResumeBackToAltatro();
            }
            set
            {
                PDSSettingsUtils.SaveResumeBackToAltatro(value, true);
            }
        }

        public bool ResumeBackToViverse
        {
            get
            {
                return PDSSettingsUtils.GetResumeBackToViverse();
            }
            set
            {
                PDSSettingsUtils.SaveResumeBackToViverse(value, true);
            }
        }

        public bool Notification
        {
            get
            {
                return PDSSettingsUtils.GetNotification();
            }
            set
            {
                PDSSettingsUtils.SaveNotification(value, true);
            }
        }

        public bool FriendRequestReceivedNotification
        {
            get
            {
                return PDSSettingsUtils.GetFriendRequestReceivedNotification();
            }
            set
            {
                PDSSettingsUtils.SaveFriendRequestReceivedNotification(value, true);
            }
        }

        public bool FriendRequestAcceptedNotification
        {
            get
            {
                return PDSSettingsUtils.GetFriendRequestAcceptedNotification();
            }
            set
            {
                PDSSettingsUtils.SaveFriendRequestAcceptedNotification(value, true);
            }
        }

        public bool NewChatMsgNotification
        {
            get
            {
                // Unlike the other notification switches, this one is read and written on the
                // community manager singleton, so that instance must exist when the menu uses it.
                return VRMeetingVFBCommunityManager.instance.MessageNotificationSetting;
            }
            set
            {
                VRMeetingVFBCommunityManager.instance.MessageNotificationSetting = value;
            }
        }

        public bool MeetingStartedNotification
        {
            get
            {
                return PDSSettingsUtils.GetMeetingStartedNotification();
            }
            set
            {
                PDSSettingsUtils.SaveMeetingStartedNotification(value, true);
            }
        }

        public bool ParticipantActivityNotification
        {
            get
            {
                return PDSSettingsUtils.GetParticipantActivityNotification();
            }
            set
            {
                PDSSettingsUtils.SaveParticipantActivityNotification(value, true);
            }
        }

        public bool AlwaysShowUi
        {
            get
            {
                // AlwaysShowUi maps to the viewer UI always-on setting in PDSSettingsUtils.
                return PDSSettingsUtils.GetViewerUiAlwaysOn();
            }
            set
            {
                PDSSettingsUtils.SaveViewerUiAlwaysOn(value, true);
            }
        }

        public bool DynamicFrameRate
        {
            get
            {
                return PDSSettingsUtils.GetDynamicFrameRate();
            }
            set
            {
                PDSSettingsUtils.SaveDynamicFrameRate(value, true);
            }
        }

        /// <summary>
        /// Copies the current stored facial tracking and visual quality values into the snapshot
        /// fields. Later setter calls compare against these copies, so call this once before the
        /// user starts changing settings.
        /// </summary>
        public void SaveDataBeforeChanged()
        {
            originalFacialTracking = FacialTracking;
            originalVisualQuality = VisualQualitySetting;
        }

        /// <summary>
        /// Returns true only for the five headset values listed in the switch, and false for any
        /// other value of CurrentHeadSetDevice.
        /// </summary>
        private bool IsDeviceAIO()
        {
            switch (VRSystem.instance.CurrentHeadSetDevice)
            {
                case VRHeadSetDevice.Focus:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Hubble:
                case VRHeadSetDevice.Eyra:
                case VRHeadSetDevice.Sunrise15:
                    return true;
            }
            return false;
        }

        public PDSGeneralSettingsMenuModel()
        {
        }

        ~PDSGeneralSettingsMenuModel()
        {
        }
    }
}
