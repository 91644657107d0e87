/*
 * Tracks the local user's personal-space zone and each remote user's zone, and shows remote zones
 * as scaled scene objects. Local state sits in static fields that Awake sets from saved settings
 * and event-bus handlers later change; each handler writes the state to the user's own
 * SafeZoneInfo and broadcasts it. Incoming messages are copied onto each online user's
 * SafeZoneInfo. Update reads that info every frame to place, scale and show or hide one object per
 * remote user. Seat and 360-video handlers turn the zone off and later back on, using a snapshot
 * of the enabled flag taken by whichever of the two starts first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Dialog;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.SafeZone;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.Movie;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Menu;
using VRMeeting.Multiplayer;
using VRMeeting.SavedData;
using VRMeeting.Table;
using VRMeeting.Telemetry;
using VRMeeting.Tutorial;
using VRMeeting.Users;
using VRMeeting.Altatro.Tutorial;

namespace VRMeeting.SafeZone
{
	/// <summary>
	/// Subscriptions are tied to OnEnable and OnDisable, so handlers run only while the component
	/// is enabled. Awake runs before either and creates the dictionary that Update and the join and
	/// leave handlers use.
	/// </summary>
	public class SafeZoneDevice : MonoBehaviour
	{
		/// <summary>
		/// Instantiated on demand and centred under the local head each frame. Its scale is the
		/// radius on x and z and 1 on y.
		/// </summary>
		[SerializeField] private GameObject safeZoneVisualizationPrefab;
		[SerializeField] private GameObject safeZoneObjectVrModePrefab;
		[SerializeField] private GameObject safeZoneObjectViewerModePrefab;
		/// <summary>
		/// Y scale applied to every remote zone object on each Update. OnSetSafeZoneHeight changes
		/// it at runtime, and it is never sent to other users.
		/// </summary>
		[SerializeField] private float safeZoneHeight = 0.2f;
		/// <summary>
		/// Parking spot far outside the scene for objects whose owner has no pose yet, so they stay
		/// out of view without being destroyed.
		/// </summary>
		private readonly Vector3 defaultPosition = new Vector3(-10000f, -10000f, -10000f);
		private GameObject safeZoneVisualizationObject;
		/// <summary>
		/// One object per remote user id, added in Awake or on join and destroyed and removed on
		/// leave. A duplicate id is skipped rather than replaced.
		/// </summary>
		private Dictionary<string, GameObject> safeZoneObjectDictionary;
		/// <summary>
		/// When true, most handlers return early and enabling is refused. It is static, so one
		/// value is shared by every instance and outlives this component.
		/// </summary>
		public static bool ForceDisableSafeZoneFeature = false;
		/// <summary>
		/// Awake sets it to 0.7 for Personal or unrecognised size types and to 1 for Social;
		/// OnSetSafeZoneDistance can set it to any distance. The value is used directly as the x
		/// and z scale.
		/// </summary>
		public static float SelfSafeZoneRadius;
		public static bool SelfEnableSafeZone = false;
		/// <summary>
		/// This flag and the one below are stored by their handlers but read nowhere in this class.
		/// </summary>
		public static bool SelfSafeZoneMute = false;
		public static bool SelfSafeZoneHideNameCard = false;

		/// <summary>
		/// Enabled flag captured when a seat or 360 video begins, before either turns the zone off,
		/// so that OnExit360Video knows whether to restore it.
		/// </summary>
		private bool originalSelfEnableSafeZone;
		/// <summary>
		/// These two flags track the states that can suspend the zone. Each guards the other's
		/// snapshot, so an overlapping seat and video do not overwrite the value from before the
		/// suspension.
		/// </summary>
		private bool isWatching360Video = false;
		private bool isEnteringSeat = false;

		/// <summary>
		/// Limits the seat-entry auto-disable and its dialog to once per component lifetime; later
		/// seat entries leave the zone on.
		/// </summary>
		private bool alreadyShowDisableSafeZoneDialog = false;

		/// <summary>
		/// The prefab is chosen at instantiation time, so objects already in the dictionary keep
		/// the prefab of the mode they were made in.
		/// </summary>
		private GameObject SafeZoneObjectPrefab {
			get {
				if (VRSystem.instance.IsNonVRMode) {
					// For viewer mode.
					return safeZoneObjectViewerModePrefab;
				} else {
					// For vr mode.
					return safeZoneObjectVrModePrefab;
				}
			}
		}

		private void Awake()
		{
			safeZoneObjectDictionary = new Dictionary<string, GameObject>();
			// Creates a parked object for each online user and asks each of them to send their
			// zone state. Replies are handled by OnReceiveOtherUserSafeZoneEvent, which is
			// subscribed in OnEnable after Awake.
			foreach (var user in VRMeetingDataManager.instance.UsersData.AllOnlineUsers)
			{
				var otherUserId = user.Profile.Id;
				if (safeZoneObjectDictionary.ContainsKey(otherUserId) == false)
				{
					var safeZoneObject = Instantiate(SafeZoneObjectPrefab, defaultPosition, Quaternion.identity);
					safeZoneObjectDictionary.Add(otherUserId, safeZoneObject);
				}
				Debug.Log($"[SafeZoneDevice::Awake] SendRequestSafeZoneMessage to {otherUserId}");
				VRMeetingMultiplayerManager.instance.SendRequestSafeZoneMessage(otherUserId);
			}
			// The zone is enabled only if the saved setting is on, the feature is not forced off
			// and the app is in VR mode; in non-VR mode this is always false.
			SelfEnableSafeZone = PDSSettingsUtils.GetSafeZone() && !ForceDisableSafeZoneFeature && !VRSystem.instance.IsNonVRMode;
			var safeZoneSizeType = PDSSettingsUtils.GetSafeZoneSizeType();
			// Personal and any unrecognised type fall through to 0.7; Social gives 1.
			switch (safeZoneSizeType) {
				case SafeZoneSizeType.Personal:
				default:
					SelfSafeZoneRadius = 0.7f;
					break;
				case SafeZoneSizeType.Social:
					SelfSafeZoneRadius = 1f;
					break;
			}
			// Only an enabled zone is announced. A disabled user stays silent, and the other
			// users' Update treats the missing info as disabled.
			if (SelfEnableSafeZone)
			{
				VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
			}
			// When the first-time progress flag is unset, it is marked done at once, saved and
			// logged as accepted, without opening the first-time dialog.
			if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingSafeZone == false)
			{
				OnFtuDialogConfirmClicked();
			}
		}

		/// <summary>
		/// Every subscription here needs its matching removal in OnDisable, or the event bus keeps
		/// calling a disabled or destroyed component.
		/// </summary>
		private void OnEnable()
		{
			CommonComponent.EventBus.StartListeningEvent<EnableSafeZoneEvent>(OnEnableSafeZone);
			CommonComponent.EventBus.StartListeningEvent<DisableSafeZoneEvent>(OnDisableSafeZone);
			CommonComponent.EventBus.StartListeningEvent<EnableSafeZoneVisualizationEvent>(OnEnableSafeZoneVisualization);
			CommonComponent.EventBus.StartListeningEvent<DisableSafeZoneVisualizationEvent>(OnDisableSafeZoneVisualization);
			CommonComponent.EventBus.StartListeningEvent<SetSafeZoneDistanceEvent>(OnSetSafeZoneDistance);
			CommonComponent.EventBus.StartListeningEvent<SetSafeZoneHeightEvent>(OnSetSafeZoneHeight);
			CommonComponent.EventBus.StartListeningEvent<SetSafeZoneMuteEvent>(OnSetSafeZoneMute);
			CommonComponent.EventBus.StartListeningEvent<SetSafeZoneNameCardEvent>(OnSetSafeZoneNameCard);
			CommonComponent.EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
			CommonComponent.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			CommonComponent.EventBus.StartListeningEvent<VRMeetingMultiplayerSafeZoneEvent>(OnReceiveOtherUserSafeZoneEvent);
			CommonComponent.EventBus.StartListeningEvent<VRMeetingMultiplayerRequestSafeZoneEvent>(OnReceiveOtherUserRequestSafeZoneEvent);
			CommonComponent.EventBus.StartListeningEvent<LockToSeatEvent>(OnLockToSeat);
			CommonComponent.EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(OnRequestTeleportEnterSeat);
			CommonComponent.EventBus.StartListeningEvent<RequestTeleportExitSeatEvent>(OnRequestTeleportExitSeat);
			CommonComponent.EventBus.StartListeningEvent<Enter360VideoEvent>(OnEnter360Video);
			CommonComponent.EventBus.StartListeningEvent<Exit360VideoEvent>(OnExit360Video);
		}

		private void OnDisable()
		{
			CommonComponent.EventBus.StopListeningEvent<EnableSafeZoneEvent>(OnEnableSafeZone);
			CommonComponent.EventBus.StopListeningEvent<DisableSafeZoneEvent>(OnDisableSafeZone);
			CommonComponent.EventBus.StopListeningEvent<EnableSafeZoneVisualizationEvent>(OnEnableSafeZoneVisualization);
			CommonComponent.EventBus.StopListeningEvent<DisableSafeZoneVisualizationEvent>(OnDisableSafeZoneVisualization);
			CommonComponent.EventBus.StopListeningEvent<SetSafeZoneDistanceEvent>(OnSetSafeZoneDistance);
			CommonComponent.EventBus.StopListeningEvent<SetSafeZoneHeightEvent>(OnSetSafeZoneHeight);
			CommonComponent.EventBus.StopListeningEvent<SetSafeZoneMuteEvent>(OnSetSafeZoneMute);
			CommonComponent.EventBus.StopListeningEvent<SetSafeZoneNameCardEvent>(OnSetSafeZoneNameCard);
			CommonComponent.EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
			CommonComponent.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			CommonComponent.EventBus.StopListeningEvent<VRMeetingMultiplayerSafeZoneEvent>(OnReceiveOtherUserSafeZoneEvent);
			CommonComponent.EventBus.StopListeningEvent<VRMeetingMultiplayerRequestSafeZoneEvent>(OnReceiveOtherUserRequestSafeZoneEvent);
			CommonComponent.EventBus.StopListeningEvent<LockToSeatEvent>(OnLockToSeat);
			CommonComponent.EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnRequestTeleportEnterSeat);
			CommonComponent.EventBus.StopListeningEvent<RequestTeleportExitSeatEvent>(OnRequestTeleportExitSeat);
			CommonComponent.EventBus.StopListeningEvent<Enter360VideoEvent>(OnEnter360Video);
			CommonComponent.EventBus.StopListeningEvent<Exit360VideoEvent>(OnExit360Video);
		}

		/// <summary>
		/// This is the only place that moves, scales and toggles zone objects; the handlers just
		/// change the data it reads each frame.
		/// </summary>
		private void Update()
		{
			if (safeZoneVisualizationObject != null)
			{
				// The own zone follows the head's x and z but stays at the rig's floor height, so
				// head height never lifts it off the floor.
				var worldRigPosition = VRSystem.instance.CameraRigRoot.transform.position;
				var hmdPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
				safeZoneVisualizationObject.transform.position = new Vector3(hmdPosition.x, worldRigPosition.y, hmdPosition.z);
			}
			foreach (var keyValue in safeZoneObjectDictionary)
			{
				var otherUserId = keyValue.Key;
				var safeZoneObject = keyValue.Value;
				// Users without a pose are parked at defaultPosition rather than hidden, because
				// visibility is decided separately below.
				var otherPlayerPosition = GetOtherPlayerPosition(otherUserId);
				if (otherPlayerPosition.HasValue)
				{
					safeZoneObject.transform.position = otherPlayerPosition.Value;
				}
				else
				{
					safeZoneObject.transform.position = defaultPosition;
				}
				// A missing user or a missing SafeZoneInfo counts as disabled with radius 0;
				// otherwise the received values are used. For example, radius 0.7 with the default
				// height gives a scale of (0.7, 0.2, 0.7).
				var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(otherUserId);
				var enableSafeZone = false;
				var safeZoneRadius = 0f;
				if (user == null)
				{
					enableSafeZone = false;
					safeZoneRadius = 0f;
				}
				else if (user.SafeZoneInfo == null)
				{
					enableSafeZone = false;
					safeZoneRadius = 0f;
				}
				else
				{
					enableSafeZone = user.SafeZoneInfo.IsSafeZoneEnabled;
					safeZoneRadius = user.SafeZoneInfo.SafeZoneRadius;
				}
				safeZoneObject.transform.localScale = new Vector3(safeZoneRadius, safeZoneHeight, safeZoneRadius);
				// SetActive is called only when the state actually changes, not on every frame.
				if (enableSafeZone)
				{
					if (safeZoneObject.activeSelf == false)
					{
						safeZoneObject.SetActive(true);
					}
				}
				else
				{
					if (safeZoneObject.activeSelf == true)
					{
						safeZoneObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Waits one second. If the first-time flag is still unset, it then polls each frame until
		/// the survival guide is done and no settings menu is open, and only then opens the
		/// first-time dialog.
		/// </summary>
		private IEnumerator DelayShowFtuDialog()
		{
			yield return new WaitForSeconds(1f);
			if (VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingSafeZone == false)
			{
				Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] progressInMeetingSafeZone is false. Wait and show ftu dialog.");
				if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
				{
					Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] Personal office room.");
					// Wait for survival guide to be passed or skipped.
					var survivalGuidePassed = TutorialFundation.IsSurvivalGuidePassedOrSkipped;
					var isSettingsMenuExist = PDSSettingsMenuHelper.IsSettingsMenuExist();
					Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] Wait for survival guide.");
					while ((survivalGuidePassed == false) || (isSettingsMenuExist == true))
					{
						survivalGuidePassed = TutorialFundation.IsSurvivalGuidePassedOrSkipped;
						isSettingsMenuExist = PDSSettingsMenuHelper.IsSettingsMenuExist();
						yield return null;
					}
				}
				else
				{
					Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] Normal room.");
					// Other rooms read the pass flag for personal spaces or for normal rooms. The
					// flag is re-read every frame because it can change while waiting.
					var wannaSkipSurvivalGuide = false;
					if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
					{
						wannaSkipSurvivalGuide = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed;
					}
					else
					{
						wannaSkipSurvivalGuide = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
					}
					var isSettingsMenuExist = PDSSettingsMenuHelper.IsSettingsMenuExist();
					Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] Wait for survival guide.");
					// This parses as (not passed and not skipped) or (menu open), because && binds
					// tighter than ||. An open settings menu therefore keeps the wait going even
					// after the guide is done.
					while ((wannaSkipSurvivalGuide == false) && (TutorialDevice.WannaSkipSurvivalGuide == false) || (isSettingsMenuExist == true))
					{
						if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
						{
							wannaSkipSurvivalGuide = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed;
						}
						else
						{
							wannaSkipSurvivalGuide = VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
						}
						isSettingsMenuExist = PDSSettingsMenuHelper.IsSettingsMenuExist();
						yield return null;
					}
				}
				Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] Show dialog.");
				ShowFtuDialog(OnFtuDialogConfirmClicked, OnFtuDialogCancelClicked);
			}
			else
			{
				Debug.Log($"[SafeZoneDevice::DelayShowFtuDialog] progressInMeetingSafeZone is true. No need to show ftu dialog.");
			}
		}

		/// <summary>
		/// Opens a ConfirmCancel dialog with the id SafeZoneFtuDialog, passes the two callbacks
		/// through, and records a telemetry funnel page event each time it opens.
		/// </summary>
		private void ShowFtuDialog(System.Action confirmButtonCallback, System.Action cancelButtonCallback)
		{
			var title = "STRING_MessageMenu_Title_NewFeature";
			var message = "STRING_MessageMenu_Message_NewFeature";
			var confirmBtn = "STRING_MessageMenu_Btn_TryItNow";
			var cancelBtn = "STRING_MessageMenu_Btn_NotNow";
			var isCenter = true;
			VRMeetingDialogManager.instance.OpenDialog("SafeZoneFtuDialog",
				VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
				title, message, confirmBtn, cancelBtn,  confirmButtonCallback, cancelButtonCallback, isCenter);
			EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Dialog_New_Feature_Available));
		}

		/// <summary>
		/// Setting and saving the progress flag is what stops Awake and DelayShowFtuDialog from
		/// offering the dialog again.
		/// </summary>
		private void OnFtuDialogConfirmClicked()
		{
			Debug.Log($"[SafeZoneDevice::OnFtuDialogConfirmClicked] Open settings menu.");
			VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingSafeZone = true;
			VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
			EventBus.TriggerEvent(new TelemetryDialogDecisionEvent("Dialog_New_Feature_SafeZone", true));
		}

		/// <summary>
		/// Leaves the progress flag unset, so the first-time offer can come back; only telemetry is
		/// recorded.
		/// </summary>
		private void OnFtuDialogCancelClicked()
		{
			Debug.Log($"[SafeZoneDevice::OnFtuDialogCancelClicked]");
			EventBus.TriggerEvent(new TelemetryDialogDecisionEvent("Dialog_New_Feature_SafeZone", false));
			EventBus.TriggerEvent(new TelemetryFunnelPageEvent(VRMeetingTelemetryDefinition.Funnel.VR_Page_Dialog_Close));
		}

		/// <summary>
		/// Shown from seat entry after the zone has already been turned off; its two buttons decide
		/// whether it stays off.
		/// </summary>
		private void ShowDisableSafeZoneDialog()
		{
			var title = "STRING_MessageMenu_Title_Disable_Safezone";
			var message = "STRING_MessageMenu_Message_Disable_Safezone";
			var confirmBtn = "STRING_MessageMenu_Btn_Disable";
			var cancelBtn = "STRING_MessageMenu_Btn_MaybeNot";
			var isCenter = true;
			VRMeetingDialogManager.instance.OpenDialog("DisableSafeZoneDialog",
				VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmCancel,
				title, message, confirmBtn, cancelBtn,  OnDisableSafeZoneDialogConfirmClicked, OnDisableSafeZoneDialogCancelClicked, isCenter);
		}

		/// <summary>
		/// Saves the off setting again; the zone itself is already disabled.
		/// </summary>
		private void OnDisableSafeZoneDialogConfirmClicked()
		{
			Debug.Log($"[SafeZoneDevice::OnDisableSafeZoneDialogConfirmClicked] Keep it as disable.");
			VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = false;
			VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
		}

		/// <summary>
		/// Saves the setting as on and raises EnableSafeZoneEvent. OnEnableSafeZone handles that
		/// event and broadcasts, unless the feature is forced off or the app is in non-VR mode.
		/// </summary>
		private void OnDisableSafeZoneDialogCancelClicked()
		{
			Debug.Log($"[SafeZoneDevice::OnDisableSafeZoneDialogCancelClicked] Enable it back.");
			VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = true;
			VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
			EventBus.TriggerEvent(new EnableSafeZoneEvent());
		}

		/// <summary>
		/// Single-button dialog with a checkbox and no cancel callback; its confirm callback only
		/// logs.
		/// </summary>
		private void ShowEnableSafeZoneDialog()
		{
			var title = "STRING_MessageMenu_Title_Enable_Safezone";
			var message = "STRING_MessageMenu_Message_Enable_Safezone";
			var okButton = "STRING_MessageMenu_Btn_GotIt";
			var isCentered = true;
			VRMeetingDialogManager.instance.OpenDialog("EnableSafeZoneDialog",
				VRMeetingDialogManager.DialogPriority.Info, VRMeetingDialogManager.DialogType.ConfirmWithCheckBox,
				title, message, okButton, null,  OnEnableSafeZoneDialogConfirmClicked, null, isCentered);
		}

		private void OnEnableSafeZoneDialogConfirmClicked()
		{
			Debug.Log($"[SafeZoneDevice::OnEnableSafeZoneDialogConfirmClicked] Confirm!");
		}

		/// <summary>
		/// A repeat call reuses the existing object, but it is always rescaled to the current
		/// radius.
		/// </summary>
		private void OnEnableSafeZoneVisualization(EnableSafeZoneVisualizationEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnEnableSafeZoneVisualization]");
			if (safeZoneVisualizationObject == null)
			{
				safeZoneVisualizationObject = Instantiate(safeZoneVisualizationPrefab);
			}
			safeZoneVisualizationObject.transform.localScale = new Vector3(SelfSafeZoneRadius, 1f, SelfSafeZoneRadius);
		}

		/// <summary>
		/// Can be called repeatedly. Resetting the field to null lets the next enable create a
		/// fresh object.
		/// </summary>
		private void OnDisableSafeZoneVisualization(DisableSafeZoneVisualizationEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnDisableSafeZoneVisualization]");
			if (safeZoneVisualizationObject != null)
			{
				Destroy(safeZoneVisualizationObject);
				safeZoneVisualizationObject = null;
			}
		}

		/// <summary>
		/// The refusal paths clear the flag but do not broadcast, so other users keep whatever
		/// state they last received.
		/// </summary>
		private void OnEnableSafeZone(EnableSafeZoneEvent theEvent)
		{
			Debug.LogError($"[SafeZoneDevice::OnEnableSafeZone]");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnEnableSafeZone] ForceDisableSafeZoneFeature, so do nothing.");
				SelfEnableSafeZone = false;
				return;
			}
			if (VRSystem.instance.IsNonVRMode)
			{
				Debug.Log($"[SafeZoneDevice::OnEnableSafeZone] IsNonVRMode, so do nothing.");
				SelfEnableSafeZone = false;
				return;
			}
			SelfEnableSafeZone = true;
			// Creates the user's own SafeZoneInfo on first use, then copies the flag and radius
			// into it before broadcasting to all users.
			if (VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo == null)
			{
				VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo = new UserSafeZoneInfo();
			}
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.IsSafeZoneEnabled = SelfEnableSafeZone;
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.SafeZoneRadius = SelfSafeZoneRadius;
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
		}

		/// <summary>
		/// Unlike enabling, the forced-off path returns without touching the flag. Otherwise it
		/// runs the same write-and-broadcast steps with enabled set to false.
		/// </summary>
		private void OnDisableSafeZone(DisableSafeZoneEvent theEvent)
		{
			Debug.LogError($"[SafeZoneDevice::OnDisableSafeZone]");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnEnableSafeZone] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			SelfEnableSafeZone = false;
			if (VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo == null)
			{
				VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo = new UserSafeZoneInfo();
			}
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.IsSafeZoneEnabled = SelfEnableSafeZone;
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.SafeZoneRadius = SelfSafeZoneRadius;
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
		}

		/// <summary>
		/// Broadcasts the new radius together with the current enabled flag, so other users learn
		/// the radius even while the zone is off.
		/// </summary>
		private void OnSetSafeZoneDistance(SetSafeZoneDistanceEvent theEvent)
		{
			Debug.LogError($"[SafeZoneDevice::OnSetSafeZoneDistance] Distance: {theEvent.distance}");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnSetSafeZoneDistance] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			SelfSafeZoneRadius = theEvent.distance;
			if (safeZoneVisualizationObject != null)
			{
				safeZoneVisualizationObject.transform.localScale = new Vector3(SelfSafeZoneRadius, 1f, SelfSafeZoneRadius);
			}
			if (VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo == null)
			{
				VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo = new UserSafeZoneInfo();
			}
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.IsSafeZoneEnabled = SelfEnableSafeZone;
			VRMeetingDataManager.instance.UsersData.Me.SafeZoneInfo.SafeZoneRadius = SelfSafeZoneRadius;
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
		}

		/// <summary>
		/// Affects only this client; other clients keep their own height value.
		/// </summary>
		private void OnSetSafeZoneHeight(SetSafeZoneHeightEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnSetSafeZoneHeight] Height: {theEvent.height}");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnSetSafeZoneHeight] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			safeZoneHeight = theEvent.height;
		}

		/// <summary>
		/// This handler and OnSetSafeZoneNameCard only store a static flag; nothing in this class
		/// acts on it.
		/// </summary>
		private void OnSetSafeZoneMute(SetSafeZoneMuteEvent theEvent)
		{
			Debug.LogError($"[SafeZoneDevice::OnSetSafeZoneMute] Mute: {theEvent.mute}");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnSetSafeZoneMute] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			SelfSafeZoneMute = theEvent.mute;
		}

		private void OnSetSafeZoneNameCard(SetSafeZoneNameCardEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnSetSafeZoneNameCard] Name card hide: {theEvent.hide}");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnSetSafeZoneNameCard] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			SelfSafeZoneHideNameCard = theEvent.hide;
		}

		/// <summary>
		/// Makes a parked object for the newcomer and sends the own state directly to them, even
		/// when the zone is disabled. It then starts a coroutine that rebroadcasts to everyone 10
		/// seconds later; each join starts its own coroutine.
		/// </summary>
		private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
		{
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnOtherPlayerJoinedRoom] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			if (safeZoneObjectDictionary.ContainsKey(theEvent.userId) == false)
			{
				var safeZoneObject = Instantiate(SafeZoneObjectPrefab, defaultPosition, Quaternion.identity);
				safeZoneObjectDictionary.Add(theEvent.userId, safeZoneObject);
			}
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessageToSpecificUser(theEvent.userId, SelfEnableSafeZone, SelfSafeZoneRadius);
			StartCoroutine(DelaySendSafeZoneMessage());
		}

		/// <summary>
		/// Looks the user up by user.Profile.Id. The null check covers an object already destroyed
		/// elsewhere, and the entry is removed either way.
		/// </summary>
		private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
		{
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnOtherPlayerLeftRoom] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			if (safeZoneObjectDictionary.ContainsKey(theEvent.user.Profile.Id) == true)
			{
				var safeZoneObject = safeZoneObjectDictionary[theEvent.user.Profile.Id];
				if (safeZoneObject != null)
				{
					Destroy(safeZoneObject);
				}
				safeZoneObjectDictionary.Remove(theEvent.user.Profile.Id);
			}
		}

		/// <summary>
		/// Fires when the local player joins. It creates one object per listed id that has none
		/// yet, then sends a single broadcast to all users.
		/// </summary>
		private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnPlayerJoinedRoom]");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnPlayerJoinedRoom] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			foreach (var userId in theEvent.usersId)
			{
				if (safeZoneObjectDictionary.ContainsKey(userId) == false)
				{
					var safeZoneObject = Instantiate(SafeZoneObjectPrefab, defaultPosition, Quaternion.identity);
					safeZoneObjectDictionary.Add(userId, safeZoneObject);
				}
			}
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
		}

		/// <summary>
		/// A single delayed rebroadcast; the flag and radius are read when it fires, not when it
		/// was started.
		/// </summary>
		private IEnumerator DelaySendSafeZoneMessage()
		{
			yield return new WaitForSeconds(10f);
			VRMeetingMultiplayerManager.instance.SendSafeZoneMessage(SelfEnableSafeZone, SelfSafeZoneRadius);
		}

		/// <summary>
		/// Answers only when the own zone is enabled. Otherwise the requester's info stays unset,
		/// which its Update reads as disabled.
		/// </summary>
		private void OnReceiveOtherUserRequestSafeZoneEvent(VRMeetingMultiplayerRequestSafeZoneEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnReceiveOtherUserRequestSafeZoneEvent] Sender user id: {theEvent.senderPlayerId}");
			if (SelfEnableSafeZone == true)
			{
				VRMeetingMultiplayerManager.instance.SendSafeZoneMessageToSpecificUser(theEvent.senderPlayerId, SelfEnableSafeZone, SelfSafeZoneRadius);
			}
		}

		/// <summary>
		/// Creates the sender's SafeZoneInfo if needed and overwrites both values, which Update
		/// applies on the next frame. A sender not in the online list is logged and its values are
		/// discarded.
		/// </summary>
		private void OnReceiveOtherUserSafeZoneEvent(VRMeetingMultiplayerSafeZoneEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnReceiveOtherUserSafeZoneEvent] User id: {theEvent.senderPlayerId}, enabledSafeZone: {theEvent.enabledSafeZone}, radius: {theEvent.safeZoneRadius}");
			if (ForceDisableSafeZoneFeature == true)
			{
				Debug.Log($"[SafeZoneDevice::OnReceiveOtherUserSafeZoneEvent] ForceDisableSafeZoneFeature, so do nothing.");
				return;
			}
			var user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.senderPlayerId);
			if (user != null)
			{
				if (user.SafeZoneInfo == null)
				{
					user.SafeZoneInfo = new UserSafeZoneInfo();
				}
				user.SafeZoneInfo.IsSafeZoneEnabled = theEvent.enabledSafeZone;
				user.SafeZoneInfo.SafeZoneRadius = theEvent.safeZoneRadius;
			}
			else
			{
				Debug.LogError($"[SafeZoneDevice::OnReceiveOtherUserSafeZoneEvent] Can not find online user with id: {theEvent.senderPlayerId}");
			}
		}

		/// <summary>
		/// On seat lock, takes the snapshot unless a video already did. Then, the first time only
		/// and with at least one online user counted, it saves the setting as off, raises
		/// DisableSafeZoneEvent and shows the dialog.
		/// </summary>
		private void OnLockToSeat(LockToSeatEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnLockToSeat]");
			isEnteringSeat = true;

			if (isWatching360Video == false)
			{
				originalSelfEnableSafeZone = SelfEnableSafeZone;
			}

			if (SelfEnableSafeZone == true)
			{
				var otherUserCount = VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount();
				Debug.Log($"[SafeZoneDevice::OnLockToSeat] Safe zone is enabled, otherUserCount: {otherUserCount}");
				if ((alreadyShowDisableSafeZoneDialog == false) && (otherUserCount >= 1))
				{
					Debug.Log($"[SafeZoneDevice::OnLockToSeat] Safe zone is enabled and never showed dialog before and there are other users, disable it.");
					VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = false;
					VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
					EventBus.TriggerEvent(new DisableSafeZoneEvent());
					alreadyShowDisableSafeZoneDialog = true;
					ShowDisableSafeZoneDialog();
				}
				else
				{
					Debug.Log($"[SafeZoneDevice::OnLockToSeat] Safe zone is enabled but alreadyShowDisableSafeZoneDialog || only single player, do not show dialog.");
				}
			}
			else
			{
				Debug.Log($"[SafeZoneDevice::OnLockToSeat] Safe zone is disabled, do nothing.");
			}
		}

		/// <summary>
		/// Follows the same steps as OnLockToSeat, but a seat marked CanNotBeTeleportedIn is
		/// ignored before any state changes. When a table is current, seatIndex must be a valid
		/// index into Seats.
		/// </summary>
		private void OnRequestTeleportEnterSeat(RequestTeleportEnterSeatEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat]");
			if ((TableDevice.CurrentTable != null) && (TableDevice.CurrentTable.Seats[theEvent.seatIndex] != null) && TableDevice.CurrentTable.Seats[theEvent.seatIndex].CanNotBeTeleportedIn)
			{
				Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat] The seat cannot be teleported in. Ignore.");
				return;
			}

			isEnteringSeat = true;

			if (isWatching360Video == false)
			{
				originalSelfEnableSafeZone = SelfEnableSafeZone;
			}

			if (SelfEnableSafeZone == true)
			{
				var otherUserCount = VRMeetingDataManager.instance.UsersData.GetOnlineUsersCount();
				Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat] Safe zone is enabled, otherUserCount: {otherUserCount}");
				if ((alreadyShowDisableSafeZoneDialog == false) && (otherUserCount >= 1))
				{
					Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat] Safe zone is enabled, disable it.");
					VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = false;
					VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
					EventBus.TriggerEvent(new DisableSafeZoneEvent());
					alreadyShowDisableSafeZoneDialog = true;	// Set to true and show dialog only once.
					ShowDisableSafeZoneDialog();
				}
				else
				{
					Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat] Safe zone is enabled but alreadyShowDisableSafeZoneDialog || only single player, do not show dialog.");
				}
			}
			else
			{
				Debug.Log($"[SafeZoneDevice::OnRequestTeleportEnterSeat] Safe zone is disabled, do nothing.");
			}
		}

		/// <summary>
		/// Only clears the seat state; the zone is not restored here.
		/// </summary>
		private void OnRequestTeleportExitSeat(RequestTeleportExitSeatEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnRequestTeleportExitSeat]");
			isEnteringSeat = false;
		}

		/// <summary>
		/// Unlike seat entry, this turns the zone off every time, whatever the user count.
		/// </summary>
		private void OnEnter360Video(Enter360VideoEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnEnter360Video]");
			isWatching360Video = true;

			if (isEnteringSeat == false)
			{
				originalSelfEnableSafeZone = SelfEnableSafeZone;
			}

			if (SelfEnableSafeZone == true)
			{
				Debug.Log($"[SafeZoneDevice::OnEnter360Video] Safe zone is enabled, disable it.");
				VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = false;
				VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
				EventBus.TriggerEvent(new DisableSafeZoneEvent());
			}
			else
			{
				Debug.Log($"[SafeZoneDevice::OnEnter360Video] Safe zone is disabled, do nothing.");
			}
		}

		private void OnExit360Video(Exit360VideoEvent theEvent)
		{
			Debug.Log($"[SafeZoneDevice::OnExit360Video]");
			isWatching360Video = false;

			// Example: the zone is on, a video starts (snapshot true, zone turned off), and the
			// video ends while not seated, so the setting is saved as on and EnableSafeZoneEvent
			// is raised. If a seat was entered in between, the zone stays off.
			if ((originalSelfEnableSafeZone == true) && (SelfEnableSafeZone == false))
			{
				Debug.Log($"[SafeZoneDevice::OnExit360Video] Original safe zone is enabled.");
				if (isEnteringSeat == false)
				{
					Debug.Log($"[SafeZoneDevice::OnExit360Video] Now is not at seat, enable it.");
					VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.safeZone = true;
					VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
					EventBus.TriggerEvent(new EnableSafeZoneEvent());
				}
				else
				{
					Debug.Log($"[SafeZoneDevice::OnExit360Video] Now is at seat, do nothing.");
				}
			}
			else
			{
				Debug.Log($"[SafeZoneDevice::OnExit360Video] Original safe zone is disabled, do nothing.");
			}
		}

		/// <summary>
		/// Takes the height from the vertical pose and x and z from the horizontal pose. It returns
		/// null when either pose is missing, which Update turns into the parking position.
		/// </summary>
		private Vector3? GetOtherPlayerPosition(string userId)
		{
			VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out var verticalPose, out var horizontalPose, out _, out _);
			if (horizontalPose != null && verticalPose != null)
			{
				return new Vector3(horizontalPose.position.x, verticalPose.position.y, horizontalPose.position.z);
			}
			return null;
		}
	}
}
