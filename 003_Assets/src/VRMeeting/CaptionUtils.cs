using System;
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// Helpers of the live caption: saved caption settings, language codes, self and room data, audio format.
    /// </summary>
    public static class CaptionUtils
    {
        private const string TAG = "CaptionUtils";

        // The saved speaking language when it is detected automatically (first option of the settings drop down).
        private const string SPEAKING_LANGUAGE_AUTO_DETECT = "Auto Detect";
        /// <summary>
        /// Localization key for the "Auto Detect" label in the speaking language list.
        /// </summary>
        private const string KEY_SPEAKING_LANGUAGE_AUTO_DETECT = "STRING_SettingsMenu_Language_Caption_SpeakingLanguage_AutoDetect";
        /// <summary>
        /// Sent to the caption service for automatic detection; the saved value is
        /// SPEAKING_LANGUAGE_AUTO_DETECT instead.
        /// </summary>
        private const string LOCALE_AUTO = "auto";

        /// <summary>
        /// Native names, shown the same whatever the UI language is.
        /// </summary>
        private static readonly Dictionary<SpeakingLanguageCode, string> speakingLanguageNames = new Dictionary<SpeakingLanguageCode, string>
        {
            { SpeakingLanguageCode.en_US, "English" },
            { SpeakingLanguageCode.zh_TW, "繁體中文" },
            { SpeakingLanguageCode.zh_CN, "简体中文" },
            { SpeakingLanguageCode.de_DE, "Deutsch" },
            { SpeakingLanguageCode.fr_FR, "français" },
            { SpeakingLanguageCode.ja_JP, "日本語" },
            { SpeakingLanguageCode.ko_KR, "한국어" },
            { SpeakingLanguageCode.ar_SA, "العربية" },
            { SpeakingLanguageCode.es_ES, "Español" },
        };

        /// <summary>
        /// NOT_READY means the organization data has not arrived yet; SUPPORTED and UNSUPPORTED are
        /// final for that room.
        /// </summary>
        public enum SpaceState
        {
            NOT_READY,
            SUPPORTED,
            UNSUPPORTED,
        }

        #region Settings
        public static CaptionLanguageCode GetCaptionLanguageCode()
        {
            // Without personal saved data this always reads English and does not save.
            if (!HasPersonalSavedData())
            {
                return CaptionLanguageCode.en_US;
            }
            return ParseCaptionLanguageCode(PDSSettingsUtils.GetCaptionLanguage());
        }

        public static void SaveCaptionLanguage(CaptionLanguageCode captionLanguageCode)
        {
            // A save without personal saved data is dropped with only a warning.
            if (!HasPersonalSavedData())
            {
                Debug.LogWarning($"{TAG}, SaveCaptionLanguage, no personal saved data");
                return;
            }
            PDSSettingsUtils.SaveCaptionLanguage(LocaleMapping(captionLanguageCode));
        }

        public static SpeakingLanguageCode GetSpeakingLanguageCode()
        {
            if (!HasPersonalSavedData())
            {
                return SpeakingLanguageCode.Automatic;
            }
            return ParseSpeakingLanguageCode(PDSSettingsUtils.GetSpeakingLanguage());
        }

        public static void SaveSpeakingLanguage(SpeakingLanguageCode speakingLanguageCode)
        {
            if (!HasPersonalSavedData())
            {
                Debug.LogWarning($"{TAG}, SaveSpeakingLanguage, no personal saved data");
                return;
            }
            // Automatic is saved as "Auto Detect", not "auto", so ParseSpeakingLanguageCode reads
            // it back as Automatic.
            string langCode = speakingLanguageCode == SpeakingLanguageCode.Automatic
                ? SPEAKING_LANGUAGE_AUTO_DETECT
                : LocaleMapping(speakingLanguageCode);
            PDSSettingsUtils.SaveSpeakingLanguage(langCode);
        }

        public static CaptionMode GetCaptionMode()
        {
            if (!HasPersonalSavedData())
            {
                return CaptionMode.CaptionOnly;
            }
            return ParseCaptionMode(PDSSettingsUtils.GetCaptionMode());
        }

        public static CaptionFontSize GetCaptionFontSize()
        {
            if (!HasPersonalSavedData())
            {
                return CaptionFontSize.Medium;
            }
            return ParseCaptionFontSize(PDSSettingsUtils.GetCaptionFontSize());
        }

        public static void OpenSettingLanguagePage()
        {
            // In non-VR mode the menu opens at a fixed place in front of the room state canvas's
            // camera; without that camera it follows the user.
            if (VRSystem.instance.IsNonVRMode && VRMeeting2DMenuManager.instance != null)
            {
                OnlineRoomStateCanvasController controller = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                if (controller != null && controller.ViewCamera != null)
                {
                    PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Language, LaunchSettingsMenuMethod.Manually,
                        PDSGlobalSettingsMenuController.SpawnPosType.FixedPos, controller.ViewCamera.transform, false);
                    return;
                }
            }

            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Language, LaunchSettingsMenuMethod.Manually,
                PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
        }

        private static bool HasPersonalSavedData()
        {
            return VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.PersonalSavedData != null;
        }
        #endregion

        #region Parse and mapping
        /// <summary>
        /// "en-US" (or "en_US") to CaptionLanguageCode.en_US; English when unknown.
        /// </summary>
        public static CaptionLanguageCode ParseCaptionLanguageCode(string langCode)
        {
            // TryParse also takes numeric strings such as "99", so IsDefined rejects numbers
            // outside the enum. Trimming, '-' to '_' and ignoring case turn " EN-us" into en_US.
            if (!string.IsNullOrWhiteSpace(langCode) &&
                Enum.TryParse(langCode.Trim().Replace('-', '_'), true, out CaptionLanguageCode result) &&
                Enum.IsDefined(typeof(CaptionLanguageCode), result))
            {
                return result;
            }
            return CaptionLanguageCode.en_US;
        }

        /// <summary>
        /// "en-US" (or "en_US") to SpeakingLanguageCode.en_US; automatic detection when empty, "Auto Detect" or unknown.
        /// </summary>
        public static SpeakingLanguageCode ParseSpeakingLanguageCode(string langCode)
        {
            // The "Auto Detect" match is exact and case-sensitive, and runs before any trimming.
            if (string.IsNullOrWhiteSpace(langCode) || langCode == SPEAKING_LANGUAGE_AUTO_DETECT)
            {
                return SpeakingLanguageCode.Automatic;
            }
            if (Enum.TryParse(langCode.Trim().Replace('-', '_'), true, out SpeakingLanguageCode result) &&
                Enum.IsDefined(typeof(SpeakingLanguageCode), result))
            {
                return result;
            }
            return SpeakingLanguageCode.Automatic;
        }

        public static CaptionMode ParseCaptionMode(int mode)
        {
            // Any stored int outside the enum falls back to CaptionOnly.
            return Enum.IsDefined(typeof(CaptionMode), mode) ? (CaptionMode)mode : CaptionMode.CaptionOnly;
        }

        public static CaptionFontSize ParseCaptionFontSize(int fontSize)
        {
            // Any stored int outside the enum falls back to Medium.
            return Enum.IsDefined(typeof(CaptionFontSize), fontSize) ? (CaptionFontSize)fontSize : CaptionFontSize.Medium;
        }

        /// <summary>
        /// Locale of the caption service, e.g. "en-US".
        /// </summary>
        public static string LocaleMapping(CaptionLanguageCode captionLanguageCode)
        {
            // en_US gives "en-US"; this reverses the parse, so enum names must keep the
            // lang_REGION form.
            return captionLanguageCode.ToString().Replace('_', '-');
        }

        /// <summary>
        /// Locale of the caption service, e.g. "en-US"; "auto" for automatic detection.
        /// </summary>
        public static string LocaleMapping(SpeakingLanguageCode speakingLanguageCode)
        {
            if (speakingLanguageCode == SpeakingLanguageCode.Automatic)
            {
                // Only the service gets "auto"; saving uses "Auto Detect".
                return LOCALE_AUTO;
            }
            return speakingLanguageCode.ToString().Replace('_', '-');
        }

        public static string ToSpeakingLanguageText(SpeakingLanguageCode speakingLanguageCode)
        {
            if (speakingLanguageCode == SpeakingLanguageCode.Automatic)
            {
                // Without LanguageManager the English constant is shown.
                return LanguageManager.Instance != null
                    ? LanguageManager.Instance.GetTextValue(KEY_SPEAKING_LANGUAGE_AUTO_DETECT)
                    : SPEAKING_LANGUAGE_AUTO_DETECT;
            }
            // A code with no native name shows its locale, e.g. "xx-YY".
            return speakingLanguageNames.TryGetValue(speakingLanguageCode, out string name) ? name : LocaleMapping(speakingLanguageCode);
        }
        #endregion

        #region Self and room
        public static UserProfile GetMyProfile()
        {
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null ||
                VRMeetingDataManager.instance.UsersData.Me == null)
            {
                return null;
            }
            return VRMeetingDataManager.instance.UsersData.Me.Profile;
        }

        public static string GetAccountId()
        {
            UserProfile myProfile = GetMyProfile();
            // Empty string, never null, when the profile is missing.
            return myProfile != null ? myProfile.Id : "";
        }

        public static string GetOrgId()
        {
            UserProfile myProfile = GetMyProfile();
            return myProfile != null ? myProfile.OrgId : "";
        }

        public static string GetCountryCodeForCaptionAIManager()
        {
            UserProfile myProfile = GetMyProfile();
            if (myProfile == null || string.IsNullOrEmpty(myProfile.Location))
            {
                return "";
            }
            // Upper-cased, e.g. "tw" becomes "TW".
            return myProfile.Location.ToUpperInvariant();
        }

        /// <summary>
        /// Local offset from UTC in minutes.
        /// </summary>
        public static int GetTimezoneOffset()
        {
            // Taken at the current moment, so daylight saving counts: UTC+8 gives 480, UTC-5 gives
            // -300.
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;
        }

        public static FileRoomData GetCurrentFileRoomData()
        {
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.SessionData == null)
            {
                return null;
            }
            return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
        }

        /// <summary>
        /// Captions run in the spaces of an organization (not in personal rooms nor in the container lobby);
        /// not ready until the space's organization data has been retrieved.
        /// </summary>
        public static SpaceState GetSpaceState(string roomToken)
        {
            // Personal rooms need only local room data, so they are UNSUPPORTED even before the
            // organization data arrives.
            FileRoomData currentFileRoomData = GetCurrentFileRoomData();
            if (currentFileRoomData != null && currentFileRoomData.token == roomToken &&
                (currentFileRoomData.isPersonal || currentFileRoomData.isPersonalOffice))
            {
                return SpaceState.UNSUPPORTED;
            }

            VRMeetingViverseForBusinessManager vfbManager = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance;
            if (vfbManager == null || string.IsNullOrEmpty(roomToken) || vfbManager.GetOrgMeetingData(roomToken) == null)
            {
                return SpaceState.NOT_READY;
            }

            // The container lobby has organization data but no captions.
            if (vfbManager.IsMeetingOrgTypeContainer(roomToken))
            {
                return SpaceState.UNSUPPORTED;
            }
            return SpaceState.SUPPORTED;
        }

        public static bool IsAnyOtherUserCaptionStarted()
        {
            // The user's own entry is left out by GetOtherOnlineUsers.
            foreach (User user in GetOtherOnlineUsers())
            {
                if (user.IsCaptionStarted)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsAnyOtherUserCaptionOrMeetingAvailable()
        {
            foreach (User user in GetOtherOnlineUsers())
            {
                if (user.IsCaptionOrMeetingAvailable)
                {
                    return true;
                }
            }
            return false;
        }

        private static List<User> GetOtherOnlineUsers()
        {
            // Never null; empty when there is no user data.
            List<User> others = new List<User>();
            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null)
            {
                return others;
            }

            string myId = GetAccountId();
            foreach (User user in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
            {
                // Entries without a profile, and the user's own account id, are skipped.
                if (user == null || user.Profile == null || user.Profile.Id == myId)
                {
                    continue;
                }
                others.Add(user);
            }
            return others;
        }
        #endregion

        #region Audio
        /// <summary>
        /// Samples in [-1, 1] to 16-bit little-endian PCM.
        /// </summary>
        public static byte[] ConvertToBytes(float[] buf)
        {
            // Null gives null; an empty array gives an empty array.
            if (buf == null)
            {
                return null;
            }

            // Two bytes per sample, low byte first.
            byte[] bytes = new byte[buf.Length * 2];
            for (int i = 0; i < buf.Length; i++)
            {
                // Clamping first keeps out-of-range samples from wrapping. 1 gives 32767, -1 gives
                // -32767, and 0.5 truncates to 16383.
                short sample = (short)(Mathf.Clamp(buf[i], -1f, 1f) * short.MaxValue);
                bytes[i * 2] = (byte)(sample & 0xff);
                // The mask keeps the high byte of negative samples: -1 gives 0xFF, 0xFF.
                bytes[i * 2 + 1] = (byte)((sample >> 8) & 0xff);
            }
            return bytes;
        }

        /// <summary>
        /// 16-bit samples to little-endian PCM.
        /// </summary>
        public static byte[] ConvertToBytes(short[] buf)
        {
            if (buf == null)
            {
                return null;
            }

            byte[] bytes = new byte[buf.Length * 2];
            for (int i = 0; i < buf.Length; i++)
            {
                bytes[i * 2] = (byte)(buf[i] & 0xff);
                bytes[i * 2 + 1] = (byte)((buf[i] >> 8) & 0xff);
            }
            return bytes;
        }
        #endregion
    }
}
