using System;
using System.Collections.Generic;

namespace VRMeeting.SavedData.Data
{
    // Everything saved for the account: one Data per platform plus the account wide values.
    [Serializable]
    public class TotalData
    {
        public const string DEFAULT_LANGUAGE = "en-US";
        public const string DEFAULT_SPEAKING_LANGUAGE = "Auto Detect";

        /// <summary>
        /// Keyed by the platform name from PersonalSavedDataHandler.CurrentPlatformKey.
        /// </summary>
        public Dictionary<string, Data> data = new Dictionary<string, Data>();

        public bool HasLoginedAccount = false;
        public bool AgreeLegalInformation = false;
        public string VersionCheckLaterDate = string.Empty;
        public string PreviousEnteredPersonalSpace = string.Empty;

        public string PreferedCaptionLanguage = DEFAULT_LANGUAGE;
        public string PreferedSpeakingLanguage = DEFAULT_SPEAKING_LANGUAGE;
        public string PreferedMeetingMinuteLanguage = DEFAULT_LANGUAGE;
        public int PreferedCaptionMode = 0;
        public int PreferedCaptionFontSize = 0;
        public bool IsMeetingMinuteUseSingleLanguage = false;
        public bool TurnOnLiveCaptionsWhenSwitchSpace = true;

        public bool EncryptWhileSharing = false;
        public bool EnableNoiseCancelling = true;
        public bool EnableAgoraProxy = false;
        public bool MapSkipConfirmDialog = false;
        public bool ClosedUploadFileHint = false;
        public bool IsMemoryWallEncounterNoFile = false;
        public bool ShowVFBSessionChatUpdateSessionParticipantDialog = true;

        public bool SurvivalGuideTutorialPassed = false;
        public bool SurvivalGuideHandTrackingTutorialPassed = false;
        public bool SurvivalGuideTutorialForPersonalSpacePassed = false;
        public bool VFBTextChatTutorialPassed = false;
        public bool MRTutorialPassed = false;

        public bool FirstTimeLaunchFriendList = true;
        public bool FirstTimeCheckFriendDetail = true;
        public bool FirstTimeShowAddingFriendTip = true;
        public bool FirstTimeSendFriendMultipleInvitationWithSomeFailed = true;

        /// <summary>
        /// A null dictionary or null entry is replaced, and the new Data is stored, so later calls
        /// return the same object.
        /// </summary>
        public Data GetOrCreateData(string platformKey)
        {
            if (data == null)
            {
                data = new Dictionary<string, Data>();
            }

            Data platformData;
            if (!data.TryGetValue(platformKey, out platformData) || platformData == null)
            {
                platformData = new Data();
                data[platformKey] = platformData;
            }
            return platformData;
        }

        // Resets the account wide preferences (the progress and the legal answers are kept).
        public void Reset()
        {
            // Fields not listed keep their values: login and legal flags, dates, the last personal
            // space, tutorial and first-time flags, and all platform data.
            TotalData defaults = new TotalData();

            PreferedCaptionLanguage = defaults.PreferedCaptionLanguage;
            PreferedSpeakingLanguage = defaults.PreferedSpeakingLanguage;
            PreferedMeetingMinuteLanguage = defaults.PreferedMeetingMinuteLanguage;
            PreferedCaptionMode = defaults.PreferedCaptionMode;
            PreferedCaptionFontSize = defaults.PreferedCaptionFontSize;
            IsMeetingMinuteUseSingleLanguage = defaults.IsMeetingMinuteUseSingleLanguage;
            TurnOnLiveCaptionsWhenSwitchSpace = defaults.TurnOnLiveCaptionsWhenSwitchSpace;
            EncryptWhileSharing = defaults.EncryptWhileSharing;
            EnableNoiseCancelling = defaults.EnableNoiseCancelling;
            EnableAgoraProxy = defaults.EnableAgoraProxy;
            MapSkipConfirmDialog = defaults.MapSkipConfirmDialog;
            ClosedUploadFileHint = defaults.ClosedUploadFileHint;
            ShowVFBSessionChatUpdateSessionParticipantDialog = defaults.ShowVFBSessionChatUpdateSessionParticipantDialog;
        }

        // Keeps the data of every platform and the caption languages in step with the current platform's data.
        public void ResetByCurrentData(Data currentData)
        {
            if (currentData == null)
            {
                return;
            }

            if (data != null)
            {
                foreach (KeyValuePair<string, Data> pair in data)
                {
                    // The current data is skipped rather than copied onto itself. A null
                    // currentData.setting makes CopyFrom leave the others unchanged.
                    if (pair.Value == null || ReferenceEquals(pair.Value, currentData))
                    {
                        continue;
                    }
                    if (pair.Value.setting == null)
                    {
                        pair.Value.setting = new Setting();
                    }
                    pair.Value.setting.CopyFrom(currentData.setting);
                }
            }

            // A missing or empty language falls back to en-US. The speaking language is left as it
            // is.
            string language = currentData.setting != null && !string.IsNullOrEmpty(currentData.setting.preferedLanguage)
                ? currentData.setting.preferedLanguage
                : DEFAULT_LANGUAGE;
            PreferedCaptionLanguage = language;
            PreferedMeetingMinuteLanguage = language;
        }
    }
}
