/*
 * Drives a world-space dashboard panel that lists dynamic sessions for today and for roughly the
 * next six months, and routes clicks on it to the joining, settings, profile and refresh flows.
 * SetDashboard is the entry point: it loads the avatar snapshot and asks a web service for
 * sessions. The JSON reply is split into today and upcoming lists, and each session is cloned from
 * a template into one of two content roots. The panel is hidden by parking it far below the scene
 * and shown again by restoring the height it had before. Its own clicks and the EventBus events it
 * receives while enabled both do this. The refresh button starts a chain of asynchronous calls
 * (buildings, user info, name update, org meetings), and isRefreshing guards it until the chain
 * ends in success or failure.
 */
using System;
using System.Collections.Generic;
using Caress;
using CommonComponent;
using Newtonsoft.Json.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Menu;
using VRMeeting.Utils;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Vfb.Ui.Util;
using TMPro;

/// <summary>
/// class: AltatroDashboardController
/// Handles the logic of AltatroDashboardController.
/// 
/// </summary>
namespace VRMeeting.Altatro.Dashboard
{
	/// <summary>
	/// Keeps the inspector-wired widgets, the cloned session rows and the pending join request in
	/// instance fields. The click handlers, EventBus handlers and service callbacks below read and
	/// reset these fields.
	/// </summary>
	public class AltatroDashboardController : MonoBehaviour
	{
		#region Inspector settings

		/// <summary>
		/// Its material, not a sprite, receives the avatar snapshot texture in SetDashboard.
		/// </summary>
		[SerializeField] private Image userImage;
		/// <summary>
		/// ShowAllEmptyView shows this at the start of each list rebuild, and it is hidden again
		/// only when at least one today or upcoming session is cloned.
		/// </summary>
		[SerializeField] private GameObject emptyContentRoot;
		/// <summary>
		/// Filled by UpdateLocalization with a message chosen by Version.IsChinaSku.
		/// </summary>
		[SerializeField] private TextMeshProUGUI emptyContentText;
		[SerializeField] private TextMeshProUGUI todayText;
		[SerializeField] private TextMeshProUGUI upComingText;
		[SerializeField] private TextMeshProUGUI settingText;
		[SerializeField] private TextMeshProUGUI joinSessionText;
		/// <summary>
		/// Parent of the today and upcoming sections; ShowAllEmptyView turns it off and
		/// OnRetrieveSessionComplete turns it back on when a section has items.
		/// </summary>
		[SerializeField] private GameObject meetingContentRoot;
		[SerializeField] private GameObject todayContentRoot;
		[SerializeField] private GameObject upComingContentRoot;
		[SerializeField] private GameObject dynamicSessionScrollContent;
		/// <summary>
		/// Cloned once per session in CloneSessionItems; the template itself is not parented or
		/// activated in this class.
		/// </summary>
		[SerializeField] private GameObject meetingItemTemplate;
		/// <summary>
		/// Closed by ReboundDashboard, ShowAllEmptyView and OnClickCancelJoinSession, so a stale
		/// confirmation is not left open.
		/// </summary>
		[SerializeField] private GameObject joinSessionDialogue;
		[SerializeField] private TextMeshProUGUI joinSessionDialogueTitle;
		[SerializeField] private TextMeshProUGUI joinSessionDialogueDontAskAgain;
		[SerializeField] private TextMeshProUGUI joinSessionDialogueConfirm;
		[SerializeField] private TextMeshProUGUI joinSessionDialogueCancel;
		[SerializeField] private GameObject enterSpaceDialogue;
		[SerializeField] private GameObject inputJoinDialogue;
		/// <summary>
		/// ShowAllEmptyView enables the VR settings button and disables the VM one; nothing else in
		/// this class toggles them.
		/// </summary>
		[SerializeField] private GameObject settingBtnVR;
		[SerializeField] private GameObject settingBtnVM;

		#endregion

		// Values
		private List<GameObject> listSessionItem = new List<GameObject>();
		/// <summary>
		/// Portal request built when a session row is clicked. OnClickConfirmJoinSession refuses to
		/// continue while it is null, and OnClickCancelJoinSession clears it together with
		/// joinDynamicSessionData.
		/// </summary>
		private AltatroSuperAppPortalModel tempJoinPortalData = null;
		private DynamicSessionData joinDynamicSessionData = null;
		/// <summary>
		/// World y position saved before the panel is parked at -99999, so ReboundDashboard can put
		/// it back; it holds 0 until the first hide.
		/// </summary>
		private float tempY = 0;
		/// <summary>
		/// Guards tempY: once the panel is hidden, further HideDashboard calls keep the first saved
		/// height instead of overwriting it with -99999.
		/// </summary>
		private bool isHidden = false;
		/// <summary>
		/// Last state of the don't-ask-again checkbox; it is read only on confirm and reset to
		/// false on cancel.
		/// </summary>
		private bool isDontShowAgain = false;
		/// <summary>
		/// True while the refresh chain started by OnClickRefresh is in flight; repeated clicks
		/// return early until a success or failure callback clears it.
		/// </summary>
		private bool isRefreshing = false;

