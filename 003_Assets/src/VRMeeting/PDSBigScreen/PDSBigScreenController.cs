/*
 * Drives one shared big screen, identified by screenIndex, from event-bus messages. Cast, uncast,
 * close-request and server presenter events each store the presenter in bsModel, refresh the name
 * shown by bsView, then open or close the screen. isOpened makes each open or close transition
 * raise a single monitor event. A separate set of requesting GameObjects drives the index preview:
 * the first requester opens it and the last one leaving closes it.
 * CleanIfPresenterOffLineAndNoWindowOccupied queries the presenter's windows and reads the reply
 * that OnPDSReturnWindowTransformInfoEvent leaves in sameOwnerIdWinsTransforms.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using VRMeeting.Menu;
using VRMeeting.PDS;
using VRMeeting.VRWhiteboard;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using CommonComponent;

using VRMeeting.Events.PDSBigScreen;
using VRMeeting.Events.PDS.UI;


namespace VRMeeting.PDSBigScreen
{
	public class PDSBigScreenController : MenuController
	{
		/*
			Attributes
		 */

		private Dictionary<GameObject, int> previewRequesterTable = new Dictionary<GameObject, int>();

		/// <summary>
		/// Both are assigned by the overrides below. SetPresenter dereferences both, so it needs
		/// them set first.
		/// </summary>
		private PDSBigScreenView bsView = null;
		private PDSBigScreenModel bsModel = null;

		[SerializeField]
		private PDSBigScreenAnimationHandler bsAnimationHandler = null;

		/// <summary>
		/// Every screen-specific event is compared against this index, so two screens sharing an
		/// index would both react.
		/// </summary>
		[SerializeField]
		private int screenIndex = 0;

		[SerializeField]
		private Transform pivotForWhiteboard = null;

		/// <summary>
		/// Local open state that lets OpenScreen and CloseScreen ignore repeated calls.
		/// </summary>
		private bool isOpened = false;


		/// <summary>
		/// Reply slot for the window query. It is reset to null before each query, filled by the
		/// reply handler and cleared after use.
		/// </summary>
		private Transform[] sameOwnerIdWinsTransforms = null;

		/*
			Methods - MenuController
		 */

		protected override void SetMenuView(MenuView view)
		{
			// The `as` cast yields null when the view is not a PDSBigScreenView.
			bsView = view as PDSBigScreenView;
		}

		protected override void CreateMenuModel()
		{
			bsModel = new PDSBigScreenModel();
		}

		protected override void Awake()
		{
			base.Awake();
		}

		#region Event 
		/// <summary>
		/// Subscriptions are paired one for one with OnDisable, so a disabled screen stops reacting
		/// and re-enabling does not register the handlers twice.
		/// </summary>
		private void OnEnable ()
		{
			EventBus.StartListeningEvent<RequestRegisterBigScreenEvent>(OnRequestRegisterBigScreen);
			EventBus.StartListeningEvent<VRMeeting.Events.SetBigScreenPresenterEvent>(OnGetBigScreenPresenterFromServer);

			EventBus.StartListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnBeingRequestedToCloseBigScreen);

			EventBus.StartListeningEvent<OpenBigScreenIndexPreviewEvent>(OnOpenBigScreenIndexPreview);
			EventBus.StartListeningEvent<CloseBigScreenIndexPreviewEvent>(OnCloseBigScreenIndexPreview);
			EventBus.StartListeningEvent<VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent>(OnCastPDSScreen);
			EventBus.StartListeningEvent<VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent>(OnUncastPDSScreen);
			EventBus.StartListeningEvent<PDSReturnWindowTransformInfoEvent>(OnPDSReturnWindowTransformInfoEvent);
		}

		private void OnDisable ()
		{
			EventBus.StopListeningEvent<RequestRegisterBigScreenEvent>(OnRequestRegisterBigScreen);
			EventBus.StopListeningEvent<VRMeeting.Events.SetBigScreenPresenterEvent>(OnGetBigScreenPresenterFromServer);
			EventBus.StopListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnBeingRequestedToCloseBigScreen);

			EventBus.StopListeningEvent<OpenBigScreenIndexPreviewEvent>(OnOpenBigScreenIndexPreview);
			EventBus.StopListeningEvent<CloseBigScreenIndexPreviewEvent>(OnCloseBigScreenIndexPreview);
			EventBus.StopListeningEvent<VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent>(OnCastPDSScreen);
			EventBus.StopListeningEvent<VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent>(OnUncastPDSScreen);
			EventBus.StopListeningEvent<PDSReturnWindowTransformInfoEvent>(OnPDSReturnWindowTransformInfoEvent);
		}
		#endregion
		public bool IsBigScreenSharing ()
		{
			// Both a null and an empty presenter id count as not sharing.
			return !string.IsNullOrEmpty ( bsModel.PresenterId );
		}

		private void OnCastPDSScreen(VRMeetingMultiplayerCastPDSScreenWithScreenIndexEvent theEvent)
		{
			// Cast events aimed at other screens are ignored.
			if ( theEvent.screenIndex != screenIndex )
			{
				return;
			}

			Debug.Log("[PDSBigScreenController::OnCastPDSScreen] Screen index: " + screenIndex + ", userId: " + theEvent.senderPlayerId + ", isOccupiedByRoomCreator : " + theEvent.isOccupiedByRoomCreator );

			// The presenter is stored before opening, so the view already shows the name when
			// listeners see the open event.
			SetPresenter( theEvent.senderPlayerId, theEvent.isOccupiedByRoomCreator );
			OpenScreen();
		}
		
		private void OnUncastPDSScreen(VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent theEvent)
		{
			if ( theEvent.screenIndex != screenIndex )
			{
				return;
			}
			Debug.Log("[PDSBigScreenController::OnUncastPDSScreen] Screen index: " + screenIndex + ", userId: " + theEvent.senderPlayerId );

			// Clears the presenter id, the room-creator flag and the displayed name before
			// closing.
			SetPresenter ( null, false );
			CloseScreen();
		}
		private void OnOpenBigScreenIndexPreview(OpenBigScreenIndexPreviewEvent theEvent)
		{
			Debug.Log("[PDSBigScreenController::OnOpenBigScreenIndexPreview][BEGIN] Open index preview. Screen index: " + screenIndex + ", object name: " + theEvent.emitObject.name);
			
			// The count is checked before adding, so the preview opens only on the step from zero
			// requesters to one. Example: A opens it (count 0 → open, count 1), B joins (count 2),
			// A leaves (count 1), B leaves (count 0 → close).
			if(0 == this.previewRequesterTable.Count)
			{
				Debug.Log("[PDSBigScreenController::OnOpenBigScreenIndexPreview] The object count was 0 so call OpenIndexPreview.");
				OpenIndexPreview();	
			}

			
			// A repeated request from the same object is ignored, so one close from it is enough
			// to release it.
			if(false == this.previewRequesterTable.ContainsKey(theEvent.emitObject))
			{
				this.previewRequesterTable.Add(theEvent.emitObject, 0);
				Debug.Log("[PDSBigScreenController::OnOpenBigScreenIndexPreview] All objects requesting index preview: Number is " + previewRequesterTable.Count);
				
				foreach(var kvp in this.previewRequesterTable) 
				{
					Debug.Log("[PDSBigScreenController::OnOpenBigScreenIndexPreview]    Screen index: " + screenIndex + ", request index preview object: " + kvp.Key.name);
				}
			}
			Debug.Log("[PDSBigScreenController::OnOpenBigScreenIndexPreview][END]");
		}

		private void OnCloseBigScreenIndexPreview(CloseBigScreenIndexPreviewEvent theEvent)
		{	
			Debug.Log("[PDSBigScreenController::OnCloseBigScreenIndexPreview][BEGIN] Close index preview. Screen index: " + screenIndex + ", object name: " + theEvent.emitObject.name);
			// An unknown object is simply not removed. The zero check below still runs, so a stray
			// close on an empty set calls CloseIndexPreview again.
			if(true == this.previewRequesterTable.ContainsKey(theEvent.emitObject))
			{
				this.previewRequesterTable.Remove(theEvent.emitObject);
			}
			
			Debug.Log("[PDSBigScreenController::OnCloseBigScreenIndexPreview] Remaining objects requesting index preview: Number is " + previewRequesterTable.Count);
			foreach(var kvp in this.previewRequesterTable) 
			{
				Debug.Log("[PDSBigScreenController::OnCloseBigScreenIndexPreview]    Screen index: " + screenIndex + ", object name: " + kvp.Key.name);
			}

			if(0 == this.previewRequesterTable.Count)
			{
				Debug.Log("[PDSBigScreenController::OnCloseBigScreenIndexPreview] The object count is 0 so call CloseIndexPreview.");
				CloseIndexPreview();
			}
			
			Debug.Log("[PDSBigScreenController::OnCloseBigScreenIndexPreview][END]");
		}

		private void OnRequestRegisterBigScreen(RequestRegisterBigScreenEvent theEvent)
		{
			Debug.Log("[PDSBigScreenController::OnRequestRegisterBigScreen] Register screen to BigScreenDevice. Screen index: " + screenIndex);

			// Hands this screen's index and GameObject to the device that asked for registration.
			theEvent.requesterBigScreenDevice.RegisterBigScreen(this.screenIndex, this.gameObject);
		}

		private void OnBeingRequestedToCloseBigScreen(VRMeetingMultiplayerScreenCloseEvent theEvent)
		{
			// An index of -1 acts as a wildcard that closes every screen.
			if(-1 == theEvent.screenIndex || screenIndex == theEvent.screenIndex)
			{
				Debug.Log("[PDSBigScreenController::OnBeingRequestedToCloseBigScreen] Applied screen index: " + screenIndex + ", screen index in event: " + theEvent.screenIndex);

				SetPresenter(null, false);
				CloseScreen();
			}
		}

		private void OnGetBigScreenPresenterFromServer(VRMeeting.Events.SetBigScreenPresenterEvent theEvent)
		{
			if(screenIndex != theEvent.data.screenIndex)
			{
				return;
			}
			Debug.Log("[PDSBigScreenController::OnGetBigScreenPresenterFromServer] Presenter Id: " + theEvent.data.presenterId + ", Screen index: " + screenIndex + ", isOccupiedByRoomCreator : " + theEvent.data.isOccupiedByRoomCreator );
			
			// The presenter is stored first. The check below may clear it again when the screen is
			// no longer held, and the screen then closes.
			SetPresenter(theEvent.data.presenterId,theEvent.data.isOccupiedByRoomCreator);
			if ( CleanIfPresenterOffLineAndNoWindowOccupied() )
			{
				OpenScreen();
			}
			else
			{
				CloseScreen();
			}
		}

		private void OpenIndexPreview()
		{
			Debug.Log("[PDSBigScreenController::OpenIndexPreview] Screen index: " + screenIndex);
			this.bsAnimationHandler.OpenIndexPreview(screenIndex);
		}

		private void CloseIndexPreview()
		{
			Debug.Log("[PDSBigScreenController::CloseIndexPreview] Screen index: " + screenIndex);
			this.bsAnimationHandler.CloseIndexPreview(screenIndex);
		}

		private void OpenScreen()
		{
			Debug.Log("[PDSBigScreenController::OpenScreen] Screen index: " + screenIndex);
			if(true == this.isOpened)
			{
				Debug.Log("[PDSBigScreenController::OpenScreen] Screen is already opened, ignore. Screen index: " + screenIndex);
				return;
			}
			
			this.isOpened = true;
			// Only raises the start event; the opening itself is left to the listeners.
			EventBus.TriggerEvent(new MonitorOpenStartEvent(this.gameObject));
		}

		private void CloseScreen()
		{
			Debug.Log("[PDSBigScreenController::CloseScreen] Screen index: " + screenIndex);
			if(false == this.isOpened)
			{
				Debug.Log("[PDSBigScreenController::CloseScreen] Screen is already closed, ignore. Screen index: " + screenIndex);
				return;
			}
			
			this.isOpened = false;
			EventBus.TriggerEvent(new MonitorCloseStartEvent(this.gameObject));
		}

		private void SetPresenter(string presenterId ,bool inIsOccupiedByRoomCreator)
		{
			bsModel.PresenterId = presenterId;
			bsModel.IsOccupiedByRoomCreator = inIsOccupiedByRoomCreator;
			// PresenterName is read from the model after both fields are updated.
			bsView.SetPresenterName ( bsModel.PresenterName );
		}

		/// <summary>
		/// Returns true when the screen should stay open. The checks run in order: an empty id
		/// gives false; the local user as presenter gives true; a room-creator hold in the user's
		/// own personal office gives true; a room-creator hold with permanent public windows gives
		/// true. Otherwise the presenter must be online or have a window on this screen. When
		/// neither holds, it clears the presenter before returning false.
		/// </summary>
		public bool CleanIfPresenterOffLineAndNoWindowOccupied()
		{
			Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] Screen index: " + screenIndex);
			if(this.bsModel.PresenterId == null || this.bsModel.PresenterId == "")
			{
				return false ;
			}

			if ( this.bsModel.IsPresenterMe () )
			{
				return true ;
			}

			if(true == IsInSelfPersonalOffice() && IsOccupiedByRoomCreator())
			{
				Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] User in self personal office, and this big screen is occupied by room creator");
				return true;
			}

			if(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows && IsOccupiedByRoomCreator())
			{
				Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] Permanent is on, and this big screen is occupied by room creator");
				return true;
			}
			var tempIsPresenterOnline = null != VRMeetingDataManager.instance.UsersData.GetOnlineUser ( bsModel.PresenterId );

			var tempIsThereWindowOnBigScreen = false ;
			sameOwnerIdWinsTransforms = null;
			// The reply is read once TriggerEvent returns. If no handler has filled the slot by
			// then, the result counts as no window.
			EventBus.TriggerEvent(new PDSQueryWindowByOwnerEvent(this.bsModel.PresenterId));
			if ( null != sameOwnerIdWinsTransforms )
			{
				for(int i =0;i<sameOwnerIdWinsTransforms.Length;i++)
				{
					// Unity's == on Vector3 and Quaternion allows tiny float differences. A window
					// counts only when it sits at essentially this screen's position, rotation and
					// local scale.
					if(sameOwnerIdWinsTransforms[i].position==transform.position&&
						sameOwnerIdWinsTransforms[i].rotation==transform.rotation&&
						sameOwnerIdWinsTransforms[i].localScale==transform.localScale)
					{
						tempIsThereWindowOnBigScreen = true ;
						break;
					}
				}
				// Cleared so a later query cannot reuse this reply.
				sameOwnerIdWinsTransforms = null;
			}
			Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] tempIsThereWindowOnBigScreen : " + tempIsThereWindowOnBigScreen );
			// Example: an offline presenter whose window still sits on the screen keeps it open
			// and returns true.
			if ( !tempIsPresenterOnline && !tempIsThereWindowOnBigScreen )
			{
				Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] Presenter is offline and no window occupied. Clean the presenter. Screen index: " + screenIndex);
				SetPresenter( null, false );
				return false ;
			}
			Debug.Log("[PDSBigScreenController::CleanIfPresenterOffLineAndNoWindowOccupied] Presenter is online or a published window occupied.");
			return true ;
		}

		/// <summary>
		/// Returns true only when a remote presenter has gone offline, and clears the presenter in
		/// that case. Unlike the method above, it ignores windows and the room-creator flag.
		/// </summary>
		public bool IsPresenterNotMeAndOffline()
		{
			if(this.bsModel == null)
			{
				Debug.LogError( "[PDSBigScreenController::IsPresenterNotMeAndOffline] No presenter data");
				return false;
			}

			if(this.bsModel.PresenterId == null || this.bsModel.PresenterId == "")
			{
				Debug.LogError( "[PDSBigScreenController::IsPresenterNotMeAndOffline] No presenter data");
				return false;
			}

			if(this.bsModel.IsPresenterMe())
			{
				Debug.Log( "[PDSBigScreenController::IsPresenterNotMeAndOffline] Presenter is self");
				return false;
			}
			
			if(null == VRMeetingDataManager.instance.UsersData.GetOnlineUser ( bsModel.PresenterId ))
			{
				Debug.Log( "[PDSBigScreenController::IsPresenterNotMeAndOffline] Presenter Id: " + this.bsModel.PresenterId + " is no longer online. Clean the presenter. Screen index: " + screenIndex);
				SetPresenter( null, false);
				return true;
			}

			return false;
		}

		public Transform GetPivotForWhiteboard()
		{
			return pivotForWhiteboard;
		}


		public bool IsOccupiedByRoomCreator()
		{
			// A missing model reads as not occupied by the room creator.
			if (bsModel == null)
			{
				return false;
			}
			return bsModel.IsOccupiedByRoomCreator;
		}


		/// <summary>
		/// Changes only the event filter. It does not re-register the screen or touch the preview
		/// set.
		/// </summary>
		public void SetScreenIndex(int inIndex)
		{
			screenIndex = inIndex;
		}

		private bool IsInSelfPersonalOffice()
		{
			// Session and room data are null-checked before their fields are read. All five
			// conditions must hold, including that the signed-in account is the room's creator.
			return (null != VRMeetingDataManager.instance.SessionData && 
				 VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
				VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice &&
				CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene &&
				CommonComponent.SocialManager.instance.IsSignInAccount( VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator ));
		}

		private void OnPDSReturnWindowTransformInfoEvent(PDSReturnWindowTransformInfoEvent inEvent)
		{
			// Stores whatever the reply carries, even when no query is pending.
			sameOwnerIdWinsTransforms = inEvent.windowsTransforms;
		}
	}
}
