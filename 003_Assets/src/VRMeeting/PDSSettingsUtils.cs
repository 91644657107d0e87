/*
 * Reads and writes the user's personal settings held in
 * VRMeetingDataManager.instance.PersonalSavedData, in either CurrentData.setting or TotalData.
 * Most Save methods follow the same order: write one field in memory, call SaveDataToServer if
 * asked to, then announce the change on the EventBus with a PDSSettingsChangedEvent keyed by
 * SettingsItemId. A few also raise a second event for one feature. Callers that change several
 * settings can pass saveToServerImmediately = false and finish with FlushPersonalSavedData. The
 * "always ask" switches for dialogs and the first-time tutorial cards are stored as entries in
 * lists keyed by id, and an id with no entry reads as true. A separate group of properties keeps
 * local override flags in Unity PlayerPrefs, apart from the data sent to the server.
 */
using System;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.QuitRoomOrMeeting;
using VRMeeting.Events.SafeZone;
using VRMeeting.Menu;
using VRMeeting.SavedData;
using KeyboardLanguageType = VRMeeting.SavedData.KeyboardLanguageType;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Has no state of its own for the settings. Every call goes through
    /// VRMeetingDataManager.instance.PersonalSavedData, so that chain must be set up before any
    /// method here is used, or the call throws a NullReferenceException.
    /// </summary>
    public static class PDSSettingsUtils
    {
        /// <summary>
        /// PlayerPrefs keys for the local override flags near the end of the class. These flags are
        /// stored only on the device and never pass through SaveDataToServer, so Reset and the
        /// server data do not touch them.
        /// </summary>
        private const string PREF_FORCE_IGNORE_CHINA_SERVER_LOCATION = "ForceIgnoreChinaServerLocation";
        private const string PREF_FORCE_STAGE_SERVER_LOCATION = "ForceStageServerLocation";
        private const string PREF_FORCE_STAGE_SERVER_IS_CN = "ForceStageServerIsCN";
        /// <summary>
        /// The ForceBETAFeatureConfig property and SetForceBETAFeature both use this key, so they
        /// read and write the same stored flag.
        /// </summary>
        private const string PREF_FORCE_BETA_FEATURE = "ForceBETAFeature";

        /**
         * Flush saved data to server. 
         * 
         * This method should be called manually by logic which makes changes on PDS settings. 
         * The frequent flush would induce high web request. If we want to improve this in the future,
         * consider using a delayed message queue (hot topic: rabbitmq) in backend.
         */
        public static void FlushPersonalSavedData()
        {
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
        }

        public static bool GetDoNotDisturb()
        {
            // Reads the in-memory copy and asks the server for nothing, so the result includes
            // edits made with saveToServerImmediately false that are not yet saved.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.doNotDisturb;
        }

        /// <summary>
        /// Sets the pattern the simple setters below share: write the field, then save if asked,
        /// then raise the event. Because the write comes first, a listener that reads back through
        /// the matching getter already sees the new value.
        /// </summary>
        public static void SaveDoNotDisturb(bool on, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.doNotDisturb = on;

            // With false the change stays in memory until a later SaveDataToServer or
            // FlushPersonalSavedData call sends it. The change event below still fires either way.
            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Listeners tell settings apart by the SettingsItemId. The second argument is the new
            // value as passed in, here a bool.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SettingKeyDoNotDisturb, on));
        }

        public static bool GetAllowPrivateTalk()
        {
            // Reads CurrentData.setting, like most getters here. Only the TotalData getters read a
            // different place.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.allowPrivateTalk;
        }

        public static void SaveAllowPrivateTalk(bool on, bool saveToServerImmediately = true)
        {
            // Same write, optional save, then notify order as SaveDoNotDisturb, reported under
            // SettingsItemId.AllowPrivateTalk.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.allowPrivateTalk = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AllowPrivateTalk, on));
        }

        public static LocationSettingOption GetLocation()
        {
            // The setting is kept as a plain int and cast on the way out. A stored number with no
            // named LocationSettingOption member is still returned as that number.
            return (LocationSettingOption)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.location;
        }

        public static void SaveLocation(LocationSettingOption location, bool saveToServerImmediately = true)
        {
            // The enum is stored as its underlying int, but the event below carries the enum
            // value, not the int.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.location = (int)location;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Location, location));
        }

        public static bool GetSafeZone()
        {
            // Reads only the stored on/off switch. The zone size and mute switches are separate
            // fields with their own getters.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone;
        }

        public static void SaveSafeZone(bool on, bool saveToServerImmediately = true)
        {
            // Writes the switch in memory before any event fires, so handlers of the events below
            // that call GetSafeZone see the new value.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // The generic change event always comes first. Exactly one of the two dedicated events
            // below then follows, chosen by on.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SafeZone, on));

            // true raises EnableSafeZoneEvent and false raises DisableSafeZoneEvent. Neither one
            // carries a value.
            if (on)
            {
                EventBus.TriggerEvent(new EnableSafeZoneEvent());
            }
            else
            {
                EventBus.TriggerEvent(new DisableSafeZoneEvent());
            }
        }

        public static SafeZoneSizeType GetSafeZoneSizeType()
        {
            // Returns the stored int cast to SafeZoneSizeType, with no check that it is a defined
            // member.
            return (SafeZoneSizeType)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneSizeType;
        }

        public static void SaveSafeZoneSizeType(SafeZoneSizeType type, bool saveToServerImmediately = true)
        {
            // Stored as its int, as the getter expects. The event and the distance event below are
            // raised even if the value did not change.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneSizeType = (int)type;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SafeZoneSizeType, type));

            // Only two sizes send a distance: Personal sends SetSafeZoneDistanceEvent(0.7f) and
            // Social sends SetSafeZoneDistanceEvent(1f). For example, saving Social stores its
            // int, raises the generic event, then raises the distance event with 1. Any other
            // member only updates the data and raises the generic event.
            if (type == SafeZoneSizeType.Personal)
            {
                EventBus.TriggerEvent(new SetSafeZoneDistanceEvent(0.7f));
            }
            else if (type == SafeZoneSizeType.Social)
            {
                EventBus.TriggerEvent(new SetSafeZoneDistanceEvent(1f));
            }
        }

        public static bool GetSafeZoneMute()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneMute;
        }

        public static void SaveSafeZoneMute(bool on, bool saveToServerImmediately = true)
        {
            // After the optional save, the generic event fires and then SetSafeZoneMuteEvent
            // carries the same flag.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneMute = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SafeZoneMute, on));
            // Raised after the generic event, so a handler of both sees the settings event first.
            EventBus.TriggerEvent(new SetSafeZoneMuteEvent(on));
        }

        public static bool GetSafeZoneNameplateCard()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneNameplateCard;
        }

        public static void SaveSafeZoneNameplateCard(bool on, bool saveToServerImmediately = true)
        {
            // Same write, save and generic event steps as SaveSafeZoneMute, followed by
            // SetSafeZoneNameCardEvent with the same flag.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZoneNameplateCard = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SafeZoneNameplateCard, on));
            EventBus.TriggerEvent(new SetSafeZoneNameCardEvent(on));
        }

        public static bool GetEncryptWhileSharing()
        {
            // This is a property of total data.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.EncryptWhileSharing;
        }

        public static void SaveEncryptWhileSharing(bool on, bool saveToServerImmediately = true)
        {
            // Writes TotalData, the same place the getter reads. Save and notify still follow the
            // usual order.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.EncryptWhileSharing = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.EncryptWhileSharing, on));
        }

        public static NameCardController.VisibilityMode GetNameplateCard()
        {
            // VisibilityMode is kept as an int in the setting. Any stored number is cast back
            // without checking that it is defined.
            return (NameCardController.VisibilityMode)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.nameplateCard;
        }

        public static void SaveNameplateCard(NameCardController.VisibilityMode mode, bool saveToServerImmediately = true)
        {
            // The int cast here and the cast in GetNameplateCard must keep using the same enum, or
            // stored values will read back as other modes.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.nameplateCard = (int)mode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // The event carries the VisibilityMode enum value.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.NameplateCard, mode));
        }

        public static bool GetControllerHint()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.controllerHint;
        }

        public static void SaveControllerHint(bool on, bool saveToServerImmediately = true)
        {
            // Same write, save and notify order as the other bool setters, under
            // SettingsItemId.ControllerHint.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.controllerHint = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ControllerHint, on));
        }

        public static VisualQuality GetVisualQuality()
        {
            // A stored 3 counts as "not set": the method logs and returns
            // setting.GetDefaultVisualQuality() instead of casting. Any other int is cast to
            // VisualQuality as it is. For example, a stored 3 gives the default, and a stored 1
            // gives (VisualQuality)1.
            if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality == 3)
            {
                Debug.Log("[PDSSettingsUtils][GetVisualQuality] Visual quality not been set. Return default visual quality.");
                return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.GetDefaultVisualQuality();
            }

            // Reached for every stored value except 3. No range check is made.
            return (VisualQuality)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality;
        }

        public static void SaveVisualQuality(VisualQuality quality, bool saveToServerImmediately = true)
        {
            // Stored as its int. A VisualQuality whose underlying value is 3 would read back
            // through GetVisualQuality as the default rather than as itself.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.visualQuality = (int)quality;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // The event carries the VisualQuality passed in, not the default that GetVisualQuality
            // may later return.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.VisualQuality, quality));
        }

        public static ScreenshotResolutionType GetScreenshotResolution()
        {
            // Returns the stored int cast to ScreenshotResolutionType, with no check that it is
            // defined.
            return (ScreenshotResolutionType)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.screenshotResolution;
        }

        public static void SaveScreenshotResolution(ScreenshotResolutionType resolution, bool saveToServerImmediately = true)
        {
            // Same store-as-int, save and notify steps as the other enum setters.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.screenshotResolution = (int)resolution;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ScreenshotResolution, resolution));
        }

        /// <summary>
        /// Searches dialogSettings in order for the first entry whose dialogId matches. On a match
        /// it copies out that entry's option and returns true ("show the dialog") unless
        /// dontShowAgain is set. With no match it returns true with an empty option, so a dialog id
        /// that was never saved is shown.
        /// </summary>
        public static bool GetDialogSettings(string dialogId, out string option)
        {
            // Set before the loop because an out parameter must be assigned on every return path,
            // including the not-found path at the end.
            option = "";
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == dialogId)
                {
                    option = setting.option;
                    // The meaning is reversed from the stored flag: dontShowAgain true gives false
                    // here.
                    return !setting.dontShowAgain;
                }
            }

            // Nothing is added to the list on a miss. Only the Save methods create entries.
            return true;
        }

        /// <summary>
        /// on means "keep showing the dialog" and is stored reversed as dontShowAgain = !on. An
        /// existing entry is copied first and then edited in place; otherwise a new entry is added.
        /// Unlike the other setters, the change event and onSaveDataCompletedCallback run only
        /// inside the save completion callback, so with saveToServerImmediately false neither one
        /// runs.
        /// </summary>
        public static void SaveDialogSettings(string dialogId, bool on, string option = "",
            bool saveToServerImmediately = true, Action<bool> onSaveDataCompletedCallback = null)
        {
            // Records whether the loop found an entry, which decides whether a new entry is added
            // below.
            bool ifContainsId = false;
            DialogSetting originalDialogSetting = null;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == dialogId)
                {
                    // A separate DialogSetting gets a copy of the old id, dontShowAgain and option
                    // before they are overwritten, so the failure branch in the save callback has
                    // the earlier values to restore.
                    originalDialogSetting = new DialogSetting();
                    originalDialogSetting.dialogId = setting.dialogId;
                    originalDialogSetting.dontShowAgain = setting.dontShowAgain;
                    originalDialogSetting.option = setting.option;
                    // Both the flag and the option are replaced. A call that passes the default
                    // empty option clears any option stored earlier.
                    setting.dontShowAgain = !on;
                    setting.option = option;
                    ifContainsId = true;
                    // Stops at the first match. This is the same entry that GetDialogSettings and
                    // the GetAlwaysAsk methods read.
                    break;
                }
            }

            if (!ifContainsId)
            {
                // With no entry for this id, a new one is built from the arguments and added to
                // the end of the list.
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = dialogId;
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = option;
                originalDialogSetting = dialogSetting;
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                // The lambda receives the save result as o, and everything after this point waits
                // for that result.
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(
                    (o =>
                    {
                        Debug.Log($"[PDSSettingsUtils][SaveDialogSettings] Save dat completely. Success: {o}");

                        // When the save reports failure, the entry in memory for this dialogId is
                        // found again and its dontShowAgain and option are set back to the copied
                        // values.
                        if (!o)
                        {
                            if (originalDialogSetting != null)
                            {
                                // Searches the list again rather than keeping a reference, so it
                                // edits whichever entry currently holds this dialogId.
                                foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                                             .dialogSettings)
                                {
                                    if (setting.dialogId == dialogId)
                                    {
                                        setting.dontShowAgain = originalDialogSetting.dontShowAgain;
                                        setting.option = originalDialogSetting.option;
                                        break;
                                    }
                                }
                            }
                        }

                        // Only these dialog ids map to a SettingsItemId. Any other id raises no
                        // change event, but the caller's callback below still runs.
                        switch (dialogId)
                        {
                            // Same SettingsItemId that SaveAlwaysAskWhenLeaveMeeting uses, so
                            // listeners get the same event whichever method changed the entry.
                            case "LeaveMeetingDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskWhenLeaveMeeting, on));
                                break;
                            case "QuitAppAndSignOutDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskWhenQuittingApp, on));
                                break;
                            // "SwitchCameraDialog" is reported as AlwaysAskSwitchToBigScreen,
                            // matching GetAlwaysAskSwitchToBigScreen.
                            case "SwitchCameraDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskSwitchToBigScreen, on));
                                break;
                            case "DetectDifferentHeightDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskDetectDifferentHeight, on));
                                break;
                            // "VersionCheckDialog" is reported as SettingsItemId.VersionCheck, the
                            // same id that SaveAlwaysAskVersionCheck raises.
                            case "VersionCheckDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.VersionCheck, on));
                                break;
                            case "ClearWhiteboardCanvasDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskWhenClearWhiteboardCanvas, on));
                                break;
                            case "DeleteWhiteboardDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskWhenDeleteWhiteboard, on));
                                break;
                            case "ChairDisclaimerDialog":
                                EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                                    SettingsItemId.AlwaysAskChairDisclaimer, on));
                                break;
                        }

                        // Called last, after any rollback and event, with the same success flag
                        // the save reported.
                        if (onSaveDataCompletedCallback != null)
                        {
                            onSaveDataCompletedCallback(o);
                        }
                    }));
            }
        }

        public static bool GetAlwaysAskStaySignin()
        {
            // Same lookup as GetDialogSettings for the fixed id "StaySignin", without the option.
            // A missing entry gives true.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "StaySignin")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "StaySignin" entry: dontShowAgain = !on is changed in place, or a
        /// new entry with an empty option is added. Unlike SaveDialogSettings, it keeps no copy,
        /// ignores the save result, and raises its event right away whatever
        /// saveToServerImmediately is.
        /// </summary>
        public static void SaveAlwaysAskStaySignin(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "StaySignin")
                {
                    // Only the flag changes. An option stored for this id by SaveDialogSettings is
                    // kept.
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "StaySignin";
                dialogSetting.dontShowAgain = !on;
                // New entries start with an empty option, matching the default that
                // GetDialogSettings reports on a miss.
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Raised right after the optional save request, without waiting for the server's
            // answer.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskStaySignin, on));
        }

        public static bool GetAlwaysAskWhenLeaveMeeting()
        {
            // Reads the same "LeaveMeetingDialog" entry that SaveDialogSettings writes, so both
            // paths share one stored switch.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "LeaveMeetingDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "LeaveMeetingDialog" entry in the same way as
        /// SaveAlwaysAskStaySignin. Calling SaveDialogSettings with this id changes the same entry
        /// but also replaces its option and reports through the save callback instead.
        /// </summary>
        public static void SaveAlwaysAskWhenLeaveMeeting(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "LeaveMeetingDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "LeaveMeetingDialog";
                dialogSetting.dontShowAgain = !on;
                // A newly created entry gets an empty option. An existing entry keeps its option
                // because only dontShowAgain is set in the loop above.
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // This SettingsItemId is also raised by SaveDialogSettings for the same dialog id.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskWhenLeaveMeeting, on));
        }

        public static bool GetAlwaysAskWhenQuittingApp()
        {
            // The getter for "quit app" reads the entry keyed "QuitAppAndSignOutDialog", and a
            // missing entry counts as "ask".
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "QuitAppAndSignOutDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Same update-or-add steps as the other AlwaysAsk setters, for "QuitAppAndSignOutDialog".
        /// The event below is raised at once, without waiting for the save.
        /// </summary>
        public static void SaveAlwaysAskWhenQuittingApp(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "QuitAppAndSignOutDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "QuitAppAndSignOutDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Listeners get the requested on value whether or not the server save later succeeds.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskWhenQuittingApp, on));
        }

        public static bool GetAlwaysAskWhenDetectDifferentHeight()
        {
            // Reads the "DetectDifferentHeightDialog" entry. A missing entry means the dialog
            // should be shown.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "DetectDifferentHeightDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "DetectDifferentHeightDialog" entry and reports it as
        /// SettingsItemId.AlwaysAskDetectDifferentHeight.
        /// </summary>
        public static void SaveAlwaysAskWhenDetectDifferentHeight(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "DetectDifferentHeightDialog")
                {
                    // Reversed when stored: on true, meaning keep asking, becomes dontShowAgain
                    // false.
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "DetectDifferentHeightDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskDetectDifferentHeight, on));
        }

        public static bool GetAlwaysAskSwitchToBigScreen()
        {
            // Reads the entry keyed "SwitchCameraDialog". There is no entry keyed by the method's
            // own name.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "SwitchCameraDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the "SwitchCameraDialog" entry, the same one SaveDialogSettings reports as
        /// AlwaysAskSwitchToBigScreen.
        /// </summary>
        public static void SaveAlwaysAskSwitchToBigScreen(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "SwitchCameraDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "SwitchCameraDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskSwitchToBigScreen, on));
        }

        public static bool GetAlwaysAskChairDisclaimer()
        {
            // Reads the "ChairDisclaimerDialog" entry. A missing entry gives true.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "ChairDisclaimerDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Same update-or-add steps for "ChairDisclaimerDialog". Stops at the first matching entry,
        /// so any later duplicate is left as it is.
        /// </summary>
        public static void SaveAlwaysAskChairDisclaimer(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "ChairDisclaimerDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "ChairDisclaimerDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskChairDisclaimer, on));
        }

        public static bool GetAskTurnOnLiveCaptionsWhenSwitchSpace()
        {
            // Reads TotalData rather than CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.TurnOnLiveCaptionsWhenSwitchSpace;
        }

        public static void SaveAskTurnOnLiveCaptionsWhenSwitchSpace(bool on, bool saveToServerImmediately = true)
        {
            // Written to TotalData, the same place the getter reads, then saved and announced as
            // usual.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.TurnOnLiveCaptionsWhenSwitchSpace = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AskTurnOnLiveCaptionsWhenSwitchSpace, on));
        }

        public static bool GetOpenInFullScreen()
        {
            // Reads the in-memory switch from CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.openInFullScreen;
        }

        public static void SaveOpenInFullScreen(bool on, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order, under SettingsItemId.OpenInFullScreen.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.openInFullScreen = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.OpenInFullScreen, on));
        }

        public static bool GetViewerUiAlwaysOn()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerUiAlwaysOn;
        }

        /// <summary>
        /// The parameter is named value here instead of on, but the steps are the same as the other
        /// bool setters.
        /// </summary>
        public static void SaveViewerUiAlwaysOn(bool value, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerUiAlwaysOn = value;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ViewerUiAlwaysOn, value));
        }

        public static bool GetDynamicFrameRate()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dynamicFrameRate;
        }

        public static void SaveDynamicFrameRate(bool value, bool saveToServerImmediately = true)
        {
            // Stores the switch, saves if asked, then raises the event with
            // SettingsItemId.DynamicFrameRate.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dynamicFrameRate = value;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.DynamicFrameRate, value));
        }

        public static int GetViewerPowerSavePeriod()
        {
            // Returns the stored int as it is. This class never converts it to another unit.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerPowerSavePeriod;
        }

        public static void SaveViewerPowerSavePeriod(int value, bool saveToServerImmediately = true)
        {
            // Stored exactly as passed, with no range or sign check. Zero and negative numbers
            // reach the data and the event unchanged.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.viewerPowerSavePeriod = value;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ViewerPowerSavePeriod, value));
        }

        /// <summary>
        /// Only writes the switch and saves if asked. No change event is raised, so
        /// PDSSettingsChangedEvent listeners are not told.
        /// </summary>
        public static void SaveFacialTracking(bool on, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.facialTracking = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }

        public static bool GetFacialTracking()
        {
            // Reads the value that SaveFacialTracking writes. The setter comes before the getter
            // here, unlike most pairs.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.facialTracking;
        }

        /// <summary>
        /// Like SaveFacialTracking, it writes and optionally saves but raises no event.
        /// </summary>
        public static void SaveBodyTracking(bool on, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.bodyTracking = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }

        public static bool GetBodyTracking()
        {
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.bodyTracking;
        }

        public static bool GetAgoraProxy()
        {
            // Reads TotalData.EnableAgoraProxy, which is not part of CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.EnableAgoraProxy;
        }

        public static void SaveAgoraProxy(bool enable, bool saveToServerImmediately = true)
        {
            // Written to TotalData, then saved if asked and announced as
            // SettingsItemId.AgoraProxy.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.EnableAgoraProxy = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AgoraProxy, enable));
        }

        public static bool GetAlwaysAskVersionCheck()
        {
            // Reads the "VersionCheckDialog" entry. A missing entry counts as "ask".
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "VersionCheckDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "VersionCheckDialog" entry, the same one SaveDialogSettings edits
        /// for this id.
        /// </summary>
        public static void SaveAlwaysAskVersionCheck(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "VersionCheckDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "VersionCheckDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Same SettingsItemId that SaveDialogSettings raises for "VersionCheckDialog".
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.VersionCheck, on));
        }

        public static bool GetAlwaysAskWhenClearWhiteboardCanvas()
        {
            // Reads the "ClearWhiteboardCanvasDialog" entry, defaulting to true when there is
            // none.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "ClearWhiteboardCanvasDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "ClearWhiteboardCanvasDialog" entry and raises its event right away.
        /// </summary>
        public static void SaveAlwaysAskWhenClearWhiteboardCanvas(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "ClearWhiteboardCanvasDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "ClearWhiteboardCanvasDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskWhenClearWhiteboardCanvas, on));
        }

        public static bool GetAlwaysAskWhenDeleteWhiteboard()
        {
            // Reads the "DeleteWhiteboardDialog" entry, defaulting to true when there is none.
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "DeleteWhiteboardDialog")
                {
                    return !setting.dontShowAgain;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds or updates the "DeleteWhiteboardDialog" entry. An option stored earlier for this id
        /// is kept.
        /// </summary>
        public static void SaveAlwaysAskWhenDeleteWhiteboard(bool on, bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var setting in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings)
            {
                if (setting.dialogId == "DeleteWhiteboardDialog")
                {
                    setting.dontShowAgain = !on;
                    ifContainsId = true;
                    break;
                }
            }

            if (!ifContainsId)
            {
                var dialogSetting = new DialogSetting();
                dialogSetting.dialogId = "DeleteWhiteboardDialog";
                dialogSetting.dontShowAgain = !on;
                dialogSetting.option = "";
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.dialogSettings.Add(dialogSetting);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AlwaysAskWhenDeleteWhiteboard, on));
        }

        public static bool GetWhiteboardHighSensitivity()
        {
            // Reads the switch stored as whiteboardHighSensitivity.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.whiteboardHighSensitivity;
        }

        public static void SaveWhiteboardHighSensitivity(bool enable, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.whiteboardHighSensitivity = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Reported under SettingsItemId.WhiteboardSensitivity, a name that differs from the
            // field's.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.WhiteboardSensitivity, enable));
        }

        public static bool GetHandTracking()
        {
            // Reads the in-memory handTracking switch.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.handTracking;
        }

        public static void SaveHandTracking(bool enable, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order as the other bool setters.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.handTracking = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.HandTracking, enable));
        }

        /// <summary>
        /// The order differs from the other setters: the event is raised before the optional save,
        /// so listeners run before any server write is requested. The data is already written, so
        /// they still read the new value.
        /// </summary>
        public static void SaveAllowPermissionRequest(bool inAllow, bool inImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.allowPermissionRequest = inAllow;
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AllowPermissionRequest, inAllow));
            if (inImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }

        public static bool GetAllowPermissionRequest()
        {
            // Reads the switch that SaveAllowPermissionRequest writes.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.allowPermissionRequest;
        }

        public static bool GetPod()
        {
            // Reads the pod switch from CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.pod;
        }

        /// <summary>
        /// Raises two events after the optional save: PDSPodOnOffSettingChangedEvent first, then
        /// the generic settings event.
        /// </summary>
        public static void SavePod(bool enable, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.pod = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSPodOnOffSettingChangedEvent(enable));
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Pod, enable));
        }

        public static string GetLanguage()
        {
            // Returns the stored language string, which may be null or empty if it was never set.
            // Nothing here fills in a default.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage;
        }

        public static void SaveLanguage(string langCode, bool saveToServerImmediately = true)
        {
            // Stored exactly as passed, with no check of its format. Null or empty strings pass
            // through to the data and the event.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage = langCode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Language, langCode));
        }

        public static string GetStickyLanguage()
        {
            // Reads preferedStickyNoteLanguage, a separate field from the general preferred
            // language.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedStickyNoteLanguage;
        }

        public static void SaveStickyLanguage(string langCode, bool saveToServerImmediately = true)
        {
            // Same write, save and notify order, under SettingsItemId.StickyNoteLanguage.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedStickyNoteLanguage = langCode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.StickyNoteLanguage, langCode));
        }

        public static string GetCaptionLanguage()
        {
            // Caption language is kept in TotalData, unlike the general and sticky-note languages.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionLanguage;
        }

        /// <summary>
        /// Besides the usual save switch, triggerEvent lets a caller change the value without
        /// notifying. With false, listeners see nothing and must read again through
        /// GetCaptionLanguage.
        /// </summary>
        public static void SaveCaptionLanguage(string langCode, bool saveToServerImmediately = true,
            bool triggerEvent = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionLanguage = langCode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            if (triggerEvent)
            {
                EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.CaptionLanguage, langCode));
            }
        }

        public static string GetSpeakingLanguage()
        {
            // Reads TotalData.PreferedSpeakingLanguage.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedSpeakingLanguage;
        }

        /// <summary>
        /// Same pattern as SaveCaptionLanguage: write to TotalData, save if asked, and notify only
        /// when triggerEvent is true.
        /// </summary>
        public static void SaveSpeakingLanguage(string langCode, bool saveToServerImmediately = true,
            bool triggerEvent = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedSpeakingLanguage = langCode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            if (triggerEvent)
            {
                EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SpeakingLanguage, langCode));
            }
        }

        public static int GetCaptionMode()
        {
            // Returns the stored caption mode as a plain int. This class gives no meaning to its
            // values.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionMode;
        }

        /// <summary>
        /// Stores the int as passed, with no range check, and notifies only when triggerEvent is
        /// true.
        /// </summary>
        public static void SaveCaptionMode(int mode, bool saveToServerImmediately = true,
            bool triggerEvent = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionMode = mode;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            if (triggerEvent)
            {
                EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.CaptionMode, mode));
            }
        }

        public static int GetCaptionFontSize()
        {
            // Returns the stored caption font size as an int.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionFontSize;
        }

        /// <summary>
        /// Same optional save and optional event as the other caption setters. The size is not
        /// limited to any range.
        /// </summary>
        public static void SaveCaptionFontSize(int fontSize, bool saveToServerImmediately = true,
            bool triggerEvent = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedCaptionFontSize = fontSize;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            if (triggerEvent)
            {
                EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.CaptionFontSize, fontSize));
            }
        }

        public static int GetKeyboardLanguage()
        {
            // Returns a bit mask of all enabled keyboard languages, not a single value. The Add
            // and Remove methods below treat each KeyboardLanguageType as one bit.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedKeyboardLanguage;
        }

        /// <summary>
        /// ORs the type's int into the mask, so adding a type that is already present changes
        /// nothing. Example: a mask of 0b0001 plus a type whose value is 0b0100 gives 0b0101.
        /// </summary>
        public static void AddKeyboardLanguage(KeyboardLanguageType langType, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedKeyboardLanguage |=
                (int)langType;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // The event carries the whole mask after the change, not the type that was added.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.KeyboardLanguage,
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedKeyboardLanguage));
        }

        /// <summary>
        /// ANDs the mask with the complement of the type's int, clearing only those bits. Example:
        /// 0b0101 with a type of 0b0100 removed gives 0b0001, and removing a type that is not set
        /// leaves the mask unchanged.
        /// </summary>
        public static void RemoveKeyboardLanguage(KeyboardLanguageType langType, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedKeyboardLanguage &=
                ~(int)langType;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // As with Add, listeners get the new full mask read back from the setting.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.KeyboardLanguage,
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedKeyboardLanguage));
        }

        public static string GetMeetingMinuteLanguage()
        {
            // Reads TotalData.PreferedMeetingMinuteLanguage.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage;
        }

        /// <summary>
        /// Writes the language and the single-language switch together and always saves at once.
        /// There is no option to delay the save and no change event.
        /// </summary>
        public static void SaveMeetingMinuteLanguage(string langCode, bool isSingleLang)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreferedMeetingMinuteLanguage = langCode;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.IsMeetingMinuteUseSingleLanguage = isSingleLang;
            // Called unconditionally, so every call sends a save request.
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
        }

        public static bool IsMeetingMinuteUseSingleLanguage()
        {
            // Reads the switch that SaveMeetingMinuteLanguage sets along with the language.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.IsMeetingMinuteUseSingleLanguage;
        }

        public static int GetEnvironmentSoundVolume()
        {
            // Returns the stored volume as an int. This class does not fix its range.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundVolume;
        }

        public static void SaveEnvironmentSoundVolume(int volume, bool saveToServerImmediately = true)
        {
            // Stored as passed, with no clamping, and reported with the same int.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundVolume = volume;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.EnvironmentSoundVolume, volume));
        }

        public static bool GetEnvironmentSoundMute()
        {
            // Reads the environment sound mute switch, which is separate from the volume.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundMute;
        }

        public static void SaveEnvironmentSoundMute(bool isMute, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order, under
            // SettingsItemId.EnvironmentSoundMute.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.environmentSoundMute = isMute;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.EnvironmentSoundMute, isMute));
        }

        public static PhotonAudioAgcStatus GetPhotonAudioAgcStatus()
        {
            // Returns the stored int cast to PhotonAudioAgcStatus, with no check that it is
            // defined.
            return (PhotonAudioAgcStatus)VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                .audioAgcStatus;
        }

        /// <summary>
        /// Takes a bool, not the enum: true stores PhotonAudioAgcStatus.AGC and false stores
        /// PhotonAudioAgcStatus.None. The getter returns whatever int is stored, so values written
        /// elsewhere may still read back as other members.
        /// </summary>
        public static void SavePhotonAudioAgcStatus(bool isOn, bool saveToServerImmediately = true)
        {
            PhotonAudioAgcStatus status = isOn ? PhotonAudioAgcStatus.AGC : PhotonAudioAgcStatus.None;
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.audioAgcStatus = (int)status;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // The event carries the enum value that was chosen, not the bool that was passed in.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.PhotonAudioAgcStatus, status));
        }

        public static bool GetNoiseCancelling()
        {
            // Reads TotalData.EnableNoiseCancelling.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.EnableNoiseCancelling;
        }

        /// <summary>
        /// Named Set instead of Save, but follows the same steps, writing to TotalData.
        /// </summary>
        public static void SetNoiseCancelling(bool isOn, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.EnableNoiseCancelling = isOn;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.NoiseCancelling, isOn));
        }

        public static bool GetSurvivalGuideTutorialPassed()
        {
            // Reads the tutorial-passed switch from TotalData.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
        }

        public static void SaveSurvivalGuideTutorialPassed(bool passed, bool saveToServerImmediately = true)
        {
            // Stored in TotalData, then saved if asked and announced as
            // SettingsItemId.SurvivalGuideTutorialPassed.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = passed;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SurvivalGuideTutorialPassed, passed));
        }

        public static bool GetSurvivalGuideHandTrackingTutorialPassed()
        {
            // Reads a TotalData switch separate from GetSurvivalGuideTutorialPassed.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed;
        }

        public static void SaveSurvivalGuideHandTrackingTutorialPassed(bool passed, bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideHandTrackingTutorialPassed = passed;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.SurvivalGuideTutorialPassed, passed));
        }

        public static bool GetSurvivalGuideTutorialForPersonalSpacePassed()
        {
            // Reads the personal-space tutorial switch from TotalData.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData
                .SurvivalGuideTutorialForPersonalSpacePassed;
        }

        public static void SaveSurvivalGuideTutorialForPersonalSpacePassed(bool passed,
            bool saveToServerImmediately = true)
        {
            // Written to TotalData, then saved if asked and announced under its own
            // SettingsItemId.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed =
                passed;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(
                SettingsItemId.SurvivalGuideTutorialForPersonalSpacePassed, passed));
        }

        /// <summary>
        /// Searches firstTimeTutorialCards in order for the first entry with the same cardId and
        /// returns its enable value. An unknown id logs a warning and returns true, so a card
        /// counts as enabled until it is saved as disabled.
        /// </summary>
        public static bool GetFirstTimeTutorialCardEnable(string cardId)
        {
            Debug.Log("[PDSSettingsUtils][GetFirstTimeTutorialCardEnable][Enter] " + cardId);

            // Logs on entry and on a match, so each call writes at least one line to the Unity
            // log.
            foreach (var card in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                         .firstTimeTutorialCards)
            {
                if (card.cardId == cardId)
                {
                    Debug.Log("[PDSSettingsUtils][GetFirstTimeTutorialCardEnable] found " + cardId + ": " +
                              card.enable.ToString());
                    return card.enable;
                }
            }

            Debug.LogWarning("[PDSSettingsUtils][GetFirstTimeTutorialCardEnable][Leave] not found");
            return true;
        }

        /// <summary>
        /// Returns true as soon as one stored card has enable false. An empty list, or one where
        /// every card is enabled, returns false. Cards that were never saved are not in the list,
        /// so they never count as disabled here.
        /// </summary>
        public static bool IfAnyFirstTimeTutorialCardDisabled()
        {
            Debug.Log("[PDSSettingsUtils][IfAnyFirstTimeTutorialCardDisabled][Enter]");

            foreach (var card in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                         .firstTimeTutorialCards)
            {
                if (card.enable == false)
                {
                    Debug.Log("[PDSSettingsUtils][IfAnyFirstTimeTutorialCardDisabled][Leave] " + card.cardId + ": " +
                              card.enable.ToString());
                    return true;
                }
            }

            Debug.Log("[PDSSettingsUtils][IfAnyFirstTimeTutorialCardDisabled][Leave] all FirstTimeTutorialCard enabled");
            return false;
        }

        /// <summary>
        /// Adds or updates a card entry: on a match it sets enable in place and stops, otherwise it
        /// adds a new FirstTimeTutorialCard. The change event carries the cardId string rather than
        /// the new enable value.
        /// </summary>
        public static void SaveFirstTimeTutorialCardEnable(string cardId, bool enable,
            bool saveToServerImmediately = true)
        {
            bool ifContainsId = false;
            foreach (var card in VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                         .firstTimeTutorialCards)
            {
                if (card.cardId == cardId)
                {
                    card.enable = enable;
                    ifContainsId = true;
                    break;
                }
            }

            // A card seen for the first time gets its own entry, so later calls to
            // GetFirstTimeTutorialCardEnable find it instead of falling back to true.
            if (!ifContainsId)
            {
                var firstTimeTutorialCard = new FirstTimeTutorialCard();
                firstTimeTutorialCard.cardId = cardId;
                firstTimeTutorialCard.enable = enable;
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.firstTimeTutorialCards.Add(
                    firstTimeTutorialCard);
            }

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            // Raised on every call, even when saveToServerImmediately is false, so batch callers
            // such as ResetFirstTimeTutorialCard still notify once per card.
            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.FirstTimeTutorialCard, cardId));
        }

        /// <summary>
        /// Enables 22 fixed card ids, each without its own server save, then saves once at the end
        /// if asked. Each call still raises a change event. Ids not yet in the list are added as
        /// enabled, and cards stored under any other id keep their current state.
        /// </summary>
        public static void ResetFirstTimeTutorialCard(bool saveToServerImmediately = true)
        {
            // Passing false for the save here means the whole batch costs at most the single
            // SaveDataToServer at the end.
            SaveFirstTimeTutorialCardEnable("GENERIC_OPERATION_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("INNER_CONTENT_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("WEB_BROWSER_PANEL_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("WHITEBOARD_WINDOW_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_DRESSING_ROOM_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_MINI_GAMES_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_PERSONAL_OFFICE_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_SHELF_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_TELLEMEX_LIB_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_WORLD_GALLERY_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_PHONE_MODE_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_STAIRS_TUTORIAL", true, false);

            // The same rooms again, with the _ICON suffix. These are stored as separate card ids,
            // so each is enabled on its own.
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_DRESSING_ROOM_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_MINI_GAMES_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_PERSONAL_OFFICE_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_SHELF_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_TELLEMEX_LIB_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_WORLD_GALLERY_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_PHONE_MODE_TUTORIAL_ICON", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_STAIRS_TUTORIAL_ICON", true, false);

            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_MEMORY_WALL_TUTORIAL", true, false);
            SaveFirstTimeTutorialCardEnable("ROOM_INSTRUCTION_MEMORY_WALL_TUTORIAL_ICON", true, false);

            // The one server save for the whole reset. With false, all 22 changes stay in memory
            // until something else saves.
            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }

        public static bool GetTransitionAnimation()
        {
            // The field is named tansitionAnimation, and this getter reads that field.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.tansitionAnimation;
        }

        public static void SaveTransitionAnimation(bool enable, bool saveToServerImmediately = true)
        {
            // Writes the same field, then saves if asked and raises
            // SettingsItemId.TransitionAnimation.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.tansitionAnimation = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.TransitionAnimation, enable));
        }

        public static bool GetAutoClosePortals()
        {
            // Reads the autoClosePortals switch from CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.autoClosePortals;
        }

        public static void SaveAutoClosePortals(bool enable, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order as the other bool setters.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.autoClosePortals = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AutoClosePortals, enable));
        }

        public static bool GetAutoLockRemoveVisitors()
        {
            // Reads the autoLockRemoveVisitors switch.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.autoLockRemoveVisitors;
        }

        public static void SaveAutoLockRemoveVisitors(bool enable, bool saveToServerImmediately = true)
        {
            // Stores the switch, saves if asked, and raises SettingsItemId.AutoLockRemoveVisitors.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.autoLockRemoveVisitors = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.AutoLockRemoveVisitors, enable));
        }

        public static bool GetResumeBackToViverse()
        {
            // Reads resumeBackToViverse. GetResumeBackToAltatro below returns the same value.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.resumeBackToViverse;
        }

        public static void SaveResumeBackToViverse(bool enable, bool saveToServerImmediately = true)
        {
            // The only writer of this field in the class. The Altatro-named setter goes through
            // here, so its event is ResumeBackToViverse too.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.resumeBackToViverse = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ResumeBackToViverse, enable));
        }

        // Altatro builds name the same setting "resume back to Altatro".
        public static bool GetResumeBackToAltatro()
        {
            // Delegates rather than reading a field of its own, so both names always refer to one
            // stored value.
            return GetResumeBackToViverse();
        }

        public static void SaveResumeBackToAltatro(bool enable, bool saveToServerImmediately = true)
        {
            // Passes saveToServerImmediately through unchanged, so the same save and event rules
            // apply.
            SaveResumeBackToViverse(enable, saveToServerImmediately);
        }

        public static bool GetNotification()
        {
            // Reads the notifications switch. No method in this class combines it with the
            // per-type notification switches below.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.notifications;
        }

        public static void SaveNotification(bool on, bool saveToServerImmediately = true)
        {
            // Stored on its own. The per-type notification switches below are not changed by this
            // call.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.notifications = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.Notification, on));
        }

        public static bool GetFriendRequestReceivedNotification()
        {
            // Reads friendRequestReceivedNotification from CurrentData.setting.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting
                .friendRequestReceivedNotification;
        }

        public static void SaveFriendRequestReceivedNotification(bool on, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order, under
            // SettingsItemId.FriendRequestReceivedNotification.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.friendRequestReceivedNotification = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(
                new PDSSettingsChangedEvent(SettingsItemId.FriendRequestReceivedNotification, on));
        }

        public static bool GetFriendRequestAcceptedNotification()
        {
            // Reads friendRequestAcceptedNotification. The member access is split across two lines
            // only for layout.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.
                friendRequestAcceptedNotification;
        }

        public static void SaveFriendRequestAcceptedNotification(bool on, bool saveToServerImmediately = true)
        {
            // Writes the switch, then saves if asked and raises its SettingsItemId.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.
                friendRequestAcceptedNotification = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(
                new PDSSettingsChangedEvent(SettingsItemId.FriendRequestAcceptedNotification, on));
        }

        public static bool GetNewChatMsgNotification()
        {
            // Reads the new chat message notification switch.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.newChatMsgNotification;
        }

        public static void SaveNewChatMsgNotification(bool on, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order as the other notification setters.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.newChatMsgNotification = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.NewChatMsgNotification, on));
        }

        public static bool GetMeetingStartedNotification()
        {
            // Reads the meeting-started notification switch.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.meetingStartedNotification;
        }

        public static void SaveMeetingStartedNotification(bool on, bool saveToServerImmediately = true)
        {
            // Stores the switch and raises SettingsItemId.MeetingStartedNotification after any
            // save request.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.meetingStartedNotification = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.MeetingStartedNotification, on));
        }

        public static bool GetParticipantActivityNotification()
        {
            // Reads the participant activity notification switch.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.participantActivityNotification;
        }

        public static void SaveParticipantActivityNotification(bool on, bool saveToServerImmediately = true)
        {
            // Same write, optional save and notify order, under
            // SettingsItemId.ParticipantActivityNotification.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.participantActivityNotification = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ParticipantActivityNotification, on));
        }

        public static bool IsChatMessageSendByEnter()
        {
            // true means a chat message is sent when Enter is pressed, as stored in
            // chatSendMessageByEnter.
            return VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.chatSendMessageByEnter;
        }

        public static void SaveChatMessageSendByEnter(bool on, bool saveToServerImmediately = true)
        {
            // Writes the switch, saves if asked, then raises
            // SettingsItemId.ChatSendMessageByEnter.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.chatSendMessageByEnter = on;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.ChatSendMessageByEnter, on));
        }

        public static bool GetIsMemoryWallEncounterNoFile()
        {
            // Reads IsMemoryWallEncounterNoFile from TotalData.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.IsMemoryWallEncounterNoFile;
        }

        public static void SaveIsMemoryWallEncounterNoFile(bool val, bool saveToServerImmediately = true)
        {
            // Written to TotalData, then saved if asked and announced under the matching
            // SettingsItemId.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.IsMemoryWallEncounterNoFile = val;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.IsMemoryWallEncounterNoFile, val));
        }

        public static bool GetVFBTextChatTutorialPassed()
        {
            // Reads VFBTextChatTutorialPassed from TotalData.
            return VRMeetingDataManager.instance.PersonalSavedData.TotalData.VFBTextChatTutorialPassed;
        }

        public static void SetVFBTextChatTutorialPassed(bool enable, bool saveToServerImmediately = true)
        {
            // Named Set, but follows the same write, optional save and notify order, writing to
            // TotalData.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.VFBTextChatTutorialPassed = enable;

            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }

            EventBus.TriggerEvent(new PDSSettingsChangedEvent(SettingsItemId.VFBTextChatTutorialPassed, enable));
        }

        // [Stage server forcing]-We can use this sub system in Debug Menu, appAppIDPageTriggers, even in Settings
        // 1. Get by code
        private static int _forceIgnoreChinaServerLocationInteger = -1;

        /// <summary>
        /// Loads the PlayerPrefs int on the first read only, with -1 marking "not loaded yet".
        /// PlayerPrefs.GetInt returns 0 for a missing key, so a flag that was never set reads
        /// false, and any stored value above 0 reads true.
        /// </summary>
        public static bool ForceIgnoreChinaServerLocationConfig
        {
            get
            {
                // From the second read on, the cached integer is returned and PlayerPrefs is not
                // read again.
                if (_forceIgnoreChinaServerLocationInteger == -1)
                {
                    _forceIgnoreChinaServerLocationInteger =
                        UnityEngine.PlayerPrefs.GetInt(PREF_FORCE_IGNORE_CHINA_SERVER_LOCATION);
                }

                return _forceIgnoreChinaServerLocationInteger > 0;
            }

            // Stores 1 or 0 and calls PlayerPrefs.Save, which writes the prefs to disk at once
            // instead of waiting for the app to quit.
            set
            {
                UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_IGNORE_CHINA_SERVER_LOCATION, value ? 1 : 0);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Cache for ForceStageServerLocationConfig, using the same -1 "not loaded" marker.
        /// </summary>
        private static int _forceStageServerLocationInteger = -1;

        /// <summary>
        /// Same lazy load and greater-than-zero test as ForceIgnoreChinaServerLocationConfig, using
        /// PREF_FORCE_STAGE_SERVER_LOCATION.
        /// </summary>
        public static bool ForceStageServerLocationConfig
        {
            get
            {
                if (_forceStageServerLocationInteger == -1)
                {
                    _forceStageServerLocationInteger = UnityEngine.PlayerPrefs.GetInt(PREF_FORCE_STAGE_SERVER_LOCATION);
                }

                return _forceStageServerLocationInteger > 0;
            }

            set
            {
                // The key written here is also written by SetForceStageServerLocation, so both
                // change the same stored flag.
                UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_STAGE_SERVER_LOCATION, value ? 1 : 0);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Cache for ForceStageServerIsCNConfig, with -1 meaning not loaded yet.
        /// </summary>
        private static int _forceStageServerIsCNInteger = -1;

        /// <summary>
        /// Reads PREF_FORCE_STAGE_SERVER_IS_CN once and caches it. A missing key gives 0 and so
        /// false.
        /// </summary>
        public static bool ForceStageServerIsCNConfig
        {
            get
            {
                if (_forceStageServerIsCNInteger == -1)
                {
                    _forceStageServerIsCNInteger = UnityEngine.PlayerPrefs.GetInt(PREF_FORCE_STAGE_SERVER_IS_CN);
                }

                return _forceStageServerIsCNInteger > 0;
            }

            set
            {
                UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_STAGE_SERVER_IS_CN, value ? 1 : 0);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        // 2. Set by code
        public static void SetForceStageServerLocation(bool isStage, bool isCN)
        {
            // Writes both keys before a single Save, so the stage and CN flags reach disk
            // together. These are the keys behind ForceStageServerLocationConfig and
            // ForceStageServerIsCNConfig.
            UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_STAGE_SERVER_LOCATION, isStage ? 1 : 0);
            UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_STAGE_SERVER_IS_CN, isCN ? 1 : 0);
            UnityEngine.PlayerPrefs.Save();
        }

        // [BetaFeature]
        private static int _forceBETAFeatureInteger = -1;

        /// <summary>
        /// Same lazy, cached, greater-than-zero read as the other override flags, using
        /// PREF_FORCE_BETA_FEATURE.
        /// </summary>
        public static bool ForceBETAFeatureConfig
        {
            get
            {
                if (_forceBETAFeatureInteger == -1)
                {
                    _forceBETAFeatureInteger = UnityEngine.PlayerPrefs.GetInt(PREF_FORCE_BETA_FEATURE);
                }

                return _forceBETAFeatureInteger > 0;
            }

            set
            {
                // Stores 1 or 0 and saves PlayerPrefs at once. SetForceBETAFeature below writes
                // the same key in the same way.
                UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_BETA_FEATURE, value ? 1 : 0);
                UnityEngine.PlayerPrefs.Save();
            }
        }

        public static void SetForceBETAFeature(bool isBETAFeature)
        {
            // The same write as the ForceBETAFeatureConfig setter, offered as a method.
            UnityEngine.PlayerPrefs.SetInt(PREF_FORCE_BETA_FEATURE, isBETAFeature ? 1 : 0);
            UnityEngine.PlayerPrefs.Save();
        }

        /// <summary>
        /// Resets TotalData, then CurrentData.setting, then calls TotalData.ResetByCurrentData with
        /// CurrentData. The order matters because the last step receives CurrentData after its
        /// setting has already been reset. The PlayerPrefs override flags above are not touched.
        /// </summary>
        public static void Reset(bool saveToServerImmediately = true)
        {
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.Reset();

            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.Reset();

            // keep "total data" & "personal data" synced
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.ResetByCurrentData(
                VRMeetingDataManager.instance.PersonalSavedData.CurrentData);

            // No PDSSettingsChangedEvent is raised here, so listeners are not told about the reset
            // by this method.
            if (saveToServerImmediately)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            }
        }
    }
}