		/// <summary>
		/// OnEnable is called when the object becomes enabled and active.
		/// Register for event(s).
		/// </summary>
		void OnEnable()
		{
			Debug.Log("[AltatroDashboardController]:[OnEnable]");
			// These five event types are registered here and removed in OnDisable, so a disabled
			// or destroyed dashboard receives none of them.
			EventBus.StartListeningEvent<HideDashboardEvent>(OnHideDashboardEvent);
			EventBus.StartListeningEvent<ReboundDashboardEvent>(OnReboundDashboardEvent);
			EventBus.StartListeningEvent<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            EventBus.StartListeningEvent<DestroyDashboardEvent>(OnDestroyDashboardEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            // Announces focus by object name; OnDisable sends the matching leave-focus event with
            // the same name.
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
        }

		/// <summary>
		/// OnDisable is called when the behaviour becomes disabled.
		/// Unregister for event(s).
		/// </summary>
		void OnDisable()
		{
            Debug.Log("[AltatroDashboardController]:[OnDisable]");
            EventBus.StopListeningEvent<HideDashboardEvent>(OnHideDashboardEvent);
			EventBus.StopListeningEvent<ReboundDashboardEvent>(OnReboundDashboardEvent);
			EventBus.StopListeningEvent<AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            EventBus.StopListeningEvent<DestroyDashboardEvent>(OnDestroyDashboardEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(gameObject.name));
            // Also reports the panel as not visible. HideDashboard does this only in non-VR mode,
            // but here it happens in every mode.
            EventBus.TriggerEvent<VfbDashboardUiVisibleEvent>(new VfbDashboardUiVisibleEvent(gameObject, false));
        }

		/// <summary>
		/// Handles the event that destroy this dashboard.
		/// </summary>
		/// <param name="evt"></param>
		private void OnDestroyDashboardEvent(DestroyDashboardEvent evt)
		{
			Debug.Log("[AltatroDashboardController]:[OnDestroyDashboardEvent]");
			// Destroying an active GameObject runs OnDisable first, which unregisters every
			// handler added in OnEnable.
			Destroy(gameObject);
		}

		/// <summary>
		/// Handles the event of closing super app portal
		/// </summary>
		/// <param name="evt"></param>
		private void OnAltatroCloseSuperAppPortalEvent(AltatroCloseSuperAppPortalEvent evt)
		{
			Debug.Log("[AltatroDashboardController]:[OnAltatroCloseSuperAppPortalEvent]");
			// Closing the portal brings the dashboard back; null is passed because the rebound
			// handler does not use its argument.
			OnReboundDashboardEvent(null);
		}

		/// <summary>
		/// Handles the event that hide dashboard.
		/// </summary>
		/// <param name="evt"></param>
		private void OnHideDashboardEvent(HideDashboardEvent evt)
		{
			Debug.Log("[AltatroDashboardController]:[OnHideDashboardEvent]");
			HideDashboard();
		}

		/// <summary>
		/// Hide Dashboard
		/// </summary>
		private void HideDashboard()
		{
            Debug.Log("[AltatroDashboardController]:[HideDashboar]");
            // Only the first hide records the height. A second hide while already parked would
            // otherwise store -99999, and Rebound could not restore the panel.
            if (!isHidden)
            {
                tempY = transform.position.y;
            }
            isHidden = true;
			// Moves the panel far below the scene instead of deactivating it, so OnDisable does
			// not run and its event handlers stay registered.
			transform.position = new Vector3(transform.position.x, -99999, transform.position.z);
			// Visibility is broadcast only in non-VR mode; in VR the position change is the only
			// effect.
			if (VRSystem.instance.IsNonVRMode)
			{
                EventBus.TriggerEvent<VfbDashboardUiVisibleEvent>(new VfbDashboardUiVisibleEvent(gameObject, false));
            }
        }

		/// <summary>
		/// Handles the event that rebound dashboard.
		/// </summary>
		/// <param name="evt"></param>
		private void OnReboundDashboardEvent(ReboundDashboardEvent evt)
		{
			Debug.Log("[AltatroDashboardController]:[OnReboundDashboardEvent]");
			ReboundDashboard();
		}

		/// <summary>
		/// Rebound Dashboard
		/// </summary>
		private void ReboundDashboard()
		{
            Debug.Log("[AltatroDashboardController]:[ReboundDashboard]");
            // Restores the y saved by the first HideDashboard; if the panel was never hidden,
            // tempY is still 0 and the panel moves to height 0.
            transform.position = new Vector3(transform.position.x, tempY, transform.position.z);
            isHidden = false;
			// All three dialogs are closed on return, so the panel reappears in its list view.
			joinSessionDialogue.SetActive(false);
			enterSpaceDialogue.SetActive(false);
			inputJoinDialogue.SetActive(false);
			if (VRSystem.instance.IsNonVRMode)
			{
                EventBus.TriggerEvent<VfbDashboardUiVisibleEvent>(new VfbDashboardUiVisibleEvent(gameObject, true));
            }
		}

		/// <summary>
		/// Handle the event that the PDS settings are changed.
		/// </summary>
		/// <param name="inEvent">Event handles</param>
		private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[AltatroDashboardController]:[OnPDSSettingsChangedEvent]");

            // A null event is ignored; only the Language item triggers a text refresh, and other
            // settings changes do nothing here.
            if(inEvent != null)
            {
                if(inEvent.settingItemId == SettingsItemId.Language)
                {
                    Debug.Log("[AltatroDashboardController]:[OnPDSSettingsChangedEvent]: Language changed");
                    UpdateLocalization();
                }
            }
        }

