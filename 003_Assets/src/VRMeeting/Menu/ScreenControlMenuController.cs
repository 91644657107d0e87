/*
 * Drives the menu on the shared big screen, tracking who presents and which controls to show.
 * SetPresenterId updates the model and name text, hides presenter-only parts for remote
 * presenters, checks whether a remote presenter is still online and announces the change. Handlers
 * for monitor open, ready and close and for request waiting toggle the control, presenter,
 * close-button and loading-circle roots, and UpdateMenuInteractionStatus raises focus events only
 * on a change. Closing runs as a callback chain: clear the presenter state, save the big-screen
 * value 0 with the local user id, then send the close message.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Session;

namespace VRMeeting.Menu {

	public class ScreenControlMenuController : MenuController 
	{
		[SerializeField]
		GameObject controlRoot;
		[SerializeField]
		GameObject movieVolumeWidgetRoot;
		[SerializeField]
		GameObject presenterRoot;
		[SerializeField]
		GameObject closeScreenBtnRoot;
		/// <summary>
		/// Every entry follows the web request waiting state, on enable and on each
		/// WaitForRequestEvent.
		/// </summary>
		[SerializeField]
		GameObject [] loadingCircleObjs;
		[SerializeField]
		UI.HoverScrollableText hoverScrollableText;
		/// <summary>
		/// Enabled only when the presenter name is long enough for the hover text to scroll.
		/// </summary>
		[SerializeField]
		Collider nameTextHoverCollider;

		/// <summary>
		/// Last state reported through the focus events, so each change is announced only once.
		/// </summary>
		private bool isMenuInteractable = false;
		private ScreenControlMenuView screenControlMenuView;
		private ScreenControlMenuModel screenControlMenuModel;

		protected override void SetMenuView(MenuView view)
		{
			this.screenControlMenuView = view as ScreenControlMenuView;
		}
		
		protected override void CreateMenuModel()
		{
			this.screenControlMenuModel = new ScreenControlMenuModel();
		}

		public bool IsPresenterMe()
		{
			return screenControlMenuModel.IsPresenterMe;
		}

		/// <summary>
		/// Ignored when the id equals the current one, so repeated events neither re-announce nor
		/// rerun the offline check. An empty id means no presenter.
		/// </summary>
		public void SetPresenterId(string id, string name = "")
		{
			Debug.Log("[ScreenControlMenuController][SetPresenterId] presenterId: " + id );
			if(screenControlMenuModel.PresenterId == id)
			{
				return;
			}

			screenControlMenuModel.SetPresenter(id, name);

			screenControlMenuView.SetNameText(screenControlMenuModel.PresenterName);

			nameTextHoverCollider.enabled = hoverScrollableText.IsLongEnoughForScroll();

			// A remote presenter's viewers never keep the control root.
			if(!screenControlMenuModel.IsPresenterMe && controlRoot.activeInHierarchy)
			{
				controlRoot.SetActive(false);
			}
			
			// The close button hides when someone else presents and shows again once the model has
			// no presenter; when the local user presents with a non-empty id, neither branch
			// changes it.
			if( !screenControlMenuModel.IsPresenterMe && !string.IsNullOrEmpty(id) && closeScreenBtnRoot.activeInHierarchy )
			{
				closeScreenBtnRoot.SetActive(false);
			}
			else if( string.IsNullOrEmpty(screenControlMenuModel.PresenterId) && !closeScreenBtnRoot.activeInHierarchy )
			{
				closeScreenBtnRoot.SetActive(true);
			}

			// May force the screen closed if the new remote presenter is offline.
			ClearIfPresenterOffLine();

			UpdateMenuInteractionStatus();

			EventBus.TriggerEvent<PresenterInfoUiUpdateEvent>(
				new PresenterInfoUiUpdateEvent(
				id, screenControlMenuModel.PresenterName));
		}

		public void OnClosedBtnClicked()
		{
			Debug.Log("[ScreenControlMenuController][OnClosedBtnClicked]");
			ClosedScreen();
		}

		public void SetMovieVolumeWidgetActive(bool active)
		{
			movieVolumeWidgetRoot.SetActive(active);
		}

		/// <summary>
		/// True when the control root is shown, when the presenter row is shown with a name long
		/// enough to scroll, or when the close button is shown.
		/// </summary>
		bool IsMenuInteractable()
		{
			var t = presenterRoot.activeInHierarchy && hoverScrollableText.IsLongEnoughForScroll();
			return controlRoot.activeInHierarchy || t || closeScreenBtnRoot.activeInHierarchy;
		}

		/// <summary>
		/// Raises MenuFocusEvent or MenuLeaveFocusEvent with this object's name only when the
		/// answer differs from the stored one; two calls that both find the close button active
		/// send a single focus event.
		/// </summary>
		void UpdateMenuInteractionStatus()
		{
			var t = IsMenuInteractable();
			if(isMenuInteractable == t)
			{
				return;
			}

			if(t)
			{
				EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
			}
			else
			{
				EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
			}
			isMenuInteractable = t;
		}

		/// <summary>
		/// Listeners are registered before the requests below, so any of these events raised during
		/// them reaches this menu. Loading circles are synced to the current waiting flag because
		/// WaitForRequestEvent changes made while disabled were not heard.
		/// </summary>
		void OnEnable()
		{
            EventBus.StartListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StartListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
            EventBus.StartListeningEvent<BigScreenSharingMenuSpawnEvent>(OnBigScreenSharingMenuSpawned);
            EventBus.StartListeningEvent<MonitorOpenCompleteEvent>(OnMonitorOpenComplete);
            EventBus.StartListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StartListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
			EventBus.StartListeningEvent<ClosedScreenCommandEvent>(OnClosedScreenCommand);
			EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
			EventBus.StartListeningEvent<MonitorReadyEvent>(OnMonitorReady);
			Debug.Log("[ScreenControlMenuController][OnEnable] ScreenControlMenu Enable GetCurrentBigScreenData GetCurrentPresenterState");
			VRMeetingMultiplayerManager.instance.GetCurrentBigScreenData();
			VRMeetingMultiplayerManager.instance.GetCurrentPresenterState();

			for(int i=0; i<loadingCircleObjs.Length; i++)
			{
				loadingCircleObjs[i].SetActive(VRMeetingWebProtectManager.instance.IsWaitingForRequest);
			}
		}
		
		void OnDisable()
		{
			EventBus.StopListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
			EventBus.StopListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
			EventBus.StopListeningEvent<BigScreenSharingMenuSpawnEvent>(OnBigScreenSharingMenuSpawned);
			EventBus.StopListeningEvent<MonitorOpenCompleteEvent>(OnMonitorOpenComplete);
			EventBus.StopListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
			EventBus.StopListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
			EventBus.StopListeningEvent<ClosedScreenCommandEvent>(OnClosedScreenCommand);
			EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
			EventBus.StopListeningEvent<MonitorReadyEvent>(OnMonitorReady);
		}

		void OnWaitForRequest(WaitForRequestEvent theEvent)
		{
			for(int i=0; i<loadingCircleObjs.Length; i++)
			{
				loadingCircleObjs[i].SetActive(theEvent.startWaiting);
			}
		}

		/// <summary>
		/// The presenter row hides while the monitor opens or closes and reappears only on open
		/// completion.
		/// </summary>
		void OnMonitorOpenStart(MonitorOpenStartEvent theEvent)
		{
			presenterRoot.SetActive(false);
		}
		
		void OnMonitorCloseStart(MonitorCloseStartEvent theEvent)
		{
			presenterRoot.SetActive(false);
		}

		void OnMonitorOpenComplete(MonitorOpenCompleteEvent theEvent)
		{
			presenterRoot.SetActive(true);

			// && binds tighter than ||: the close button shows for the local presenter, or when
			// there is no presenter and the control root is hidden.
			if (screenControlMenuModel.IsPresenterMe || 
			    string.IsNullOrEmpty(screenControlMenuModel.PresenterId) && !controlRoot.activeInHierarchy)
			{
				closeScreenBtnRoot.SetActive(true);
			}
			
			UpdateMenuInteractionStatus();
		}

		void OnMonitorReady(MonitorReadyEvent theEvent)
		{
			// Only the local presenter gets the control root, and only once the monitor reports
			// ready.
			if(screenControlMenuModel.IsPresenterMe && !controlRoot.activeInHierarchy)
			{
				Debug.Log("[ScreenControlMenuController][OnMonitorReady] ");
				controlRoot.SetActive(true);
				UpdateMenuInteractionStatus();
			}
		}

		/// <summary>
		/// Tells other listeners whether a remote user holds or cleared the screen; when the local
		/// user presents, no event is raised.
		/// </summary>
		void UpdatePresenterLocalStatus()
		{
			string presenterId = screenControlMenuModel.PresenterId;
			if(string.IsNullOrEmpty(presenterId))
			{
				EventBus.TriggerEvent(new PresenterClearByOtherEvent());
				return;
			}

			if(!screenControlMenuModel.IsPresenterMe)
			{
				EventBus.TriggerEvent(new PresenterSetByOtherEvent(presenterId));
			}
		}

		void OnBigScreenSharingMenuSpawned(BigScreenSharingMenuSpawnEvent theEvent)
		{
			UpdatePresenterLocalStatus();
		}

		void OnSetBigScreenPresenter(SetBigScreenPresenterEvent theEvent)
		{
			Debug.Log("[ScreenControlMenuController][OnSetBigScreenPresenter]"  );
			SetPresenterId(theEvent.data.presenterId, theEvent.data.presenterName);
			UpdatePresenterLocalStatus();
		}
		
		/// <summary>
		/// SetPresenterId returns early if the id is already empty, so the close button and focus
		/// state are updated here directly.
		/// </summary>
		void OnScreenClose(VRMeetingMultiplayerScreenCloseEvent theEvent)
		{
			SetPresenterId(string.Empty);
			closeScreenBtnRoot.SetActive(false);
			UpdateMenuInteractionStatus();
		}

		void OnClosedScreenCommand(ClosedScreenCommandEvent theEvent)
		{
			ClosedScreen(theEvent.immediatelyRequest);
		}

		/// <summary>
		/// Asks the web service to clear the listed content types for the current file room, using
		/// its id, token and the app version; success tells other clients to clear the screen
		/// content, failure only logs.
		/// </summary>
		void CleanSharingContent()
		{
			VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
			ClearSpecificContentRoomData clearScreenData = new ClearSpecificContentRoomData();
			clearScreenData.contentTypes = "pptmoviepicpdf";
			clearScreenData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
			clearScreenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
			clearScreenData.version = Version.GetFullVersion();
			
			vrMeetingWebServiceHelper.ClearSpecificContentRoomDataRequest(
				clearScreenData,
				ClearScreenDataSucceedCallback,
				ClearScreenDataFailedCallback);
		}
		
		private void ClearScreenDataSucceedCallback(RequestRoomDataEvent inData)
		{
			Debug.Log("[ScreenControlMenuController][ClearScreenDataSucceedCallback]");
			VRMeetingMultiplayerManager.instance.SendClearBigScreenContentMessage();
		}
		
		private void ClearScreenDataFailedCallback(string message)
		{
			Debug.LogError("[ScreenControlMenuController][ClearScreenDataFailedCallback] Clear screen data failed: " + message);
		}

		/// <summary>
		/// Clears content, starts the presenter-clear chain without the immediate flag, and raises
		/// ForceClosedScreenEvent at once without waiting for either request.
		/// </summary>
		private void ForceClosedScreen()
		{
			Debug.Log("[ScreenControlMenuController][ForceClosedScreen]");
			CleanSharingContent();
			VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, false, OnSavePresenterEmptyComplete, OnSavePresenterEmptyError);
			EventBus.TriggerEvent(new ForceClosedScreenEvent());
		}

		/// <summary>
		/// Closing is allowed for the presenter, or for anyone when there is no presenter. The
		/// presenter first clears the presenter state; with no presenter the chain starts at the
		/// big-screen save. Otherwise an error is logged and nothing is sent.
		/// </summary>
		void ClosedScreen(bool immediatelyRequest = false)
		{
			if(VRMeetingMultiplayerManager.instance == null)
			{
				Debug.LogError("[ScreenControlMenuController][ClosedScreen] VRMeetingMultiplayerManager is null\n" +
					"Unable to ClosedScreen");
				return;
			}

			if(screenControlMenuModel.IsPresenterMe)
			{
				Debug.Log("[ScreenControlMenuController][ClosedScreen] screen is mine");
				VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest, OnSavePresenterEmptyComplete, OnSavePresenterEmptyError);
			}
			else if(string.IsNullOrEmpty(screenControlMenuModel.PresenterId))
			{
				Debug.Log("[ScreenControlMenuController][ClosedScreen] screen has no presenter" );
				string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				VRMeetingMultiplayerManager.instance.SaveBigScreenData(0, myId, OnSaveBigScreenZeroComplete, OnSaveBigScreenZeroError);
			}
			else
			{
				Debug.LogError("[ScreenControlMenuController][ClosedScreen] presenter not me nor empty" );
				return;
			}
		}

		/// <summary>
		/// Second link of the close chain: saves 0 with the local user id, and its completion sends
		/// the close message.
		/// </summary>
		void OnSavePresenterEmptyComplete()
		{
			Debug.Log("[ScreenControlMenuController][OnSavePresenterEmptyComplete]");
			string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			VRMeetingMultiplayerManager.instance.SaveBigScreenData(0, myId, OnSaveBigScreenZeroComplete, OnSaveBigScreenZeroError);
		}

		void OnSavePresenterEmptyError(string data)
		{
			Debug.LogError("[ScreenControlMenuController][OnSavePresenterEmptyError] ret: " + data);
		}

		void OnSaveBigScreenZeroComplete()
		{
			Debug.Log("[ScreenControlMenuController][OnSaveBigScreenZeroComplete]");
			VRMeetingMultiplayerManager.instance.SendCloseScreenMessage();
		}

		void OnSaveBigScreenZeroError(string data)
		{
			Debug.LogError("[ScreenControlMenuController][OnSaveBigScreenZeroError] ret: " + data);
		}

		/// <summary>
		/// Acts only for a remote presenter; if that user is missing from the online list, this
		/// client forces the screen closed.
		/// </summary>
		void ClearIfPresenterOffLine()
		{
			Debug.Log("[ScreenControlMenuController][ClearIfPresenterOffLine]" );
			if (string.IsNullOrEmpty(screenControlMenuModel.PresenterId) || 
				screenControlMenuModel.IsPresenterMe)
			{
				return;
			}

			if(VRMeetingDataManager.instance.UsersData.GetOnlineUser(screenControlMenuModel.PresenterId) == null)
			{
				Debug.Log("[ScreenControlMenuController][ClearIfPresenterOffLine] presenterId: " + screenControlMenuModel.PresenterId + "is no longer online. Perform clean");
				ForceClosedScreen();
			}
		}
	}
}
