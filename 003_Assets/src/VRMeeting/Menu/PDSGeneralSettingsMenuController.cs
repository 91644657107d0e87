/*
 * Runs the general settings page of the menu. On each enable it snapshots the model, copies every
 * stored setting into the view's toggles and rebuilds the localized dropdowns. After that, each UI
 * handler flips or sets one model value and pushes it back to the view. Version status is shown at
 * once if already known; otherwise it is requested and `IsVersionCheckReady` polls once a second
 * until it arrives. Handlers raise `isSettingsChanged`, and `OnDisable` turns that flag into one
 * telemetry event per open session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Events.UI;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.NameCard;
using VRMeeting.Events.PDS;
using VRMeeting.Telemetry;
using VRMeeting.Events.Settings;
using VRMeeting.SavedData;
using VRMeeting.SyncUiObj;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Sits between a `PDSGeneralSettingsMenuView` and a `PDSGeneralSettingsMenuModel`. `Awake`
    /// uses the view right after `base.Awake()`, so `SetMenuView` must have assigned it by then.
    /// `OnEnable` uses both view and model, so `CreateMenuModel` must have run before the first
    /// enable.
    /// </summary>
    public class PDSGeneralSettingsMenuController : MenuController
	{
		/// <summary>
		/// List position becomes the dropdown index, and that index is cast straight to
		/// `NameCardController.VisibilityMode` in `OnEnable` and `OnNameplateCardSettingChanged`.
		/// These keys must therefore stay in the enum's order.
		/// </summary>
		string[] nameCardDropDownOptionLocalizationKeys =
		{
			"STRING_SettingsMenu_General_NameCard_AlwaysDisplay",
			"STRING_SettingsMenu_General_NameCard_Dynamic",
			"STRING_SettingsMenu_General_NameCard_Hide"
		};

		/// <summary>
		/// As with the name card keys, position i is cast to `VisualQuality` when the value is set
		/// and when the user picks an option, so the order has to follow that enum.
		/// </summary>
		string[] visualQualityDropDownOptionLocalizationKeys =
		{
			"STRING_Setting_VisualQuality_Low",
			"STRING_Setting_VisualQuality_Mid",
			"STRING_Setting_VisualQuality_High"
		};

		/// <summary>
		/// Index 0 stands for high whiteboard sensitivity and index 1 for low. `OnEnable` and
		/// `OnWhiteboardSensitivityChanged` both map the bool to and from these two positions.
		/// </summary>
		string[] whiteboardSensitivityDropDownOptionLocalizationKeys =
		{
			"STRING_Setting_VisualQuality_High",
			"STRING_Setting_VisualQuality_Low"
		};

		/// <summary>
		/// Each row is {localization key, fallback label}; the fallback is shown when the lookup
		/// returns null or an empty string. Rows are added in order, so row 0 becomes dropdown
		/// index 0, which is cast to `ScreenshotResolutionType`.
		/// </summary>
		string[,] screenshotResolutionDropDownOptionLocalizationKeys =
		{
			{ "STRING_SettingsMenu_General_Resolution_1080P", "1080P" },
			{ "STRING_SettingsMenu_General_Resolution_2K", "2K" }
		};

		/// <summary>
		/// Appended after the base rows only on the headset types checked in `OnEnable`, so its
		/// single row lands at dropdown index 2.
		/// </summary>
		string[,] screenshotResolutionDropDownOptionHighPerformanceLocalizationKeys =
		{
			{ "STRING_SettingsMenu_General_Resolution_4K", "4K" }
		};

        /// <summary>
        /// Assigned only in `SetMenuView`; the `as` cast leaves it null if a different view type is
        /// passed.
        /// </summary>
        PDSGeneralSettingsMenuView generalSettingsMenuView;
        /// <summary>
        /// Created fresh in `CreateMenuModel`; every toggle handler reads and writes settings
        /// through this instance.
        /// </summary>
        PDSGeneralSettingsMenuModel generalSettingsMenuModel;

        /// <summary>
        /// Inspector-assigned dropdown helpers. Any of them may be left empty, so every use below
        /// is wrapped in a null check.
        /// </summary>
        public PDSUGUIDropDownHelper nameCardDropDown;
        public PDSUGUIDropDownHelper visualQualityDropDown;
        public PDSUGUIDropDownHelper whiteboardSensitivityDropDown;
        public PDSUGUIDropDownHelper screenshotResolutionDropDown;
        /// <summary>
        /// Scroll position at which dropdowns were last closed. `OnScrollValueChanged` compares
        /// against it to ignore tiny movements, and `OnEnable` resets it to the view's current
        /// position.
        /// </summary>
        float prevScrollValue;
        /// <summary>
        /// Reset to false on every enable and set by almost every handler. `OnDisable` reads it
        /// once to decide whether to send the settings-changed telemetry event.
        /// </summary>
        bool isSettingsChanged;

        /// <summary>
        /// Decides once per object which sections the page shows: general ones, those for the
        /// current user's headset device, and the chat-notification and friend sections gated by
        /// the address book support flags.
        /// </summary>
        protected override void Awake()
		{
			base.Awake();
			generalSettingsMenuView.EnableDeviceGeneralSettings();
			generalSettingsMenuView.EnableDeviceSpecificSettings(VRMeetingDataManager.instance.UsersData.Me.HeadSetDevice);
			generalSettingsMenuView.DisableSettingsForVB();
			generalSettingsMenuView.EnableChatNotification(AddressBookUtils.IsSupportBusinessCommunity);
			generalSettingsMenuView.EnableFriendRelatedSettings(AddressBookUtils.IsSupportFriendGraph);
		}

		protected void OnDestroy()
		{
		}

		public override void Open(Action openCompleteCallback = null)
		{
			base.Open(openCompleteCallback);
		}

		public override void Close(Action closeCompleteCallback = null)
		{
			base.Close(closeCompleteCallback);
		}

		protected override void SetMenuView(MenuView view)
		{
			generalSettingsMenuView = view as PDSGeneralSettingsMenuView;
		}

		protected override void CreateMenuModel()
		{
			generalSettingsMenuModel = new PDSGeneralSettingsMenuModel();
		}

		/// <summary>
		/// Runs every time the page becomes active, so everything shown is reloaded from the model
		/// rather than kept from the previous visit.
		/// </summary>
		protected virtual void OnEnable()
		{
			// Cleared before anything else so that the value-setting calls below, which do not
			// notify, cannot count as a user change.
			isSettingsChanged = false;
			EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
			generalSettingsMenuView.ChangeLanguage();
			// The model snapshots its data before any toggle is shown or changed, so the snapshot
			// reflects the state at the moment the page opened.
			generalSettingsMenuModel.SaveDataBeforeChanged();
			generalSettingsMenuView.ToggleAlwaysAskStaySignin(generalSettingsMenuModel.AlwaysAskStaySignin);
			generalSettingsMenuView.ToggleAlwaysAskWhenLeaveMeeting(generalSettingsMenuModel.AlwaysAskWhenLeaveMeeting);
			generalSettingsMenuView.ToggleAlwaysAskWhenQuittingApp(generalSettingsMenuModel.AlwaysAskWhenQuittingApp);
			generalSettingsMenuView.ToggleAlwaysAskWhenDetectDifferentHeight(generalSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight);
			generalSettingsMenuView.ToggleFacialTracking(generalSettingsMenuModel.FacialTracking);
			generalSettingsMenuView.ToggleAlwaysAskVersionCheck(generalSettingsMenuModel.AlwaysAskVersionCheck);
			generalSettingsMenuView.ToogleVirtualChairSafetyReminder(generalSettingsMenuModel.VirtualChairSafetyReminder);
			generalSettingsMenuView.ToggleAlwaysAskWhenClearWhiteboardCanvas(generalSettingsMenuModel.AlwaysAskWhenClearWhiteboardCanvas);
			generalSettingsMenuView.ToggleAlwaysAskWhenDeleteWhiteboard(generalSettingsMenuModel.AlwaysAskWhenDeleteWhiteboard);
			generalSettingsMenuView.ToggleHandTracking(generalSettingsMenuModel.HandTracking);
			generalSettingsMenuView.TogglePod(generalSettingsMenuModel.Pod);
			generalSettingsMenuView.ToggleNameplateCard(generalSettingsMenuModel.NameplateCardSetting);
			generalSettingsMenuView.ToggleTransitionAnimation(generalSettingsMenuModel.TransitionAnimation);
			generalSettingsMenuView.ToggleAutoClosePortals(generalSettingsMenuModel.AutoClosePortals);
			generalSettingsMenuView.ToggleAutoLockRemoveVisitors(generalSettingsMenuModel.AutoLockRemoveVisitors);
			generalSettingsMenuView.ToggleResumeBackToViverse(generalSettingsMenuModel.ResumeBackToViverse);
			generalSettingsMenuView.ToggleAskTurnOnLiveCaptionsWhenSwitchSpace(generalSettingsMenuModel.AskTurnOnLiveCaptionsWhenSwitchSpace);
			generalSettingsMenuView.ToggleFriendRequestReceivedNotification(generalSettingsMenuModel.FriendRequestReceivedNotification);
			generalSettingsMenuView.ToggleFriendRequestAcceptedNotification(generalSettingsMenuModel.FriendRequestAcceptedNotification);
			generalSettingsMenuView.ToggleNewChatMsgNotification(generalSettingsMenuModel.NewChatMsgNotification);
			generalSettingsMenuView.ToggleMeetingStartedNotification(generalSettingsMenuModel.MeetingStartedNotification);
			generalSettingsMenuView.ToggleParticipantActivityNotification(generalSettingsMenuModel.ParticipantActivityNotification);

			// If the version is already known, the update area is filled in now. Otherwise the
			// page shows the up-to-date text with the button off until `IsVersionCheckReady`
			// learns more.
			if (VRMeetingVersionControlManager.instance.IsGotVersion)
			{
				bool isLvcVersion = VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild;

				if (isLvcVersion)
				{
					generalSettingsMenuView.ShowUpToDateText();
					generalSettingsMenuView.EnableUpdateVersionButton(false);
				}
				else
				{
					Debug.Log("[PDSGeneralSettingsMenuController][OnEnable] Latest version: " + VRMeetingVersionControlManager.instance.LatestVersion);
					generalSettingsMenuView.ShowNewVersionNumber(VRMeetingVersionControlManager.instance.LatestVersion);

					// On macOS editor or player builds the update button is enabled only when the
					// Mac update manager exists and reports its target image ready. A missing
					// manager counts as not ready.
					if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
					{
						bool isReady = VRMeetingMacUpdateManager.instance != null ? VRMeetingMacUpdateManager.instance.IsTargetDmgReady : false;
						generalSettingsMenuView.EnableUpdateVersionButton(isReady);
					}
					else generalSettingsMenuView.EnableUpdateVersionButton(true);
				}
			}
			else
			{
				generalSettingsMenuView.ShowUpToDateText();
				generalSettingsMenuView.EnableUpdateVersionButton(false);

				// Requests the version and schedules the first poll one second later. `OnDisable`
				// cancels the poll, so closing the page before the answer arrives stops the
				// polling.
				VRMeetingVersionControlManager.instance.GetViverseVersion();
				Invoke("IsVersionCheckReady", 1.0f);
			}

			generalSettingsMenuView.ToggleUiAlwaysOn(generalSettingsMenuModel.AlwaysShowUi);
			generalSettingsMenuView.SetPowerSaveDropDownValue(PDSSettingsUtils.GetViewerPowerSavePeriod());

			generalSettingsMenuView.ToggleDynamicFrameRate(generalSettingsMenuModel.DynamicFrameRate);

			// Options are cleared and rebuilt on each enable so their text follows the language
			// active at that moment.
			if (nameCardDropDown != null)
			{
				// clear the dropdown
				nameCardDropDown.ClearOptions();
				// prepare the optionData
				List<string> nameCardDropDownOptions = new List<string>();
				for (int i = 0; i < nameCardDropDownOptionLocalizationKeys.Length; ++i)
				{
					nameCardDropDownOptions.Add(LanguageManager.Instance.GetTextValue(nameCardDropDownOptionLocalizationKeys[i]));
				}
				// insert the optionData
				nameCardDropDown.AddOptions(nameCardDropDownOptions);
				// `SetValueWithoutNotify` selects the stored mode without firing
				// `OnNameplateCardSettingChanged`, which would otherwise mark the settings as
				// changed and send telemetry.
				nameCardDropDown.SetValueWithoutNotify((int)generalSettingsMenuModel.NameplateCardSetting);
			}

			if (visualQualityDropDown != null)
			{
				// clear the dropdown
				visualQualityDropDown.ClearOptions();
				// prepare the optionData
				List<string> visualQualityDropDownOptions = new List<string>();
				for (int i = 0; i < visualQualityDropDownOptionLocalizationKeys.Length; ++i)
				{
					visualQualityDropDownOptions.Add(LanguageManager.Instance.GetTextValue(visualQualityDropDownOptionLocalizationKeys[i]));
				}
				// insert the optionData
				visualQualityDropDown.AddOptions(visualQualityDropDownOptions);
				// Selects the stored quality silently. This matters because
				// `OnVisualQualityChanged` would otherwise reapply quality and frame-rate
				// settings.
				visualQualityDropDown.SetValueWithoutNotify((int)generalSettingsMenuModel.VisualQualitySetting);
			}

			if (whiteboardSensitivityDropDown != null)
			{
				// clear the dropdown
				whiteboardSensitivityDropDown.ClearOptions();
				// prepare the optionData
				List<string> whiteboardSensitivityDropDownOptions = new List<string>();
				for (int i = 0; i < whiteboardSensitivityDropDownOptionLocalizationKeys.Length; ++i)
				{
					whiteboardSensitivityDropDownOptions.Add(LanguageManager.Instance.GetTextValue(whiteboardSensitivityDropDownOptionLocalizationKeys[i]));
				}
				// insert the optionData
				whiteboardSensitivityDropDown.AddOptions(whiteboardSensitivityDropDownOptions);
				// Maps the stored bool onto the two options: true selects index 0 and false
				// selects index 1.
				if (generalSettingsMenuModel.WhiteboardHighSensitivity)
				{
					whiteboardSensitivityDropDown.SetValueWithoutNotify(0);
				}
				else
				{
					whiteboardSensitivityDropDown.SetValueWithoutNotify(1);
				}
			}

			if (screenshotResolutionDropDown != null)
			{
				// Clear the dropdown
				screenshotResolutionDropDown.ClearOptions();

				// Prepare the optionData (initialized with default language setting values)
				List<string> screenshotResolutionDropDownOptions = new List<string>();
				// Iterates over rows, i.e. `GetLength(0)`; the column check below skips filling
				// anything if a table had fewer than two columns.
				for (int i = 0; i < screenshotResolutionDropDownOptionLocalizationKeys.GetLength(0); i++)
				{
					if (screenshotResolutionDropDownOptionLocalizationKeys.GetLength(1) >= 2)
					{
						string possibleString = LanguageManager.Instance.GetTextValue(screenshotResolutionDropDownOptionLocalizationKeys[i, 0]);
						// For example, if the lookup for the 2K key returns an empty string, the
						// option shown is the fallback "2K" from column 1.
						screenshotResolutionDropDownOptions.Add(string.IsNullOrEmpty(possibleString) ? screenshotResolutionDropDownOptionLocalizationKeys[i, 1] : possibleString);
					}
				}

				// On these seven headset device values the 4K row is added and the detail text is
				// shown. On any other device the list stays at the two base rows and the detail
				// text is hidden.
				if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
					  VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Vive || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro2 || VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Horus)
				{
					for (int i = 0; i < screenshotResolutionDropDownOptionHighPerformanceLocalizationKeys.GetLength(0); i++)
					{
						if (screenshotResolutionDropDownOptionHighPerformanceLocalizationKeys.GetLength(1) >= 2)
						{
							string possibleString = LanguageManager.Instance.GetTextValue(screenshotResolutionDropDownOptionHighPerformanceLocalizationKeys[i, 0]);
							screenshotResolutionDropDownOptions.Add(string.IsNullOrEmpty(possibleString) ? screenshotResolutionDropDownOptionHighPerformanceLocalizationKeys[i, 1] : possibleString);
						}
					}
					generalSettingsMenuView.DisplayScreenshotResolutionDetailText(true);
				}
				else
				{
					generalSettingsMenuView.DisplayScreenshotResolutionDetailText(false);
				}
				// Insert the optionData
				screenshotResolutionDropDown.AddOptions(screenshotResolutionDropDownOptions);
				// The stored `ScreenshotResolutionType` is used directly as the dropdown index
				// into the list built above.
				screenshotResolutionDropDown.SetValueWithoutNotify((int)generalSettingsMenuModel.ScreenshotResolutionSetting);
			}

			// Walks the chain from data manager to user info to org list, stopping at the first
			// null; any missing link hides the meeting-started option.
			if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo != null && VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org != null)
			{
				// The option is shown only when the user belongs to at least one org; an empty org
				// list hides it.
				if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count > 0)
				{
					Debug.Log("[PDSGeneralSettingsMenuController::OnEnable] Show Meeting started setting because user belongs to org.");
					generalSettingsMenuView.EnableMeetingStartedNotificationSetting(true);
				}
				else
				{
					Debug.Log("[PDSGeneralSettingsMenuController::OnEnable] Hide Meeting started setting because user has no org.");
					generalSettingsMenuView.EnableMeetingStartedNotificationSetting(false);
				}
			}
			else
			{
				Debug.Log("[PDSGeneralSettingsMenuController::OnEnable] Hide Meeting started setting because can not get user org info.");
				generalSettingsMenuView.EnableMeetingStartedNotificationSetting(false);
			}

			// Starts the scroll baseline at the current position so the first small scroll after
			// opening does not close anything.
			prevScrollValue = generalSettingsMenuView.GetVerticalScrollValue();

			// Subscribes only while enabled; `OnDisable` removes the same handler, so the
			// enable/disable pairing keeps exactly one subscription.
			EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
			EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Menu_Settings_General));
		}

        /// <summary>
        /// Undoes the enable-time work: stops version polling, drops the event subscription, closes
        /// every open dropdown and the power save dropdown, then sends telemetry if anything was
        /// changed during this visit.
        /// </summary>
        protected virtual void OnDisable()
		{
			CancelInvoke("IsVersionCheckReady");
			EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
			EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));

			if (nameCardDropDown != null)
			{
				nameCardDropDown.HideDropDown();
			}
			if (visualQualityDropDown != null)
			{
				visualQualityDropDown.HideDropDown();
			}
			if (whiteboardSensitivityDropDown != null)
			{
				whiteboardSensitivityDropDown.HideDropDown();
			}
			if (screenshotResolutionDropDown != null)
			{
				screenshotResolutionDropDown.HideDropDown();
			}

			generalSettingsMenuView.HidePowerSaveModeDropdown();

			// Because the flag is reset on each enable, at most one telemetry event is sent per
			// open/close cycle, however many settings were changed.
			if (isSettingsChanged)
			{
				EventBus.TriggerEvent(new TelemetrySettingsChangedEvent("General"));
			}
		}

        /// <summary>
        /// Refreshes a toggle when a settings change is announced on the event bus, re-reading the
        /// value from the model. Only these five item ids are handled, and a language change
        /// re-localizes the view. Any other id is ignored.
        /// </summary>
        void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
		{
			if (theEvent.settingItemId == SettingsItemId.AlwaysAskWhenLeaveMeeting)
			{
				generalSettingsMenuView.ToggleAlwaysAskWhenLeaveMeeting(generalSettingsMenuModel.AlwaysAskWhenLeaveMeeting);
			}
			else if (theEvent.settingItemId == SettingsItemId.AlwaysAskStaySignin)
			{
				generalSettingsMenuView.ToggleAlwaysAskStaySignin(generalSettingsMenuModel.AlwaysAskStaySignin);
			}
			else if (theEvent.settingItemId == SettingsItemId.AlwaysAskWhenQuittingApp)
			{
				generalSettingsMenuView.ToggleAlwaysAskWhenQuittingApp(generalSettingsMenuModel.AlwaysAskWhenQuittingApp);
			}
			else if (theEvent.settingItemId == SettingsItemId.VersionCheck)
			{
				generalSettingsMenuView.ToggleAlwaysAskVersionCheck(generalSettingsMenuModel.AlwaysAskVersionCheck);
			}
			else if (theEvent.settingItemId == SettingsItemId.Language)
			{
				generalSettingsMenuView.ChangeLanguage();
			}
		}

		public void OnSyncMenuAutoClosePressed()
		{
		}

		public void OnPanelDefaultSizeSelected(int percentage)
		{
		}

		public void OnAutoClosePanelPressed()
		{
		}

		/// <summary>
		/// Called with the dropdown index. The index is cast to the visibility enum; the view is
		/// not re-toggled because the dropdown already shows the choice.
		/// </summary>
		public void OnNameplateCardSettingChanged(int index)
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.NameplateCardSetting = (NameCardController.VisibilityMode)index;
			EventBus.TriggerEvent(new TelemetrySetNameCardModeEvent((NameCardController.VisibilityMode)index));
		}

		/// <summary>
		/// Button variant of the name card choice. Unlike the dropdown path, it pushes the new mode
		/// to the view so the button states update.
		/// </summary>
		public void OnNameplateCardAlwaysShowPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.NameplateCardSetting = NameCardController.VisibilityMode.AlwaysShow;
			generalSettingsMenuView.ToggleNameplateCard(generalSettingsMenuModel.NameplateCardSetting);
			EventBus.TriggerEvent(new TelemetrySetNameCardModeEvent(NameCardController.VisibilityMode.AlwaysShow));
		}

		public void OnNameplateCardAutoPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.NameplateCardSetting = NameCardController.VisibilityMode.Automatic;
			generalSettingsMenuView.ToggleNameplateCard(generalSettingsMenuModel.NameplateCardSetting);
			EventBus.TriggerEvent(new TelemetrySetNameCardModeEvent(NameCardController.VisibilityMode.Automatic));
		}

		public void OnNameplateCardAlwaysHidePressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.NameplateCardSetting = NameCardController.VisibilityMode.AlwaysHide;
			generalSettingsMenuView.ToggleNameplateCard(generalSettingsMenuModel.NameplateCardSetting);
			EventBus.TriggerEvent(new TelemetrySetNameCardModeEvent(NameCardController.VisibilityMode.AlwaysHide));
		}

		/// <summary>
		/// Marks a change even when the same option is picked again. Quality and frame-rate
		/// settings are reapplied only when the index differs from the stored one, which avoids
		/// redundant work.
		/// </summary>
		public void OnVisualQualityChanged(int index)
		{
			isSettingsChanged = true;

			// To prevent from changing setting again if user choose same setting in dropdown list.
			if (index != (int)generalSettingsMenuModel.VisualQualitySetting)
			{
				QualityUtils.SetVisualQuality((VisualQuality)index);

				// Only in non-VR mode is the target frame rate also adjusted for the newly chosen
				// quality.
				if (CommonComponent.VRSystem.instance.IsNonVRMode)
				{
					NoneVRPlayerUtils.SetTargetFrameRateForViewerMode((VisualQuality)index);
				}

				// Written after the quality has been applied, so the comparison above still sees
				// the previous value while applying.
				generalSettingsMenuModel.VisualQualitySetting = (VisualQuality)index;
			}
		}

		public void OnLowQualityModePressed()
		{
		}

		/// <summary>
		/// Stores the dropdown index as the resolution type without range checks, so the option
		/// list order built in `OnEnable` defines the meaning.
		/// </summary>
		public void OnScreenshotResolutionChanged(int index)
		{
			isSettingsChanged = true;

			generalSettingsMenuModel.ScreenshotResolutionSetting = (ScreenshotResolutionType)index;
		}

		/// <summary>
		/// Flips the model value and pushes it to the view; this handler leaves `isSettingsChanged`
		/// untouched.
		/// </summary>
		public void OnAlwaysAskStaySigninPressed()
		{
			generalSettingsMenuModel.AlwaysAskStaySignin = !generalSettingsMenuModel.AlwaysAskStaySignin;
			generalSettingsMenuView.ToggleAlwaysAskStaySignin(generalSettingsMenuModel.AlwaysAskStaySignin);
		}

		/// <summary>
		/// Same pattern as the toggle handlers that follow: mark the session as changed, invert the
		/// model value, then show the new value in the view.
		/// </summary>
		public void OnAlwaysAskWhenLeaveMeetingPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskWhenLeaveMeeting = !generalSettingsMenuModel.AlwaysAskWhenLeaveMeeting;
			generalSettingsMenuView.ToggleAlwaysAskWhenLeaveMeeting(generalSettingsMenuModel.AlwaysAskWhenLeaveMeeting);
		}

		public void OnAlwaysAskWhenQuittingAppPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskWhenQuittingApp = !generalSettingsMenuModel.AlwaysAskWhenQuittingApp;
			generalSettingsMenuView.ToggleAlwaysAskWhenQuittingApp(generalSettingsMenuModel.AlwaysAskWhenQuittingApp);
		}

		public void OnAlwaysAskWhenDetectDifferentHeightPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight = !generalSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight;
			generalSettingsMenuView.ToggleAlwaysAskWhenDetectDifferentHeight(generalSettingsMenuModel.AlwaysAskWhenDetectDifferentHeight);
		}

		public void OnFacialTrackingPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.FacialTracking = !generalSettingsMenuModel.FacialTracking;
			generalSettingsMenuView.ToggleFacialTracking(generalSettingsMenuModel.FacialTracking);
		}

		public void OnAlwaysAskVersionCheckPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskVersionCheck = !generalSettingsMenuModel.AlwaysAskVersionCheck;
			generalSettingsMenuView.ToggleAlwaysAskVersionCheck(generalSettingsMenuModel.AlwaysAskVersionCheck);
		}

		public void OnFakeChairReminderPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.VirtualChairSafetyReminder = !generalSettingsMenuModel.VirtualChairSafetyReminder;
			generalSettingsMenuView.ToogleVirtualChairSafetyReminder(generalSettingsMenuModel.VirtualChairSafetyReminder);
		}

		public void OnAlwaysAskWhenClearWhiteboardCanvasPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskWhenClearWhiteboardCanvas = !generalSettingsMenuModel.AlwaysAskWhenClearWhiteboardCanvas;
			generalSettingsMenuView.ToggleAlwaysAskWhenClearWhiteboardCanvas(generalSettingsMenuModel.AlwaysAskWhenClearWhiteboardCanvas);
		}

		public void OnAlwaysAskWhenDeleteWhiteboardPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysAskWhenDeleteWhiteboard = !generalSettingsMenuModel.AlwaysAskWhenDeleteWhiteboard;
			generalSettingsMenuView.ToggleAlwaysAskWhenDeleteWhiteboard(generalSettingsMenuModel.AlwaysAskWhenDeleteWhiteboard);
		}

		public void OnHandTrackingressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.HandTracking = !generalSettingsMenuModel.HandTracking;
			generalSettingsMenuView.ToggleHandTracking(generalSettingsMenuModel.HandTracking);
		}

		/// <summary>
		/// Index 0 sets high sensitivity and index 1 sets low. Any other index leaves the model
		/// unchanged but still marks the session as changed.
		/// </summary>
		public void OnWhiteboardSensitivityChanged(int index)
		{
			isSettingsChanged = true;
			if (index == 0)
			{
				generalSettingsMenuModel.WhiteboardHighSensitivity = true;
			}
			else if (index == 1)
			{
				generalSettingsMenuModel.WhiteboardHighSensitivity = false;
			}
		}

		/// <summary>
		/// Ignores movements under 0.01. For example, with a baseline of 0.50, a value of 0.505 is
		/// dropped, while 0.52 becomes the new baseline and closes any open dropdowns.
		/// </summary>
		public void OnScrollValueChanged(float value)
		{
			if (Mathf.Abs(value - prevScrollValue) < 0.01)
			{
				return;
			}
			prevScrollValue = value;

			OnPageScrolled();
		}

		/// <summary>
		/// Closes only the dropdowns that are expanded and always hides the power save dropdown, so
		/// a list never floats away from its field while the page scrolls.
		/// </summary>
		public void OnPageScrolled()
		{
			if (nameCardDropDown != null && nameCardDropDown.IsExpanded())
			{
				nameCardDropDown.HideDropDown();
			}
			if (visualQualityDropDown != null && visualQualityDropDown.IsExpanded())
			{
				visualQualityDropDown.HideDropDown();
			}
			if (whiteboardSensitivityDropDown != null && whiteboardSensitivityDropDown.IsExpanded())
			{
				whiteboardSensitivityDropDown.HideDropDown();
			}
			if (screenshotResolutionDropDown != null && screenshotResolutionDropDown.IsExpanded())
			{
				screenshotResolutionDropDown.HideDropDown();
			}
			generalSettingsMenuView.HidePowerSaveModeDropdown();
		}

		/// <summary>
		/// Same closing sequence as `OnPageScrolled`, exposed so other code can close every
		/// dropdown without a scroll event.
		/// </summary>
		public void HideAllDropDown()
		{
			if (nameCardDropDown != null && nameCardDropDown.IsExpanded())
			{
				nameCardDropDown.HideDropDown();
			}
			if (visualQualityDropDown != null && visualQualityDropDown.IsExpanded())
			{
				visualQualityDropDown.HideDropDown();
			}
			if (whiteboardSensitivityDropDown != null && whiteboardSensitivityDropDown.IsExpanded())
			{
				whiteboardSensitivityDropDown.HideDropDown();
			}
			if (screenshotResolutionDropDown != null && screenshotResolutionDropDown.IsExpanded())
			{
				screenshotResolutionDropDown.HideDropDown();
			}
			generalSettingsMenuView.HidePowerSaveModeDropdown();
		}

		public void GoToScreenshotResolutionSection()
		{
			generalSettingsMenuView.GoToScreenshotResolutionSection();
		}

		public void OnPodressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.Pod = !generalSettingsMenuModel.Pod;
			generalSettingsMenuView.TogglePod(generalSettingsMenuModel.Pod);
		}

		public void OnTransitionAnimationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.TransitionAnimation = !generalSettingsMenuModel.TransitionAnimation;
			generalSettingsMenuView.ToggleTransitionAnimation(generalSettingsMenuModel.TransitionAnimation);
		}

		public void OnAutoClosePortalsPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AutoClosePortals = !generalSettingsMenuModel.AutoClosePortals;
			generalSettingsMenuView.ToggleAutoClosePortals(generalSettingsMenuModel.AutoClosePortals);
		}

		public void OnAutoLockRemoveVisitorsPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AutoLockRemoveVisitors = !generalSettingsMenuModel.AutoLockRemoveVisitors;
			generalSettingsMenuView.ToggleAutoLockRemoveVisitors(generalSettingsMenuModel.AutoLockRemoveVisitors);
		}

		public void OnResumeBackToViversePressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.ResumeBackToViverse = !generalSettingsMenuModel.ResumeBackToViverse;
			generalSettingsMenuView.ToggleResumeBackToViverse(generalSettingsMenuModel.ResumeBackToViverse);
		}

		public void OnNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.Notification = !generalSettingsMenuModel.Notification;
			generalSettingsMenuView.ToggleNotification(generalSettingsMenuModel.Notification);
		}

		public void OnFriendRequestReceivedNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.FriendRequestReceivedNotification = !generalSettingsMenuModel.FriendRequestReceivedNotification;
			generalSettingsMenuView.ToggleFriendRequestReceivedNotification(generalSettingsMenuModel.FriendRequestReceivedNotification);
		}

		public void OnFriendRequestAcceptedNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.FriendRequestAcceptedNotification = !generalSettingsMenuModel.FriendRequestAcceptedNotification;
			generalSettingsMenuView.ToggleFriendRequestAcceptedNotification(generalSettingsMenuModel.FriendRequestAcceptedNotification);
		}

		public void OnNewChatMsgNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.NewChatMsgNotification = !generalSettingsMenuModel.NewChatMsgNotification;
			generalSettingsMenuView.ToggleNewChatMsgNotification(generalSettingsMenuModel.NewChatMsgNotification);
		}

		public void OnMeetingStartedNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.MeetingStartedNotification = !generalSettingsMenuModel.MeetingStartedNotification;
			generalSettingsMenuView.ToggleMeetingStartedNotification(generalSettingsMenuModel.MeetingStartedNotification);
		}

		public void OnParticipantActivityNotificationPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.ParticipantActivityNotification = !generalSettingsMenuModel.ParticipantActivityNotification;
			generalSettingsMenuView.ToggleParticipantActivityNotification(generalSettingsMenuModel.ParticipantActivityNotification);
		}

		public void OnAskTurnOnLiveCaptionsWhenSwitchSpacePressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AskTurnOnLiveCaptionsWhenSwitchSpace = !generalSettingsMenuModel.AskTurnOnLiveCaptionsWhenSwitchSpace;
			generalSettingsMenuView.ToggleAskTurnOnLiveCaptionsWhenSwitchSpace(generalSettingsMenuModel.AskTurnOnLiveCaptionsWhenSwitchSpace);
		}

		/// <summary>
		/// Checks the major version before the minor one, so at most one dialog is requested. The
		/// settings menu is then closed through the force-close event in either case.
		/// </summary>
		public void OnUpdateVersionButtonPressed()
		{
			isSettingsChanged = true;

			if (!VRMeetingVersionControlManager.instance.IsMajorVersionValid)
			{
				VRMeetingVersionControlManager.instance.CheckToShowMajorDialog();
			}
			else if (!VRMeetingVersionControlManager.instance.IsMinorVersionValid)
			{
				VRMeetingVersionControlManager.instance.CheckMinorVersionDialog();
			}

			EventBus.TriggerEvent(new PDSForceCloseSettingsMenuEvent(false));
		}

		/// <summary>
		/// Polling callback scheduled with `Invoke`. While the version is still unknown it
		/// reschedules itself one second later. Once known it fills the update area the same way
		/// `OnEnable` does, including the macOS readiness check. `OnDisable` cancels any pending
		/// call.
		/// </summary>
		void IsVersionCheckReady()
		{
			Debug.Log(string.Format("[PDSGeneralSettingsMenuController::IsVersionCheckReady] Got version: {0}.", VRMeetingVersionControlManager.instance.IsGotVersion));

			if (VRMeetingVersionControlManager.instance.IsGotVersion)
			{
				bool isLvcVersion = VRMeetingVersionControlManager.instance.IsViverseHomeVersionVaild;

				if (isLvcVersion)
				{
					generalSettingsMenuView.ShowUpToDateText();
					generalSettingsMenuView.EnableUpdateVersionButton(false);
				}
				else
				{
					generalSettingsMenuView.ShowNewVersionNumber(VRMeetingVersionControlManager.instance.LatestVersion);

					if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
					{
						bool isReady = VRMeetingMacUpdateManager.instance != null ? VRMeetingMacUpdateManager.instance.IsTargetDmgReady : false;
						generalSettingsMenuView.EnableUpdateVersionButton(isReady);
					}
					else generalSettingsMenuView.EnableUpdateVersionButton(true);
				}
			}
			else Invoke("IsVersionCheckReady", 1.0f);
		}

		public void OnUiAlwaysOnPressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.AlwaysShowUi = !generalSettingsMenuModel.AlwaysShowUi;
			generalSettingsMenuView.ToggleUiAlwaysOn(generalSettingsMenuModel.AlwaysShowUi);
		}

		/// <summary>
		/// Reads the dropdown's current value and saves it only when it differs from the stored
		/// period. For example, a stored 30 and a selected 60 saves 60; a selected 30 does nothing.
		/// </summary>
		public void UpdatePowerSaveDropDownList()
		{
			int returnValue = generalSettingsMenuView.GetPowerSaveDropDownValue();

			Debug.Log("[PDSGeneralSettingsMenuController::UpdatePowerSaveDropDownList] value:" + returnValue.ToString());

			if (PDSSettingsUtils.GetViewerPowerSavePeriod() != returnValue)
			{
				// value: 10, 30, 60, 300, 600, 99999
				switch (returnValue)
				{
					case 10:
					case 30:
					case 60:
					case 300:
					case 600:
					case 99999:
						PDSSettingsUtils.SaveViewerPowerSavePeriod(returnValue, true);
						break;
					default:
						Debug.LogError("[PDSGeneralSettingsMenuController::UpdatePowerSaveDropDownList] Power save selection is not defined.");
						break;
				}
			}
		}

		public void OnDynamicFrameRatePressed()
		{
			isSettingsChanged = true;
			generalSettingsMenuModel.DynamicFrameRate = !generalSettingsMenuModel.DynamicFrameRate;
			generalSettingsMenuView.ToggleDynamicFrameRate(generalSettingsMenuModel.DynamicFrameRate);
		}
    }
}