		/// <summary>
		/// Update localized text.
		/// </summary>
		private void UpdateLocalization()
		{
            Debug.Log("[AltatroDashboardController]:[UpdateLocalization]");
            // Every label is re-read from LanguageManager, so calling this again after a language
            // switch replaces all texts at once.
            settingText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Setting");
            joinSessionText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            string comment = "";
            // China SKU builds use a separate message key. Other builds use the general key
            // followed by a fixed web address appended in code, which is not localized.
            if (Version.IsChinaSku)
            {
                Debug.Log("[AltatroDashboardController]:[UpdateLocalization]: Set China Sku comment");
                comment = LanguageManager.Instance.GetTextValue("STRING_VFB_Dashboard_Content_Comment_CH");
            }
            else
            {
                comment = LanguageManager.Instance.GetTextValue("STRING_VFB_Dashboard_Content_Comment");
                comment += " https://www.meetingportal.example/business/contact-us.";
            }
            emptyContentText.text = comment;
            // The dialog title and its confirm button use the same key.
            joinSessionDialogueTitle.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Join");
            joinSessionDialogueDontAskAgain.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_CheckBox_DontAskAgain");
            joinSessionDialogueConfirm.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Join");
            joinSessionDialogueCancel.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel");
            // Section headers are set here and set again in OnRetrieveSessionComplete when each
            // section is shown.
            todayText.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            upComingText.text = LanguageManager.Instance.GetTextValue("STRING_Dashboard_Upcoming");
        }

		/// <summary>
		/// Set this dashboard. Load self avatar snapshot from cache. 
		/// </summary>
		public void SetDashboard()
        {
            Debug.Log("[AltatroDashboardController]:[SetDashboard]");

            // The snapshot loads through callbacks. On success the texture is applied to
            // userImage's material; on failure only an error is logged and the image keeps its
            // current look.
            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache((Texture2D texture, int genderIdx, bool isDefaultAvatar) => {
                Debug.Log("[AltatroDashboardController]:[SetDashboard]: Set self avatar snapshot");
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, userImage.material, genderIdx, isDefaultAvatar);
            }, (string errorMsg) => {
                Debug.LogError("[AltatroDashboardController]:[SetDashboard] Load self avatar snapshot from cache failed. Do nothing.");
            });

            // Sessions are requested right away without waiting for the snapshot callback, so the
            // two results can arrive in either order.
            RetriveSessions();
        }

        /// <summary>
        /// Show all empty view
        /// </summary>
        private void ShowAllEmptyView()
        {
            // Resets the panel to its empty state: texts localized, empty message on, list and
            // dialogs off, and every previously cloned row destroyed. Each retrieve result then
            // rebuilds the list from scratch.
            UpdateLocalization();

            emptyContentRoot.SetActive(true);
            meetingContentRoot.SetActive(false);

            joinSessionDialogue.SetActive(false);
            enterSpaceDialogue.SetActive(false);
            inputJoinDialogue.SetActive(false);

            settingBtnVR.SetActive(true);
            settingBtnVM.SetActive(false);

            // listSessionItem holds every row cloned by CloneSessionItems; destroying them and
            // clearing the list keeps rows from piling up across refreshes.
            for (int i = 0; i < listSessionItem.Count; i++)
            {
                Destroy(listSessionItem[i]);
            }
            listSessionItem.Clear();
        }

