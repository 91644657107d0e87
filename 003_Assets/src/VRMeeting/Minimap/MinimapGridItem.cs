/*
 * Drives one tile of the minimap grid. SetRoomInformation looks up the meeting record for a
 * portal's room token and fills the labels. It then either lays out the public-space time window
 * or, for non-public rooms, runs UpdateRoomState, whose async callbacks call one of four Show*
 * methods to set the state icons, the disabled mask and whether the button collider takes presses.
 * Two CCU requests each wait on the other's ready flag before drawing the user count.
 * ChangeLanguage rebuilds the localized labels from the shared state flags. The press handlers add
 * up each hand's drag distance in canvas space and pass drags to a scroll handler; on release,
 * only a short drag counts as a click that opens a dialog or the portal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using TMPro;

namespace VRMeeting.Minimap
{
	/// <summary>
	/// Call SetRoomInformation after the tile is enabled and before SetPreviewImage or any press
	/// handling, because roomToken, roomType, portalData and mapMenuController are all filled there
	/// and every later lookup keys on them.
	/// </summary>
	public class MinimapGridItem : MonoBehaviour
	{
		#region Property
		[Header("Item text")]
		[SerializeField] private TextMeshProUGUI currentUserCountText;
		[SerializeField] private TextMeshProUGUI totalUserCountText;
		[SerializeField] private TextMeshProUGUI ccuHintText;
		[SerializeField] private TextMeshProUGUI roomNameText;
		[SerializeField] private TextMeshProUGUI roomTypeText;
		[SerializeField] private TextMeshProUGUI roomVersionInfoText;
		[SerializeField] private TextMeshProUGUI publicTagText;
		[SerializeField] private TextMeshProUGUI floorNameText;
		[SerializeField] private TextMeshProUGUI disabledMaskText;
		[SerializeField] private TextMeshProUGUI timeLabelText;
		[SerializeField] private TextMeshProUGUI timeText;

		[Header("CCU")]
		[SerializeField] private UnityEngine.UI.Image spaceCcuIcon;
		/// <summary>
		/// Turned on only when both CCU values are known and the current count is at least 85% of a
		/// non-zero maximum.
		/// </summary>
		[SerializeField] private GameObject ccuHintObject;

		[Header("Space state icon")]
		[SerializeField] private GameObject roomLockIcon;
		[SerializeField] private GameObject roomNoPermissionIcon;
		[SerializeField] private GameObject roomAvailableIcon;
		[SerializeField] private GameObject roomFullIcon;

		[Header("Preview image")]
		[SerializeField] private UnityEngine.UI.RawImage previewImage;

		[Header("Item group")]
		[SerializeField] private GameObject publicTagRoot;
		[SerializeField] private GameObject totalUserInfoRoot;
		[SerializeField] private GameObject spaceStateIconRoot;
		/// <summary>
		/// While active, this also keeps totalUserInfoRoot hidden when a CCU reply arrives, because
		/// those callbacks activate the count root with the inverse of this mask's state.
		/// </summary>
		[SerializeField] private GameObject disabledMask;
		[SerializeField] private GameObject timeInfoButton;
		/// <summary>
		/// Disabled in OnEnable, so the tile ignores presses until a Show* method or a public-space
		/// branch enables it; a failed permission or lock request leaves it disabled.
		/// </summary>
		[SerializeField] private Collider buttonCollider;

		[Header( "Dialog" )]
		[SerializeField] private MinimapDecisionDialog decisionDialog = null;
		[SerializeField] private MinimapJoinInputDialog joinInputDialog = null;

		//------------------
		private BusinessMinimapMenuController mapMenuController;
		/// <summary>
		/// Kept so OpenPortal can copy room id, token, password and scene key, and so the decision
		/// dialog receives it.
		/// </summary>
		private VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel portalData;
		//Minihome info
		private string roomName;
		/// <summary>
		/// Key for every manager lookup, permission check, CCU request and dialog on this tile.
		/// </summary>
		private string roomToken;
		/// <summary>
		/// Compared with string literals in ChangeLanguage but with the manager's ORG_MEETING_*
		/// values in UpdateRoomState and OnEnterRoomButtonPressedUp.
		/// </summary>
		private string roomType;
		private string roomVersionInfo;
		/// <summary>
		/// Set only by the Show* methods; ChangeLanguage reads both flags to pick the mask text,
		/// and no-permission wins when both are true.
		/// </summary>
		private bool isRoomLocked = false;
		private bool isNoPermission = false;
		//Public space
		private bool isPublicSpace = false;
		/// <summary>
		/// All three flags are computed from the open window in SetPublicSpaceInformation and are
		/// read by ChangeLanguage to choose the mask and time labels.
		/// </summary>
		private bool isPublicPermanent = false;
		private bool isPublicStarted = false;
		private bool isGoingPublic = false;
		private VRMeeting.Altatro.PublicMeetingRoom.PublicMeetingRoomData publicSpaceData;
		//Dynamic
		private bool canEnterDynamicSpaceDirectly = false;
		private bool canEnterDynamicSpaceDirectlyFlagReady = false;
		//Container back to lobby
		private bool isGuestAllowToContainer = false;
		//Dynamic session
		private VRMeeting.Altatro.DynamicSession.DynamicSessionData ongoingDynamicSessionData = null;
		//CCU
		private int currentCcu;
		private int maxCcu;
		private bool currentCcuReady;
		private bool maxCcuReady;
		/// <summary>
		/// Stays true for six seconds after a full-room notification, so repeated releases don't
		/// stack notifications.
		/// </summary>
		private bool isShowingNotification;
		/// <summary>
		/// A release counts only if a press-down on this item came first; the release clears it
		/// again.
		/// </summary>
		private bool isButtonPressedDown;
		#endregion

		#region Unity Lifecycle
		/// <summary>
		/// Resets state and icons so a re-enabled tile shows no state icon and rejects presses
		/// until a fresh check calls a Show* method. The public-space flags keep their old values
		/// until SetRoomInformation runs again.
		/// </summary>
		private void OnEnable()
		{
			this.isRoomLocked = false;
			this.isNoPermission = false;
			this.canEnterDynamicSpaceDirectly = false;
			this.canEnterDynamicSpaceDirectlyFlagReady = false;
			this.roomLockIcon.SetActive( false );
			this.roomNoPermissionIcon.SetActive( false );
			this.roomAvailableIcon.SetActive( false );
			this.roomFullIcon.SetActive( false );
			this.disabledMask.SetActive( false );
			this.buttonCollider.enabled = false;
			this.maxCcu = 0;
			this.currentCcu = 0;
			this.currentCcuReady = false;
			this.maxCcuReady = false;
			this.isShowingNotification = false;

			// Relabels first so the text matches the current language at once; the two
			// subscriptions are paired with the removals in OnDisable.
			ChangeLanguage();
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>( OnLanguageSettingsChanged );
			// The reply to the guest query raised in UpdateRoomStateForContainerSpace comes back
			// through this subscription.
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.VFB.Events.VfbReturnIsGuestAndBackToContainerEvent>( OnVfbReturnIsGuestAndBackToContainerEvent );
		}

		/// <summary>
		/// Unsubscribes the same two handlers and drops the guest answer, so a stale reply is not
		/// reused the next time the tile is enabled.
		/// </summary>
		private void OnDisable()
		{
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>( OnLanguageSettingsChanged );
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.VFB.Events.VfbReturnIsGuestAndBackToContainerEvent>( OnVfbReturnIsGuestAndBackToContainerEvent );
			this.isGuestAllowToContainer = false;
		}

		/// <summary>
		/// Only a change to the Language setting relabels the tile; other settings events are
		/// ignored.
		/// </summary>
		private void OnLanguageSettingsChanged( VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent )
		{
			if ( theEvent.settingItemId == SettingsItemId.Language )
			{
				Debug.Log( "[ScreenCaptureController::OnLanguageSettingsChanged]" );
				ChangeLanguage();
			}
		}

		/// <summary>
		/// Rebuilds labels from state alone, so it is safe to call again at any time. An unknown
		/// room type falls through the switch and is shown as the raw roomType string, for example
		/// "custom" stays "custom"; a null type leaves the label text null.
		/// </summary>
		public void ChangeLanguage()
		{
			var typeString = roomType;
			switch ( this.roomType )
			{
				case "container":
					typeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Container");
					break;
				case "persistent":
					typeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Persistent");
					break;
				case "dynamic":
					typeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Dynamic");
					break;
			}
			if ( roomTypeText != null )
				roomTypeText.text = typeString;

			// For public spaces: a room that is going public shows the public-soon text; one
			// neither going public nor started shows the no-permission string. A started room
			// keeps whatever mask text it already had. This runs at the end of SetRoomInformation,
			// so it replaces the literal text that SetPublicSpaceInformation writes for the
			// neither case.
			if ( this.isPublicSpace )
			{
				if ( this.isGoingPublic )
				{
					if ( this.disabledMaskText != null )
						this.disabledMaskText.text = LanguageManager.Instance.GetTextValue( "STRING_PublicSpace_Detailed_Ui_Label_PublicSoon" );
				}
				else if ( !this.isGoingPublic && !this.isPublicStarted )
				{
					if ( this.disabledMaskText != null )
						this.disabledMaskText.text = LanguageManager.Instance.GetTextValue( "STRING_Map_RoomInfoPanel_NoPermission" );
				}
			}
			else
			{
				// For other rooms, the mask text follows the Show* flags: permission required,
				// then locked, else empty.
				if ( this.isNoPermission )
				{
					if ( this.disabledMaskText != null )
						this.disabledMaskText.text = LanguageManager.Instance.GetTextValue( "STRING_Map_RoomInfoPanel_DisabledMask_PermissionRequired" );
				}
				else if ( this.isRoomLocked )
				{
					if ( this.disabledMaskText != null )
						this.disabledMaskText.text = LanguageManager.Instance.GetTextValue( "STRING_Map_RoomInfoPanel_DisabledMask_RoomLocked" );
				}
				else
				{
					if ( this.disabledMaskText != null )
						this.disabledMaskText.text = string.Empty;
				}
			}

			if ( this.publicTagText != null )
				this.publicTagText.text = LanguageManager.Instance.GetTextValue( "STRING_PublicSpace_Detailed_Ui_Label_Public" );
			// A permanent window shows an "access starts" label because timeText then holds only
			// the start time; a bounded window shows a period label with start and end.
			if ( this.isPublicPermanent )
			{
				if ( this.timeLabelText != null )
					this.timeLabelText.text = LanguageManager.Instance.GetTextValue( "STRING_Map_Label_PublicAccessStarts" );
			}
			else
			{
				if ( this.timeLabelText != null )
					this.timeLabelText.text = LanguageManager.Instance.GetTextValue( "STRING_Map_Label_PublicAccessPeriod" );
			}
			if ( this.ccuHintText != null )
				this.ccuHintText.text = LanguageManager.Instance.GetTextValue( "STRING_Space_Filling_Up_Hint" );
		}

		/// <summary>
		/// Chooses the permission check by room type. An unknown type only logs an error, so the
		/// tile keeps the hidden icons and disabled collider from OnEnable.
		/// </summary>
		public void UpdateRoomState()
		{
			if ( this.roomType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER )
			{
				UpdateRoomStateForContainerSpace();
			}
			else if ( this.roomType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT )
			{
				UpdateRoomStateForPersistentSpace();
			}
			else if ( this.roomType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC )
			{
				UpdateRoomStateForDynamicSpace();
			}
			else
			{
				Debug.LogError( $"[MinimapGridItem::UpdateRoomState] The room type is unknown: {this.roomType}" );
			}
		}

		/// <summary>
		/// Guests allowed back to the container are shown as available at once. All other users,
		/// including guests who are not allowed, go on to the building membership check.
		/// </summary>
		private void UpdateRoomStateForContainerSpace()
		{
			Debug.Log( $"[MinimapGridItem::UpdateRoomStateForContainerSpace][{this.roomName}][{this.roomVersionInfo}]" );

			//回大廳規則：空間設定只允許「參與會議的訪客」＆「會籍成員」黑翔回大廳
			if ( VRMeetingDataManager.instance.UsersData.Me.IsGuest )
			{
				//參與會議的訪客是否有回大廳權限
				var backToContainerQueryEvent = new VRMeeting.Altatro.VFB.Events.VfbQueryIsGuestAndBackToContainerEvent();
				// The flag is read right after this trigger, so only a reply delivered before
				// TriggerEvent returns, or one left from an earlier query while enabled, affects
				// the decision.
				CommonComponent.EventBus.TriggerEvent( backToContainerQueryEvent );

				if ( this.isGuestAllowToContainer )
				{
					Debug.Log( $"[MinimapGridItem::UpdateRoomStateForContainerSpace] Guest allowed back to container space [{this.roomName}] Show green icon." );
					this.ShowAvailableIcon();
					return;
				}
			}
			string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			// Membership means the user's building list has an entry whose building_id equals this
			// room token.
			CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetUserBuildings( userId
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcCompletedCallback<VRMeeting.Altatro.VFB.OMC.VfbUserBuildingInfos>(
					inData =>
					{
						bool bIsMember = false;
						// Linear scan that stops at the first match; an empty list gives no
						// permission.
						foreach ( var building in inData.buildings )
						{
							if ( building.building_id == this.roomToken )
							{
								bIsMember = true;
								break;
							}
						}

						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][{this.roomName}][{this.roomVersionInfo}] Is Me Container Space Member: {bIsMember}" );

						if ( bIsMember )
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][{this.roomName}][{this.roomVersionInfo}] Show green icon." );
							this.ShowAvailableIcon();
						}
						else
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][{this.roomName}][{this.roomVersionInfo}] Show no permission icon." );
							this.ShowNoPermissionIcon();
						}
					} )
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcFailedCallback(
					inErr =>
					{
						// A failure only logs, so no Show* method runs and the tile stays
						// non-clickable.
						Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForContainerSpace][Failed][{this.roomName}][{this.roomVersionInfo}] Error: {inErr.Msg}" );
					} ) );
		}

		/// <summary>
		/// Two chained requests: the lock check runs only after the permission check succeeds with
		/// true. A failure at either step only logs and leaves the icons unchanged.
		/// </summary>
		private void UpdateRoomStateForPersistentSpace()
		{
			Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][{this.roomName}][{this.roomVersionInfo}]" );

			CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(
				this.roomToken
				, hasPermission =>
				{
					Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][{this.roomName}][{this.roomVersionInfo}] Token: {this.roomToken} - hasPermission: {hasPermission}" );
					if ( hasPermission )
					{
						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][{this.roomName}][{this.roomVersionInfo}] Has permission, check room locked." );
						CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
							this.roomToken
							, locked =>
							{
								Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Token: {this.roomToken} - locked: {locked}" );
								if ( locked )
								{
									Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Show room locked icon." );
									ShowLockedIcon();
								}
								else
								{
									Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Show available icon." );
									ShowAvailableIcon();
								}
							}
							, msg =>
							{
								Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {msg}" );
							} );
					}
					else
					{
						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][{this.roomName}][{this.roomVersionInfo}] Show no permission icon." );
						ShowNoPermissionIcon();
					}
				}
				, errorMsg =>
				{
					Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Failed][{this.roomName}][{this.roomVersionInfo}]{errorMsg}" );
				} );
		}

		/// <summary>
		/// Container members run two requests side by side. The validation only sets the
		/// direct-entry flags without touching icons, while the lock check decides between locked,
		/// in-use and available. Guests are first checked for permission and then only for the
		/// lock.
		/// </summary>
		private void UpdateRoomStateForDynamicSpace()
		{
			Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][{this.roomName}][{this.roomVersionInfo}]" );

			if ( this.mapMenuController.IsMeCurrentContainerSpaceMember )
			{
				Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][{this.roomName}][{this.roomVersionInfo}] I'm the current container space member. Check room lock." );

				//OMC can't tell user's permission because user's identity is attendee and will never checkin
				//So we check whether user is in the container space.
				CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(
					this.roomToken
					, hasPermission =>
					{
						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Succeed][{this.roomName}][{this.roomVersionInfo}] Has permission: {hasPermission}" );
						// These flags decide later whether a release opens the join-input dialog
						// or goes straight on.
						this.canEnterDynamicSpaceDirectly = hasPermission;
						this.canEnterDynamicSpaceDirectlyFlagReady = true;
					}
					, errorMsg =>
					{
						Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {errorMsg}" );
					} );
				CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
					this.roomToken
					, locked =>
					{
						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Token: {this.roomToken} - locked: {locked}" );
						if ( locked )
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Show room locked icon." );
							ShowLockedIcon();
						}
						else
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Not locked, check session on-going or not." );
							//Check on going session
							//Set time period between 5 minutes ago and 5 minutes from now.
							Data.RetrieveDynamicSessionTimePreiodInputModel goStepOne = new Data.RetrieveDynamicSessionTimePreiodInputModel();
							// Asks for sessions within a ten-minute window around the local
							// current time, converted to timestamps with TimeUtility.
							var startTime = DateTime.Now.AddMinutes( -5 );
							var endTime = DateTime.Now.AddMinutes(  5 );
							goStepOne.startTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp( startTime );
							goStepOne.endTimestamp = VRMeeting.TimeUtils.TimeUtility.DateTimeToTimestamp( endTime );
							goStepOne.token = this.roomToken;

							var dynamicSessionHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
							dynamicSessionHelper.RetrieveDynamicSessionTimePeriodRequest(
								goStepOne
								, dataMsg =>
								{
									long theCurrentTimestamp = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
									Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{this.roomName}][{this.roomVersionInfo}] currentTimestamp: {theCurrentTimestamp}" );
									bool isInUse = false;
									// A session counts as in use when it is not removed and start
									// <= now < end. With start 1000 and end 2000, now 1999 is in
									// use and now 2000 is not. If several sessions match, the last
									// one in the array is kept as ongoingDynamicSessionData.
									VRMeeting.Altatro.DynamicSession.DynamicSessionDataArray sessionArray = JsonUtility.FromJson<VRMeeting.Altatro.DynamicSession.DynamicSessionDataArray>(dataMsg);
									foreach ( VRMeeting.Altatro.DynamicSession.DynamicSessionData session in sessionArray.sessions )
									{
										long thisSessionStartTimestamp = session.sessionStartTime;
										long thisSessionEndTimestamp = session.sessionEndTime;
										Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{this.roomName}][{this.roomVersionInfo}] A session: {thisSessionStartTimestamp} - {thisSessionEndTimestamp}" );

										if ( session.removed == false && theCurrentTimestamp >= thisSessionStartTimestamp && theCurrentTimestamp < thisSessionEndTimestamp )
										{
											Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{this.roomName}][{this.roomVersionInfo}] Session time overlap with now. The dynamic room is in use." );
											isInUse = true;

											this.ongoingDynamicSessionData = session;
										}
									}

									// In use still leaves the tile clickable through
									// ShowInUseIcon; only the icon differs from available.
									if ( isInUse )
									{
										Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{this.roomName}][{this.roomVersionInfo}] Show in use icon." );
										ShowInUseIcon();
									}
									else
									{
										Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][{this.roomName}][{this.roomVersionInfo}] Show available icon." );
										ShowAvailableIcon();
									}
								}
								, errorMsg =>
								{
									Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {errorMsg}" );
								} );
						}
					}
					, msg =>
					{
						Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {msg}" );
					} );
			}
			else
			{
				Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][{this.roomName}][{this.roomVersionInfo}] I'm the current container space guest." );

				//I'm the current container space guest
				//Get dynamic space permission by userId
				CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(
					this.roomToken
					, hasPermission =>
					{
						// A permitted guest is assumed to have an ongoing session, so no session
						// lookup is made and ongoingDynamicSessionData is not refreshed on this
						// path.
						if ( hasPermission )
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][{this.roomName}][{this.roomVersionInfo}] Has permission, meaning there is an invited session on-going. Check locked or not." );
							//當訪客有權限時，表示該空間正在會議進行中，所以不需要在判斷是否有session，直接判斷是否locked即可
							CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(
								this.roomToken
								, locked =>
								{
									if ( locked )
									{
										Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Locked. Show locked icon." );
										ShowLockedIcon();
									}
									else
									{
										//Succeed
										Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][{this.roomName}][{this.roomVersionInfo}] Not locked. Show in use icon." );
										ShowInUseIcon();
									}
								}
								, errorMsg =>
								{
									Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {errorMsg}" );
								} );
						}
						else
						{
							Debug.Log( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][{this.roomName}][{this.roomVersionInfo}] Show no permission icon." );
							ShowNoPermissionIcon();
						}
					}
					, errorMsg =>
					{
						Debug.LogError( $"[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Failed][{this.roomName}][{this.roomVersionInfo}] Error message: {errorMsg}" );
					} );
			}
		}

		/// <summary>
		/// Clears both flags, shows only the available icon, hides the mask and enables presses. It
		/// does not call ChangeLanguage because the mask holding the text is hidden.
		/// </summary>
		private void ShowAvailableIcon()
		{
			this.isNoPermission = false;
			this.isRoomLocked = false;
			if ( this.roomLockIcon != null )
			{
				this.roomLockIcon.SetActive( false );
			}
			if ( this.roomNoPermissionIcon != null )
			{
				this.roomNoPermissionIcon.SetActive( false );
			}
			if ( this.roomAvailableIcon != null )
			{
				this.roomAvailableIcon.SetActive( true );
			}
			if ( this.roomFullIcon != null )
			{
				this.roomFullIcon.SetActive( false );
			}
			if ( this.disabledMask != null )
			{
				this.disabledMask.SetActive( false );
			}
			if ( this.buttonCollider != null )
			{
				this.buttonCollider.enabled = true;
			}
		}

		/// <summary>
		/// Same as ShowAvailableIcon except that roomFullIcon is the one shown; the room still
		/// accepts presses.
		/// </summary>
		private void ShowInUseIcon()
		{
			this.isNoPermission = false;
			this.isRoomLocked = false;
			if ( this.roomLockIcon != null )
			{
				this.roomLockIcon.SetActive( false );
			}
			if ( this.roomNoPermissionIcon != null )
			{
				this.roomNoPermissionIcon.SetActive( false );
			}
			if ( this.roomAvailableIcon != null )
			{
				this.roomAvailableIcon.SetActive( false );
			}
			if ( this.roomFullIcon != null )
			{
				this.roomFullIcon.SetActive( true );
			}
			if ( this.disabledMask != null )
			{
				this.disabledMask.SetActive( false );
			}
			if ( buttonCollider != null )
			{
				buttonCollider.enabled = true;
			}
		}

		/// <summary>
		/// Locked and no-permission states set the same icon objects, mask, hidden count and
		/// disabled collider; they differ only in the flag, which ChangeLanguage turns into the
		/// mask text.
		/// </summary>
		private void ShowLockedIcon()
		{
			this.isNoPermission = false;
			this.isRoomLocked = true;
			if ( this.roomLockIcon != null )
			{
				this.roomLockIcon.SetActive( false );
			}
			if ( this.roomNoPermissionIcon != null )
			{
				this.roomNoPermissionIcon.SetActive( true );
			}
			if ( this.roomAvailableIcon != null )
			{
				this.roomAvailableIcon.SetActive( false );
			}
			if ( this.roomFullIcon != null )
			{
				this.roomFullIcon.SetActive( false );
			}
			if ( this.disabledMask != null )
			{
				this.disabledMask.SetActive( true );
			}
			// Hiding the count here, with the mask active, also stops later CCU replies from
			// showing it again.
			if ( this.totalUserInfoRoot != null )
			{
				this.totalUserInfoRoot.SetActive( false );
			}
			if ( this.buttonCollider != null )
			{
				this.buttonCollider.enabled = false;
			}
			ChangeLanguage();
		}

		/// <summary>
		/// Sets isNoPermission and clears isRoomLocked before relabeling, so the mask reads
		/// "permission required" even if the room had been marked locked earlier.
		/// </summary>
		private void ShowNoPermissionIcon()
		{
			this.isNoPermission = true;
			this.isRoomLocked = false;
			if ( this.roomLockIcon != null )
			{
				this.roomLockIcon.SetActive( false );
			}
			if ( this.roomNoPermissionIcon != null )
			{
				this.roomNoPermissionIcon.SetActive( true );
			}
			if ( this.roomAvailableIcon != null )
			{
				this.roomAvailableIcon.SetActive( false );
			}
			if ( this.roomFullIcon != null )
			{
				this.roomFullIcon.SetActive( false );
			}
			if ( this.disabledMask != null )
			{
				this.disabledMask.SetActive( true );
			}
			if ( this.totalUserInfoRoot != null )
			{
				this.totalUserInfoRoot.SetActive( false );
			}
			if ( this.buttonCollider != null )
			{
				this.buttonCollider.enabled = false;
			}
			ChangeLanguage();
		}
		#endregion
		#region Room Preview Image
		/// <summary>
		/// Needs roomToken from SetRoomInformation. A ugcSceneId of 0 or more is sent as its
		/// decimal string, for example 42 becomes "42"; a negative id sends customScene instead.
		/// </summary>
		public void SetPreviewImage()
		{
			var meetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData( this.roomToken );
			if ( meetingData != null )
			{
				var sceneNameOrUgcId = meetingData.ugcSceneId >= 0 ? meetingData.ugcSceneId.ToString() : meetingData.customScene;
				CommonComponent.ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(
					sceneNameOrUgcId
					, (inTex, inSceneName) =>
					{
						// The texture arrives in a callback, so the RawImage is checked when it
						// arrives rather than before the request.
						if ( this.previewImage != null )
						{
							this.previewImage.texture = inTex;
						}
						else
						{
							Debug.LogError( $"[MinimapGridItem::SetPreviewImage] Preview image of the room token {this.roomToken} is null, roomName: {this.roomName} sceneNameOrUgcId: {sceneNameOrUgcId}." );
						}
					} );
			}
			else
			{
				Debug.LogError( $"[MinimapGridItem::SetPreviewImage] Meeting data of the room token {this.roomToken} is null." );
			}
		}
		#endregion
		/// <summary>
		/// Returns early when the manager has no meeting data for the token, which leaves every
		/// field from a previous call in place.
		/// </summary>
		public void SetRoomInformation( VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText )
		{
			var meetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData( portalData.RoomToken );
			if ( meetingData == null )
			{
				Debug.LogError( $"[MinimapGridItem::SetRoomInformation] Meeting data of the room token {this.roomToken} is null." );
				return;
			}

			//Data
			this.portalData = portalData;
			this.roomName = meetingData.name;
			this.roomToken = portalData.RoomToken;
			this.roomType = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType( this.roomToken );
			// An empty or null versionInfo is shown as "version 1".
			this.roomVersionInfo = string.IsNullOrEmpty( meetingData.versionInfo ) == true ? "version 1" : meetingData.versionInfo;
			this.mapMenuController = mapMenuController;

			if ( hideVersionText == true && this.roomVersionInfoText != null )
			{
				this.roomVersionInfoText.gameObject.SetActive( false );
			}

			//UI
			this.roomNameText.text = this.roomName;
			// Floor names come from a static token-to-floor map; a token without an entry gets an
			// empty floor label.
			if ( MinimapDevice.PortalToFloorDict.ContainsKey( this.roomToken ) )
				this.floorNameText.text = MinimapDevice.PortalToFloorDict[ this.roomToken ];
			else
				this.floorNameText.text = string.Empty;


			// Must run after the fields above, because it reads mapMenuController and roomToken
			// and sets the public flags that ChangeLanguage uses at the end of this method.
			SetPublicSpaceInformation();
			SetCcuInformation();

			Debug.Log( $"[MinimapGridItem::SetRoomInformation] roomName: {this.roomName} - version: {this.roomVersionInfo} - roomType: {this.roomType}" );

			ChangeLanguage();
		}

		/// <summary>
		/// Sends the current-CCU and space-info requests without waiting; whichever reply comes
		/// second draws the count. For example, current 17 and max 20 give 0.85, which shows the
		/// hint and recolors the icon and count; 16 of 20 gives 0.8 and stays white.
		/// </summary>
		private void SetCcuInformation()
		{
			bool isContainerSpace = this.roomType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER;

			//GET CURRENT CCU
			CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetSpaceCurrentCCU(
				this.roomToken
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcCompletedCallback<VRMeeting.Altatro.VFB.OMC.SpaceCurrentCCUResponse>( inData =>
				{
					this.currentCcu = inData.current_ccu;
					this.currentCcuReady = true;
					Debug.Log( $"[MinimapRoomInfoPanel::SetCcuInformation] Space {this.roomName} has current CCU: {this.currentCcu}." );

					// Draws only once the max reply has also arrived, otherwise the space-info
					// callback below does it.
					if ( this.maxCcuReady )
					{
						// Shows the count root only if it is hidden and the mask is off, so the
						// mask state at the moment the second reply arrives decides the
						// visibility.
						if ( !this.totalUserInfoRoot.activeSelf )
						{
							this.totalUserInfoRoot.SetActive( !this.disabledMask.activeSelf );
						}
						this.currentUserCountText.text = this.currentCcu.ToString();
						// The float cast avoids integer division, which would make 17 / 20 equal
						// 0; a max of 0 skips the ratio and never shows the hint.
						if ( this.maxCcu > 0 && this.currentCcu / ( float ) this.maxCcu >= 0.85f )
						{
							this.ccuHintObject.SetActive( true );
							var color = new Color( 1, 0.52156866f, 0.34509806f );
							this.spaceCcuIcon.color = color;
							this.currentUserCountText.color = color;
						}
						else
						{
							this.ccuHintObject.SetActive( false );
							var color = Color.white;
							this.spaceCcuIcon.color = color;
							this.currentUserCountText.color = color;
						}
					}
				} )
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcFailedCallback( errorResponse =>
				{
					Debug.LogError( $"[MinimapRoomInfoPanel::SetCcuInformation] Get space current ccu failed for space: {this.roomName}. Error code: {errorResponse.Code}, Error message: {errorResponse.Msg}." );
				} )
				, true );

			//GET MAX CCU
			CommonComponent.ManagerComponent<VRMeeting.Altatro.VFB.OMC.VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(
				this.roomToken
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcCompletedCallback<VRMeeting.Altatro.VFB.OMC.VfbSpaceInfo>( inData =>
				{
					// The maximum is read from the space info reply; this branch draws only if the
					// current count is already there.
					this.maxCcu = inData.space.photon_ccu;
					this.maxCcuReady = true;
					Debug.Log( $"[MinimapRoomInfoPanel::SetCcuInformation] Space {this.roomName} has max CCU: {this.maxCcu}." );

					if ( this.currentCcuReady )
					{
						if ( !this.totalUserInfoRoot.activeSelf )
						{
							this.totalUserInfoRoot.SetActive( !this.disabledMask.activeSelf );
						}
						this.currentUserCountText.text = this.currentCcu.ToString();
						if ( this.maxCcu > 0 && this.currentCcu / ( float ) this.maxCcu >= 0.85f )
						{
							this.ccuHintObject.SetActive( true );
							var color = new Color( 1, 0.52156866f, 0.34509806f );
							this.spaceCcuIcon.color = color;
							this.currentUserCountText.color = color;
						}
						else
						{
							this.ccuHintObject.SetActive( false );
							var color = Color.white;
							this.spaceCcuIcon.color = color;
							this.currentUserCountText.color = color;
						}
					}
				} )
				, new VRMeeting.Altatro.VFB.OMC.VfbOmcFailedCallback( errorResponse =>
				{
					Debug.LogError( $"[MinimapRoomInfoPanel::SetCcuInformation] Get space max ccu failed for space: {this.roomName}. Error code: {errorResponse.Code}, Error message: {errorResponse.Msg}." );
				} )
				, true );
		}

		/// <summary>
		/// A room is public when its token is in the controller's PublicSpaceDict; public rooms
		/// never run UpdateRoomState, so this method alone sets their collider and mask.
		/// </summary>
		private void SetPublicSpaceInformation()
		{
			//Check public permission
			if ( this.mapMenuController.PublicSpaceDict.ContainsKey( this.roomToken ) )
			{
				Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] The room is a public space: {this.roomName}" );

				this.isPublicSpace = true;
				this.publicSpaceData = this.mapMenuController.PublicSpaceDict[ this.roomToken ];
				if ( this.publicTagRoot != null )
					this.publicTagRoot.SetActive( true );
				if ( this.spaceStateIconRoot != null )
					this.spaceStateIconRoot.SetActive( false );

				var startTime = this.publicSpaceData.openStartTime;
				var endTime = this.publicSpaceData.openEndTime;
				var now = VRMeeting.TimeUtils.TimeUtility.GetCurTimeStamp();
				// With start 100, end 200: now 50 is going public, 150 is started, and 250 is
				// neither. An end of 9999999999 or more marks the window permanent; a start that
				// high is never treated as going public.
				this.isPublicPermanent = endTime >= 9999999999;
				this.isPublicStarted = now >= startTime && now < endTime;
				this.isGoingPublic = now < startTime && startTime < 9999999999;

				Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: isPermanent{isPublicPermanent}, isStarted{isPublicStarted}, isGoingPublic{isGoingPublic}" );

				string startTimeString;
				string endTimeString;
				DateTime startDateTime;
				// Both timestamps are turned into local-time strings for timeText, even when only
				// the start string is shown.
				startDateTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp( startTime );
				startDateTime = startDateTime.ToLocalTime();
				startTimeString = startDateTime.ToString( "yyyy/MM/dd HH:mm tt" );
				DateTime endDateTime;
				endDateTime = VRMeeting.TimeUtils.TimeUtility.GetDateTimeFromTimeStamp( endTime );
				endDateTime = endDateTime.ToLocalTime();
				endTimeString = endDateTime.ToString( "yyyy/MM/dd HH:mm tt" );

				// Before opening, non-members get a masked, non-clickable tile with no count.
				// Building members can still enter early, and the public tag is hidden for both.
				if ( this.isGoingPublic )
				{
					Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: Is going to public." );
					if ( this.timeInfoButton != null )
						this.timeInfoButton.SetActive( true );
					if ( this.isPublicPermanent )
					{
						this.timeText.text = startTimeString;
					}
					else
					{
						this.timeText.text = $"{startTimeString}-\n{endTimeString}";
					}
					//If not public not in the range of public period, user can't enter, 
					if ( !this.mapMenuController.IsMeCurrentContainerSpaceMember )
					{
						Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: I'm not building member." );
						if ( this.publicTagRoot != null )
							this.publicTagRoot.SetActive( false );
						if ( this.buttonCollider != null )
							this.buttonCollider.enabled = false;
						if ( this.disabledMask != null )
							this.disabledMask.SetActive( true );
						if ( this.totalUserInfoRoot != null )
							this.totalUserInfoRoot.SetActive( false );//CCU
						if ( this.disabledMaskText != null )
							this.disabledMaskText.text = LanguageManager.Instance.GetTextValue( "STRING_PublicSpace_Detailed_Ui_Label_PublicSoon" );
					}
					else
					{
						Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: I'm building member." );
						if ( this.publicTagRoot != null )
							this.publicTagRoot.SetActive( false );
						if ( this.buttonCollider != null )
							this.buttonCollider.enabled = true;
						if ( this.disabledMask != null )
							this.disabledMask.SetActive( false );
					}
				}
				else
				{
					// During the open window the tag shows and presses are enabled; the mask is
					// not touched here, so it keeps the state OnEnable gave it.
					if ( this.isPublicStarted )
					{
						Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: Is public." );
						if ( this.timeInfoButton != null )
							this.timeInfoButton.SetActive( true );

						if ( this.publicTagRoot != null )
							this.publicTagRoot.SetActive( true );

						//We assume that public space won't be locked
						if ( this.buttonCollider != null )
							this.buttonCollider.enabled = true;
						if ( this.isPublicPermanent )
						{
							this.timeText.text = startTimeString;
						}
						else
						{
							this.timeText.text = $"{startTimeString}-\n{endTimeString}";
						}
					}
					else
					{
						// Outside any current or upcoming window only building members can enter;
						// for others the mask text is later replaced by ChangeLanguage.
						Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: Is not planned to be public." );
						//Not going public by time period
						if ( this.publicTagRoot != null )
							this.publicTagRoot.SetActive( false );

						if ( this.timeInfoButton != null )
							this.timeInfoButton.SetActive( false );
						if ( !this.mapMenuController.IsMeCurrentContainerSpaceMember )
						{
							Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: I'm not building member." );
							if ( this.buttonCollider != null )
								this.buttonCollider.enabled = false;
							if ( this.disabledMask != null )
								this.disabledMask.SetActive( true );
							if ( this.totalUserInfoRoot != null )
								this.totalUserInfoRoot.SetActive( false );//CCU
							if ( this.disabledMaskText != null )
								this.disabledMaskText.text = "Not going public";
						}
						else
						{
							Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] {roomName}: I'm building member." );
							if ( this.buttonCollider != null )
								this.buttonCollider.enabled = true;
							if ( this.disabledMask != null )
								this.disabledMask.SetActive( false );
						}
					}
				}
			}
			else
			{
				// Non-public rooms show the state icons, hide the time info and hand the collider
				// and mask to the async permission checks.
				Debug.Log( $"[MinimapGridItem::SetPublicSpaceInformation] The room is not a public space: {this.roomName}" );
				this.isPublicSpace = false;
				if ( this.publicTagRoot != null )
					this.publicTagRoot.SetActive( false );
				if ( this.spaceStateIconRoot != null )
					this.spaceStateIconRoot.SetActive( true );
				if ( this.timeInfoButton != null )
					this.timeInfoButton.SetActive( false );

				UpdateRoomState();
			}
		}

		/// <summary>
		/// Deactivating the object runs OnDisable, which removes the event subscriptions.
		/// </summary>
		public void HidePanel()
		{
			Debug.Log( "[MinimapGridItem::HidePanel]" );
			this.gameObject.SetActive( false );
		}

		/// <summary>
		/// Only records the press; the release decides whether anything happens.
		/// </summary>
		public void OnEnterRoomButtonPressedDown()
		{
			Debug.Log( $"[MinimapGridItem::OnEnterRoomButtonPressedUp]" );
			this.isButtonPressedDown = true;
		}

		/// <summary>
		/// Points are stored in canvas space after conversion by dragHandler, and Vector3.zero
		/// means "not set".
		/// </summary>
		private Vector3 leftPressedDownPoint = Vector3.zero;
		private Vector3 rightPressedDownPoint = Vector3.zero;
		private float leftDragDistanceDuringPressed = 0f;
		private float rightDragDistanceDuringPressed = 0f;
		private Vector3 leftPrePressedPoint = Vector3.zero;
		private Vector3 rightPrePressedPoint = Vector3.zero;
		/// <summary>
		/// Total drag per hand, in canvas units, below which a release still counts as a click.
		/// </summary>
		private float dragThreshold = 30f;
		[SerializeField] private VRMeeting.SyncUiObj.VRMeetingUGUIScrollBarHandleColliderHandler dragHandler = null;

		/// <summary>
		/// Reads the hand's raycast hit, so it expects a hit value to be present. It stores the
		/// canvas-space start and previous points and lets dragHandler record the current scroll
		/// value as the base for later drags.
		/// </summary>
		public void OnPressedDown( CommonComponent.Hand hand, CommonComponent.InputInfo inputInfo )
		{
			this.leftPressedDownPoint = Vector3.zero;
			this.rightPrePressedPoint = Vector3.zero;
			this.leftDragDistanceDuringPressed = 0f;
			this.rightDragDistanceDuringPressed = 0f;
			if ( hand == CommonComponent.Hand.LEFT )
			{
				this.leftPressedDownPoint = inputInfo.LeftControl.raycastHit.Value.point;
				this.leftPressedDownPoint = this.dragHandler.TransformWorldPositionToCanvasSpace( this.leftPressedDownPoint );
				this.leftPrePressedPoint = this.leftPressedDownPoint;
			}
			if ( hand == CommonComponent.Hand.RIGHT )
			{
				this.rightPressedDownPoint = inputInfo.RightControl.raycastHit.Value.point;
				this.rightPressedDownPoint = this.dragHandler.TransformWorldPositionToCanvasSpace( this.rightPressedDownPoint );
				this.rightPrePressedPoint = this.rightPressedDownPoint;
			}
			this.dragHandler.UpdateNowScrollBarValue();
		}

		/// <summary>
		/// Clears only the released hand's points and distance, so a press still held on the other
		/// hand keeps tracking.
		/// </summary>
		public void OnPressedUpNoMatterHovered( CommonComponent.Hand hand )
		{
			//clear pressed down point
			if ( hand == CommonComponent.Hand.LEFT )
			{
				this.leftPrePressedPoint = Vector3.zero;
				this.leftPressedDownPoint = Vector3.zero;
				this.leftDragDistanceDuringPressed = 0f;
			}
			if ( hand == CommonComponent.Hand.RIGHT )
			{
				this.rightPrePressedPoint = Vector3.zero;
				this.rightPressedDownPoint = Vector3.zero;
				this.rightDragDistanceDuringPressed = 0f;
			}
		}

		/// <summary>
		/// Each call adds the distance moved since the previous point to that hand's total and
		/// drags by the offset from the press start. For example, previous (10,0) and current
		/// (14,3) add 5; with start (0,0), Drag receives (-14,-3).
		/// </summary>
		public void OnPressed( CommonComponent.Hand hand, CommonComponent.InputInfo inputInfo )
		{
			Vector3 movedDelta = Vector3.zero;
			Vector3 pressingDelta = Vector3.zero;
			if ( hand == CommonComponent.Hand.LEFT )
			{
				var point = inputInfo.LeftControl.raycastHit.Value.point;
				point = this.dragHandler.TransformWorldPositionToCanvasSpace( point );
				// A zero start point means no press-down was seen, so the current point becomes
				// the start and the scroll base is taken again; a real hit at the exact origin is
				// treated the same way.
				if ( this.leftPressedDownPoint == Vector3.zero )
				{
					this.leftPressedDownPoint = point;
					this.dragHandler.UpdateNowScrollBarValue();
				}
				movedDelta = point - this.leftPrePressedPoint;
				pressingDelta = this.leftPressedDownPoint - point;
				this.leftDragDistanceDuringPressed += movedDelta.magnitude;
				this.leftPrePressedPoint = point;
			}
			if ( hand == CommonComponent.Hand.RIGHT )
			{
				var point = inputInfo.RightControl.raycastHit.Value.point;
				point = this.dragHandler.TransformWorldPositionToCanvasSpace( point );
				if ( this.rightPressedDownPoint == Vector3.zero )
				{
					this.rightPressedDownPoint = point;
					this.dragHandler.UpdateNowScrollBarValue();
				}
				movedDelta = point - this.rightPrePressedPoint;
				pressingDelta = this.rightPressedDownPoint - point;
				this.rightDragDistanceDuringPressed += movedDelta.magnitude;
				this.rightPrePressedPoint = point;
			}

			// Moves of 0.01 or less do not call Drag.
			if ( movedDelta.magnitude > 0.01f )
			{
				this.dragHandler.Drag( pressingDelta );
			}
		}

		/// <summary>
		/// Order of checks: a matching press-down, then the full-room block, then the drag
		/// threshold, and only then the room-type branch.
		/// </summary>
		public void OnEnterRoomButtonPressedUp()
		{
			Debug.Log( $"[MinimapGridItem::OnEnterRoomButtonPressedUp]" );

			if ( this.isButtonPressedDown == false )
				return;

			this.isButtonPressedDown = false;

			//Block all user behavior when space is full
			if ( this.currentCcu == this.maxCcu && this.maxCcu != 0 )
			{
				if ( this.isShowingNotification == false )
				{
					PopupNotification();
				}
				return;
			}

			//Enter Room
			if ( this.leftDragDistanceDuringPressed < this.dragThreshold && this.rightDragDistanceDuringPressed < this.dragThreshold )
			{
				//input id pwd
				if ( this.roomType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC
					&& this.canEnterDynamicSpaceDirectly == false )
				{
					if ( this.canEnterDynamicSpaceDirectlyFlagReady == false )
					{
						Debug.Log( $"[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] canEnterDynamicSpaceDirectlyFlagReady flag is not ready, do nothing." );
						return;
					}
					Debug.Log( $"[MinimapGridItem::OnEnterRoomButtonPressedUp] Show ID/PWD dialog." );
					ShowHideJoinInputDialog( true );
				}
				else
				{
					//check player pref
					if ( VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog == true )
					{
						Debug.Log( $"[MinimapGridItem::OnEnterRoomButtonPressedUp] Skip decision dialog. Show portal." );
						OpenPortal();
					}
					else
					{
						Debug.Log( $"[MinimapGridItem::OnEnterRoomButtonPressedUp] Show decision dialog." );
						ShowHideDecisionDialog( true );
						this.decisionDialog.SetRoomInformation( this.roomToken, this.roomName, this.portalData, this.ongoingDynamicSessionData );
					}
				}
			}
		}

		/// <summary>
		/// Starting the coroutine first sets the cooldown flag immediately, because a Unity
		/// coroutine runs up to its first yield inside StartCoroutine.
		/// </summary>
		private void PopupNotification()
		{
			//Cooldown
			StartCoroutine( WaitPopupNotificationCoroutine() );

			//Popup notification
			var theMessage = LanguageManager.Instance.GetTextValue( "STRING_Space_Full_CCU_Nofitication" );
			var eventGlobalNotification = new VRMeeting.Altatro.VFB.Events.CreateOmniCommonNotificationEvent(
				VRMeeting.Notification.OmniCommonNotificationView.NotificationIcon.Error
				, 4
				, theMessage
				, false );
			CommonComponent.EventBus.TriggerEvent( eventGlobalNotification );
		}

		/// <summary>
		/// If the object is deactivated during the wait, the coroutine stops and the flag stays
		/// true until OnEnable resets it.
		/// </summary>
		private IEnumerator WaitPopupNotificationCoroutine()
		{
			this.isShowingNotification = true;
			yield return new WaitForSeconds( 6 );
			this.isShowingNotification = false;
		}

		/// <summary>
		/// Changes the active state only when it differs, so repeated calls don't re-run the
		/// dialog's enable or disable handlers.
		/// </summary>
		private void ShowHideDecisionDialog( bool show )
		{
			if ( this.decisionDialog.gameObject.activeSelf != show )
			{
				this.decisionDialog.gameObject.SetActive( show );
			}
		}

		/// <summary>
		/// The token and session data are passed only when the dialog is newly shown; if it is
		/// already active it keeps the data from the earlier call.
		/// </summary>
		private void ShowHideJoinInputDialog( bool show )
		{
			if ( this.joinInputDialog.gameObject.activeSelf != show )
			{
				this.joinInputDialog.gameObject.SetActive( show );
				if ( show == true )
				{
					this.joinInputDialog.SetTargetRoomToken( this.roomToken );
					this.joinInputDialog.SetDynamicSessionData( this.ongoingDynamicSessionData );
				}
			}
		}

		/// <summary>
		/// Builds a fresh portal model instead of reusing the stored one, so writing the
		/// panel-based position and rotation through ref leaves this.portalData unchanged. It then
		/// sends the transit event, followed by the event that closes the minimap.
		/// </summary>
		private void OpenPortal()
		{
			Debug.Log( "[MinimapGridItem::OpenPortal]" );
			VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel portalData = new VRMeeting.Altatro.Portal.ViverseSuperAppPortalModel();
			portalData.RoomId = this.portalData.RoomId;
			portalData.RoomToken = this.portalData.RoomToken;
			portalData.Password = this.portalData.Password;
			portalData.sceneKey = this.portalData.sceneKey;
			VRMeeting.Vfb.Ui.Util.VfbUiUtil.GetPortalPositionAndRotationForPanel( this.transform, ref portalData.OpenOnPosition, ref portalData.OpenOnRotation );

			var eventSuperAppPortalTransit = new VRMeeting.Altatro.Events.ViverseUseSuperAppPortalTransitToOtherRoomEvent( portalData );
			CommonComponent.EventBus.TriggerEvent( eventSuperAppPortalTransit );
			CommonComponent.EventBus.TriggerEvent( new VRMeeting.Events.Minimap.CloseMinimapEvent() );
		}

		#region Out events
		/// <summary>
		/// Stores the guest answer, which the container check reads right after it raises its
		/// query.
		/// </summary>
		private void OnVfbReturnIsGuestAndBackToContainerEvent( VRMeeting.Altatro.VFB.Events.VfbReturnIsGuestAndBackToContainerEvent inEvent )
		{
			this.isGuestAllowToContainer = inEvent.isGuestAndAllowToContainer;
		}
		#endregion
	}
}