        /// <summary>
        /// Retrieve the calendar items from server
        /// </summary>
        private void RetriveSessions()
        {
            Debug.Log("[AltatroDashboardController]:[RetriveSessions]");

            // The window starts at local midnight of today, so sessions earlier today are still
            // requested.
            DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            Debug.Log("[AltatroDashboardController]:[RetriveSessions]: startTime: " + startTime.ToString("yyyy/MM/dd HH:mm:ss"));

            // AddMonths keeps the day of month when it can and otherwise clamps to the month's
            // last day. For example, a start on the 31st ends on the 30th when the month six
            // months later has 30 days; the time is then pushed to 23:59:59 of that day.
            DateTime end = startTime.AddMonths(6);
            DateTime endTime = new DateTime(end.Year, end.Month, end.Day, 23, 59, 59);
            Debug.Log("[AltatroDashboardController]:[RetriveSessions]: endTime: " + endTime.ToString("yyyy/MM/dd HH:mm:ss"));

            // Both bounds are sent as seconds since the Unix epoch, computed by
            // ConvertDataTimeToLong.
            var inData = new RetrieveDynamicSessionTimePreiodWithouTokenInputModel();
            inData.startTimestamp = ConvertDataTimeToLong(startTime);
            inData.endTimestamp = ConvertDataTimeToLong(endTime);

            var vrMeetingWebServiceHelperForVfbDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
            // Success and failure both arrive as strings; a failure falls back to the empty view
            // through OnRetrieveSessionError.
            vrMeetingWebServiceHelperForVfbDynamicSession.RetrieveDynamicSessionTimePeriodWithoutTokenRequest(inData
                , new CallbackDefs.StringDelegate(OnRetrieveSessionComplete)
                , new CallbackDefs.StringDelegate(OnRetrieveSessionError));
        }

        /// <summary>
        /// Handle retrieve session failed.
        /// </summary>
        /// <param name="msg"></param>
        private void OnRetrieveSessionError(string msg)
        {
            Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionError]: " + msg);
            // Any error clears old rows and leaves only the empty message visible.
            ShowAllEmptyView();
        }

        /// <summary>
        /// Handle retrieve session successfully.
        /// </summary>
        /// <param name="msg"></param>
        private void OnRetrieveSessionComplete(string msg)
        {
            Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: " + msg);
            // The empty view is applied first, so a null or empty reply leaves the dashboard
            // showing the empty message with old rows removed.
            ShowAllEmptyView();

            List<CalendarItemData> validSessionList = new List<CalendarItemData>();

            // Unity's JsonUtility maps the reply onto DynamicSessionDataArray. Each session is
            // wrapped in a CalendarItemData so its expiry, removal and start time can be read.
            var dataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
            if (dataArray == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnRetrieveSessionComplete]: dataArray is null");
                return;
            }
            else
            {
                if (dataArray.sessions.Length == 0)
                {
                    Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: No Sessions");
                    return;
                }
                else
                {
                    foreach (DynamicSessionData value in dataArray.sessions)
                    {
                        var item = new CalendarItemData();
                        item.dynamicSessionData = value;
                        validSessionList.Add(item);
                    }
                }
            }

            // Remove the expired or removed sessions.
            for (int i = 0; i < validSessionList.Count; i++)
            {
                // Decrementing i after RemoveAt makes the loop revisit the index the next item
                // shifted into. With items A (expired) and B, removing A at index 0 moves B to 0,
                // and i goes back to 0 after the increment.
                if (validSessionList[i].IsExpired || validSessionList[i].IsRemoved)
                {
                    validSessionList.RemoveAt(i);
                    i--;
                }
            }

            var todayList = new List<CalendarItemData>();
            var notTodayList = new List<CalendarItemData>();

            for (int i = 0; i < validSessionList.Count; i++)
            {
                // Today means the same year, month and day as DateTime.Now in local time; every
                // other session goes to the upcoming list.
                if (validSessionList[i].sessionStartTime.Year == DateTime.Now.Year)
                {
                    if (validSessionList[i].sessionStartTime.Month == DateTime.Now.Month)
                    {
                        if (validSessionList[i].sessionStartTime.Day == DateTime.Now.Day)
                        {
                            todayList.Add(validSessionList[i]);
                            continue;
                        }
                    }
                }

                notTodayList.Add(validSessionList[i]);
            }

            // Each section is built and shown only when it has items, and either section hides the
            // empty message and shows meetingContentRoot.
            if (todayList.Count > 0)
            {
                Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: Today Sessions : " + todayList.Count);
                CloneSessionItems(todayList, todayContentRoot.transform);
                emptyContentRoot.SetActive(false);
                meetingContentRoot.SetActive(true);
                todayContentRoot.SetActive(true);
                todayText.gameObject.SetActive(true);
                todayText.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            }
            if (notTodayList.Count > 0)
            {
                Debug.Log("[AltatroDashboardController]:[OnRetrieveSessionComplete]: Not Today Sessions : " + notTodayList.Count);
                CloneSessionItems(notTodayList, upComingContentRoot.transform);
                emptyContentRoot.SetActive(false);
                meetingContentRoot.SetActive(true);
                upComingContentRoot.SetActive(true);
                upComingText.gameObject.SetActive(true);
                upComingText.text = LanguageManager.Instance.GetTextValue("STRING_Dashboard_Upcoming");
            }
        }

        /// <summary>
        /// Clone session items
        /// </summary>
        /// <param name="listItemData"></param>
        /// <param name="parent"></param>
        private void CloneSessionItems(List<CalendarItemData> listItemData, Transform parent)
        {
            // Rows are first instantiated unparented and collected, so they can be sorted before
            // any is attached to the parent.
            List<GameObject> sortingList = new List<GameObject>();

            for (int i = 0; i < listItemData.Count; i++)
            {
                var itemObj = Instantiate(meetingItemTemplate);
                // The data component is added to each clone so OnClickJoinItemSession can read the
                // session back from the clicked row.
                itemObj.AddComponent<CalendarItemData>();
                var dataComponent = itemObj.GetComponent<CalendarItemData>();
                dataComponent.dynamicSessionData = listItemData[i].dynamicSessionData;
                sortingList.Add(itemObj);

                Debug.Log("[AltatroDashboardController]:[CloneSessionItems]: start date: " + itemObj.GetComponent<CalendarItemData>().sessionStartTime.ToString("yyyy/MM/dd HH:mm"));
            }

            // CompareByStartingTime orders the clones; since rows are parented in list order, that
            // order becomes their sibling order under the section root.
            sortingList.Sort(new CompareByStartingTime());

            for (int i = 0; i < sortingList.Count; i++)
            {
                // SetParent keeps world position by default, so local rotation, scale and z are
                // reset afterwards to fit the clone into the section.
                sortingList[i].transform.SetParent(parent);
                Debug.Log("[AltatroDashboardController]:[CloneSessionItems]: parent: " + parent.name);
                sortingList[i].transform.localRotation = new Quaternion(0, 0, 0, 0);
                sortingList[i].transform.localScale = new Vector3(1f, 1f, 1f);
                sortingList[i].transform.localPosition = new Vector3(sortingList[i].transform.localPosition.x, sortingList[i].transform.localPosition.y, 0);

                // The view component is added at runtime and filled from the session: scene photo,
                // topic, creator name, space name and start-end time.
                sortingList[i].AddComponent<AltatroDashboardItemView>();
                var dataComponent = sortingList[i].GetComponent<CalendarItemData>();
                sortingList[i].GetComponent<AltatroDashboardItemView>().SetRoomPhoto(dataComponent.dynamicSessionData.customScene);
                sortingList[i].GetComponent<AltatroDashboardItemView>().SetTitleText(dataComponent.dynamicSessionData.topic);
                sortingList[i].GetComponent<AltatroDashboardItemView>().SetCreaterNameText(dataComponent.dynamicSessionData.creatorName);
                sortingList[i].GetComponent<AltatroDashboardItemView>().SetRoomNameText(dataComponent.dynamicSessionData.spaceName);

                sortingList[i].GetComponent<AltatroDashboardItemView>().SetTimeText(dataComponent.sessionStartTime, dataComponent.sessionEndTime);
                sortingList[i].SetActive(true);
                // Recorded so the next ShowAllEmptyView can destroy it.
                listSessionItem.Add(sortingList[i]);
            }
        }

        /// <summary>
        /// Tranfers data time to time stamp.
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private long ConvertDataTimeToLong(DateTime dt)
        {
            // Takes the Unix epoch in UTC converted to local time, so subtracting it from a local
            // DateTime gives the elapsed time since the epoch as seen in local time.
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime localStartTime = startTime.ToLocalTime();

            TimeSpan toNow = dt.Subtract(localStartTime);
            // Ticks are 100-nanosecond units. Dropping the last four decimal digits divides by
            // 10,000 to get milliseconds, and dividing by 1000 turns them into whole seconds. For
            // example, one day after the epoch is 864,000,000,000 ticks, which becomes 86,400,000
            // and then 86,400.
            long returnValue = toNow.Ticks;
            returnValue = long.Parse(returnValue.ToString().Substring(0, returnValue.ToString().Length - 4)) / 1000;

            return returnValue;
        }

        /// <summary>
        /// Handle the event of clicking the room item
        /// </summary>
        /// <param name="go"></param>
        public void OnClickJoinItemSession(GameObject go)
        {
            // Called with the clicked row; only rows built by CloneSessionItems carry
            // CalendarItemData, and other objects are logged and ignored.
            CalendarItemData itemData = go.GetComponent<CalendarItemData>();
            if (itemData == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnClickJoinItemSession]: itemData == null");
                return;
            }

            Debug.Log("[AltatroDashboardController]:[OnClickJoinItemSession]: " + itemData.sessionStartTime.ToString("yyyy/MM/dd HH:mm"));
            // The portal request is cached here for OnComfirmJoinSession, and the raw session is
            // kept alongside it for the transit event.
            tempJoinPortalData = new AltatroSuperAppPortalModel();
            tempJoinPortalData.RoomId = itemData.dynamicSessionData.dynamicRoomId;
            tempJoinPortalData.RoomToken = itemData.dynamicSessionData.dynamicRoomToken;
            tempJoinPortalData.Password = itemData.dynamicSessionData.dynamicRoomPartCode;
            tempJoinPortalData.sceneKey = itemData.dynamicSessionData.customScene;
            joinDynamicSessionData = itemData.dynamicSessionData;

            // The info UI takes a session array, so the clicked session is wrapped as its single
            // element.
            var inData = new DynamicSessionDataArray();
            inData.sessions = new DynamicSessionData[1];
            inData.sessions[0] = itemData.dynamicSessionData;

            string joinSessionId = inData.sessions[0].dynamicRoomId;
            string sceneName = inData.sessions[0].customScene;
            string roomName = itemData.RoomName;

            // Opens the session info UI at the dashboard's current position and rotation, which
            // must be read before HideDashboard moves the panel away.
            EventBus.TriggerEvent<VfbShowDynamicSessionInfoUiEvent>(new VfbShowDynamicSessionInfoUiEvent(transform.position, transform.rotation.eulerAngles, inData, joinSessionId, roomName, sceneName));
            
            // hide dashboard
            HideDashboard();
        }

        /// <summary>
        /// Cancels joining session
        /// </summary>
        public void OnClickCancelJoinSession()
        {
            Debug.Log("[AltatroDashboardController]:[OnClickCancelJoinSession]");
            // Clears the checkbox state and both pending join fields, so a later confirm without a
            // new selection is rejected.
            joinSessionDialogue.SetActive(false);
            isDontShowAgain = false;
            tempJoinPortalData = null;
            joinDynamicSessionData = null;
        }

        /// <summary>
        /// Confirms joining session
        /// </summary>
        public void OnClickConfirmJoinSession()
        {
            Debug.Log("[AltatroDashboardController]:[OnClickConfirmJoinSession]");

            // Confirm is only accepted after a row has been clicked and before cancel.
            if (tempJoinPortalData == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnClickConfirmJoinSession]: tempJoinPortalData == null");
                return;
            }

            // The don't-ask-again choice is saved through the dialog manager under the
            // VfbJoinSpaceDashboard key before joining.
            if (isDontShowAgain)
            {
                Debug.Log("[AltatroDashboardController]:[OnClickConfirmJoinSession]: save dont show again");
                VRMeetingDialogManager.instance.SaveDontShowAgain("VfbJoinSpaceDashboard", true, "DialogOptionOk", null);
            }

            OnComfirmJoinSession();
        }

        /// <summary>
        /// Join the session
        /// </summary>
        private void OnComfirmJoinSession()
        {
            Debug.Log("[AltatroDashboardController]:[OnComfirmJoinSession]");

            // Fills OpenOnPosition and OpenOnRotation of the pending request by reference from
            // this panel's transform, so this must run before HideDashboard moves the panel.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(transform, ref tempJoinPortalData.OpenOnPosition, ref tempJoinPortalData.OpenOnRotation);

            // If in non-VR mode, turn off this dashboard's UI.
            if (VRSystem.instance.IsNonVRMode)
            {
                EventBus.TriggerEvent<VfbDashboardUiVisibleEvent>(new VfbDashboardUiVisibleEvent(gameObject, false));
            }

            // These checks only warn; the transit event below is still raised with whatever values
            // are present.
            if (tempJoinPortalData == null)
            {
                Debug.LogWarning("[AltatroDashboardController]:[OnComfirmJoinSession]: tempJoinPortalData == null");
            }

            if (joinDynamicSessionData == null)
            {
                Debug.LogWarning("[AltatroDashboardController]:[OnComfirmJoinSession]: joinDynamicSessionData == null");
            }

            // Hands both the portal request and the session to the transit event, and then the
            // dashboard is parked.
            EventBus.TriggerEvent<AltatroUseSuperAppPortalTransitToOtherRoomEvent>(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(tempJoinPortalData, joinDynamicSessionData));

            // hide dashboard
            HideDashboard();
        }

        /// <summary>
        /// Dont ask again
        /// </summary>
        /// <param name="bCheck"></param>
        public void OnClickDontAskAgain(bool bCheck)
        {
            Debug.Log("[AltatroDashboardController]:[OnClickDontAskAgain]: " + bCheck);
            // Only stored here; nothing is saved until OnClickConfirmJoinSession.
            isDontShowAgain = bCheck;
        }

        /// <summary>
        /// Open session input UI. The user enters the password during the session to participate in it.
        /// </summary>
        public void OnClickJoinSessionInputBtn()
        {
            Debug.Log("[AltatroDashboardController]:[OnClickJoinSessionInputBtn]");

            // Needs both the input dialog object and its
            // AltatroCalendarInputJoinSessionController; otherwise only a warning is logged and
            // nothing opens.
            if(inputJoinDialogue != null && inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>() != null)
            {
                // The panel is opened with null and then given the fixed portal offset (0, 1.5,
                // 0.5).
                inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>().OpenPanel(null);
                inputJoinDialogue.GetComponent<AltatroCalendarInputJoinSessionController>().SetPortalOffset(new Vector3(0, 1.5f, 0.5f));
            }
            else
            {
                Debug.LogWarning("[AltatroDashboardController]:[OnClickJoinSessionInputBtn]: joinSessionInputController is null");
            }
        }

        /// <summary>
        /// Handle the event of clicking the setting btn
        /// </summary>
        public void OnClickSettingBtn()
        {
            Debug.Log("[AltatroDashboardController]:[OnClickSettingBtn]");

            // Defaults to the sign-in page when there is no SocialManager. Otherwise the sign-in
            // page opens only when no user is logged in, and the home page opens for a logged-in
            // user.
            bool buLogin = true;
            if(SocialManager.instance != null)
            {
                buLogin = !SocialManager.instance.HasLoggedUser();
            }

            // The settings menu receives this transform while the panel is still in place;
            // HideDashboard runs only afterwards.
            PDSSettingsMenuHelper.OpenSettingsMenu(buLogin ? PDSSettingsMenuHelper.SettingsPage.SignIn : PDSSettingsMenuHelper.SettingsPage.Home, LaunchSettingsMenuMethod.Manually,
                PDSGlobalSettingsMenuController.SpawnPosType.FixedPos, transform, buLogin);

            HideDashboard();
        }

        /// <summary>
        /// Handle the event of clicking the on avatar icon. User can open his profile view.
        /// </summary>
        public void OnClickAvatarIcon()
        {
            Debug.Log("[AltatroDashboardController]:[OnClickAvatarIcon]");

            // Toggles the user profile panel through the event bus and then parks the dashboard.
            EventBus.TriggerEvent<OpenOrCloseUserProfilePanelEvent>(new OpenOrCloseUserProfilePanelEvent());

            // hide dashboard
            HideDashboard();
        }

        /// <summary>
        /// Handle the event of clicking the refresh button.
        /// </summary>
        public void OnClickRefresh()
        {
            // Drops clicks while a refresh chain is running.
            if(isRefreshing)
            {
                return;
            }

            Debug.Log("[AltatroDashboardController]:[OnClickRefresh]");
            isRefreshing = true;
            // Starts the chain: buildings of the logged account, then user info, name update and
            // org meetings. A failure at the user info, name or org step clears isRefreshing and
            // ends the chain.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(SocialManager.instance.GetLoggedAccountId(), new VfbOmcCompletedCallback<VfbUserBuildingInfos>(OnGetUserBuildingsComplete), new VfbOmcFailedCallback(OnGetUserBuildingsError));
        }

        /// <summary>
        /// Handle get user buildings complete event.
        /// </summary>
        /// <param name="inData"></param>
        private void OnGetUserBuildingsComplete(VfbUserBuildingInfos inData)
        {
            Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]");

            // Missing data is treated like having no buildings: the flag is cleared and only the
            // session list is requested again.
            if (inData == null || inData.buildings == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: error: data is null");
                isRefreshing = false;

                //check if dynamic session exists
                Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: RetriveSessions");
                RetriveSessions();

                return;
            }

            if (inData.buildings.Count > 0)
            {
                Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: buildings count: " + inData.buildings.Count);

                // The buildings are cached before user info is requested for the single logged
                // account id.
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CacheOmcUserBuildingInfo(inData);

                string accountId = SocialManager.instance.GetLoggedAccountId();
                string[] accounIdArray = { accountId };

                Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: reset VFB user info again");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accounIdArray, new VfbOmcCompletedCallback<VfbUserInfos>(OnCheckVFBUserInfoComplete), new VfbOmcFailedCallback(OnCheckVFBUserInfoFail), true);
            }
            else
            {
                Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: buildings count is 0");
                isRefreshing = false;

                //check if dynamic session exists
                Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: RetriveSessions");
                RetriveSessions();
            }
        }

        /// <summary>
        /// Handle get user buildings error event.
        /// </summary>
        /// <param name="inErr"></param>
        private void OnGetUserBuildingsError(ErrorResponse inErr)
        {
            Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsError]");
            isRefreshing = false;

            //check if dynamic session exists
            Debug.Log("[AltatroDashboardController]:[OnGetUserBuildingsComplete]: RetriveSessions");
            // A buildings failure still refreshes the session list, so the dashboard shows current
            // sessions even when the buildings call fails.
            RetriveSessions();
        }

        /// <summary>
        /// Check VFB user info
        /// </summary>
        /// <param name="vfbUserInfos"></param>
        private void OnCheckVFBUserInfoComplete(VfbUserInfos vfbUserInfos)
        {
            Debug.Log("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete]");

            // Null info ends the chain with the flag cleared.
            if (vfbUserInfos == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete]:Error: vfbOrgInfos is null");
                isRefreshing = false;
                return;
            }

            string tempUserName = "";
            // The cached info is cleared first, so after the loop it is non-null only if a member
            // matched the logged account id.
            VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = null;

            // Stops at the first member whose acc_id matches; its name is kept only if it is
            // non-empty.
            foreach (VfbUserInfo value in vfbUserInfos.members)
            {
                if (value.acc_id == SocialManager.instance.GetLoggedAccountId())
                {
                    VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo = value;
                    Debug.Log("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete] Got VFB user info");

                    if (string.IsNullOrEmpty(value.name))
                    {
                        break;
                    }
                    else
                    {
                        tempUserName = value.name;
                        break;
                    }
                }
            }

            // No matching member ends the chain; the name is neither changed locally nor sent.
            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo == null)
            {
                Debug.LogError("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete]: Not got VFB user info");
                isRefreshing = false;
                return;
            }

            string name = "";
            // Name fallback order: the member's name, then TempVFBSetName from the login manager,
            // then the profile name. An empty member name with TempVFBSetName set uses that
            // temporary name.
            if (string.IsNullOrEmpty(tempUserName))
            {
                if(string.IsNullOrEmpty(VRMeetingUserLoginManager.instance.TempVFBSetName))
                {
                    Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: account name: " + VRMeetingDataManager.instance.UsersData.Me.Profile.Name);
                    name = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }
                else
                {
                    Debug.Log("[VRMeetingUserLoginManager]:[OnCheckVFBUserInfoComplete]: temp user name: " + VRMeetingUserLoginManager.instance.TempVFBSetName);
                    name = VRMeetingUserLoginManager.instance.TempVFBSetName;
                }

            }
            else
            {
                Debug.Log("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete]: Got VFB user name: " + tempUserName);
                name = tempUserName;
            }
            Debug.Log("[AltatroDashboardController]:[OnCheckVFBUserInfoComplete] Set VFB user name");
            // The name is set locally first and then sent to the service; the chain continues only
            // from the success callback.
            VRMeetingDataManager.instance.UsersData.SetMyName(name);

            ManagerComponent<VRMeetingVFBOMCManager>.Instance.UpdateSelfName(name, new VfbOmcCompletedCallback<VfbResponse>(OnSetUserNameForVFBComplete), new VfbOmcFailedCallback(OnSetUserNameForVFBFail));
        }

        /// <summary>
        /// Handles the event check if user exists in VFB failed.
        /// </summary>
        /// <param name="errorRes"></param>
        private void OnCheckVFBUserInfoFail(ErrorResponse errorRes)
        {
            Debug.LogError("[AltatroDashboardController]:[OnCheckVFBUserInfoFail]: err: " + errorRes.Msg);
            isRefreshing = false;
        }

        /// <summary>
        /// Handles the event that set user name for VFB successfully.
        /// </summary>
        /// <param name="vfbUserInfos"></param>
        private void OnSetUserNameForVFBComplete(VfbResponse vfbUserInfos)
        {
            Debug.Log("[AltatroDashboardController]:[OnSetUserNameForVFBComplete]");

            Debug.Log("[AltatroDashboardController]:[OnSetUserNameForVFBComplete]: retrieve all meetings of Org again");
            // Takes the first organization in the user's info, stores its id on the profile, and
            // reloads that organization's meetings.
            string orgID = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[0].org_id;
            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = orgID;
            Debug.Log("[AltatroDashboardController]:[OnSetUserNameForVFBComplete]: Org id: " + orgID);
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveAllMeetingsOfOrg(orgID, new CallbackDefs.VoidDelegate(OnRetrieveAllMeetingsOfOrgComplete), new CallbackDefs.StringDelegate(OnRetrieveAllMeetingsOfOrgFailed));
        }

        /// <summary>
        /// Handles the event that set user name for VFB failed.
        /// </summary>
        /// <param name="errorRes"></param>
        private void OnSetUserNameForVFBFail(ErrorResponse errorRes)
        {
            Debug.LogError("[AltatroDashboardController]:[OnSetUserNameForVFBFail]: err: " + errorRes.Msg);
            isRefreshing = false;
        }

        /// <summary>
        /// Handles retrieve all meetings of org complete event.
        /// </summary>
        private void OnRetrieveAllMeetingsOfOrgComplete()
        {
            Debug.Log("[AltatroDashboardController][OnRetrieveAllMeetingsOfOrgComplete]");
            Debug.Log("[AltatroDashboardController][OnRetrieveAllMeetingsOfOrgComplete]: refresh AltatroForBusinessDevice again");
            // After the meetings reload, RefreshBuildingsEvent is raised, the dashboard is parked,
            // and the refresh flag is cleared, which ends the success path of the chain.
            EventBus.TriggerEvent<RefreshBuildingsEvent>(new RefreshBuildingsEvent());

            HideDashboard();
            isRefreshing = false;
        }

        /// <summary>
        /// Handles retrieve all meetings of org failed event.
        /// </summary>
        /// <param name="inErr"></param>
        private void OnRetrieveAllMeetingsOfOrgFailed(string inErr)
        {
            Debug.LogError("[AltatroDashboardController][OnRetrieveAllMeetingsOfOrgFailed] inErr : " + inErr);
            // A failure at the last step only logs and clears the flag; the dashboard is not
            // parked.
            isRefreshing = false;
        }
    }
}
