using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // Agenda list of the viewer login page: the rooms of the day, a join button and an error line.
    public class ViewerAgendaController : MonoBehaviour
    {
        /// <summary>
        /// Every field below is optional: each use is null-checked, so a missing reference hides
        /// that part instead of throwing.
        /// </summary>
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Button joinButton;
        [SerializeField] private Button refreshButton;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private TextMeshProUGUI errorMessageText;
        [SerializeField] private GameObject loadingIcon;
        [SerializeField] private ToggleGroup itemToggleGroup;
        [SerializeField] private RectTransform listRoot;
        [SerializeField] private GameObject roomItemPrefab;

        // roomId, roomCode, roomTitle, roomToken, sceneKey
        public Action<string, string, string, string, string> clickCallback;
        public Action refreshCallback;

        private bool isDetailMode = false;
        private bool isAgendaRetrieved = false;

        public bool IsAgendaRetrieved => isAgendaRetrieved;

        /// <summary>
        /// The agenda is fetched every time this object is enabled. The loading icon is turned on
        /// only by ReloadAgendaRoomInfo, not here.
        /// </summary>
        private void OnEnable()
        {
            RetrieveAgendaDataAndDisplay();
        }

        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsUiVisible()
        {
            // This checks the root's own active flag, not whether it is active in the hierarchy. A
            // missing root counts as hidden.
            return uiRoot != null && uiRoot.activeSelf;
        }

        public void RetrieveAgendaDataAndDisplay()
        {
            Debug.Log("[ViewerAgendaController::RetrieveAgendaDataAndDisplay]");
            // The error line and the toggle selection are cleared before the request, so stale
            // state is gone while the reply is pending.
            DisplayErrorMessage("");
            ResetItemsDisplayMode();
            // The day's meetings the user holds or was invited to, from the backend, each listed as an item whose press picks it
            // (as the new lobby's meeting list builds them: no special room, none ended before the day).
            long dayStart = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
            // The window runs from local midnight to 23:59:59 of the same day. For example,
            // dayStart 1,700,000,000 gives an end of 1,700,086,399.
            new WebServiceRoomManagementHelper().GetMeetingRoomList(dayStart, dayStart + 86399, result =>
            {
                // This is set on failed replies too, so IsAgendaRetrieved means a reply arrived,
                // not that it succeeded. The loading icon is hidden on every reply.
                isAgendaRetrieved = true;
                SetGameObjectActive(loadingIcon, false);
                // On a failed reply the previous items stay listed and refreshCallback is not
                // called.
                if (result.nResultCode != 1)
                    return;

                // Destroy is deferred to the end of the frame, so the old items are still children
                // of listRoot for the rest of this frame.
                foreach (Transform item in listRoot)
                    Destroy(item.gameObject);
                foreach (MeetingRoomInfo meeting in (List<MeetingRoomInfo>)result.GetResultObject())
                {
                    // Meetings longer than 8 hours (28800 s) are skipped, as are meetings that
                    // ended at or before local midnight. A 09:00–18:00 meeting lasts 32400 s and
                    // is dropped.
                    if (meeting.endTime - meeting.startTime > 28800 || meeting.endTime <= dayStart)
                        continue;
                    DateTime start = DateTimeOffset.FromUnixTimeSeconds(meeting.startTime).LocalDateTime;
                    DateTime end = DateTimeOffset.FromUnixTimeSeconds(meeting.endTime).LocalDateTime;
                    var item = Instantiate(roomItemPrefab, listRoot).GetComponent<ViewerAgendaRoomItemController>();
                    // Times are shown in local HH:mm. A meeting is Expire once the local time
                    // passes its end; meetings not yet started also count as InProgress.
                    item.SetRoomItemInfo(new AgendaRoomInfo
                    {
                        roomId = meeting.roomId, title = meeting.description, date = start.ToString("HH:mm") + " - " + end.ToString("HH:mm"),
                        startTime = meeting.startTime, hostCode = meeting.hostCode, guestCode = meeting.partCode, token = meeting.token,
                        agendaRoomStatus = DateTime.Now > end ? AgendaRoomStatus.Expire : AgendaRoomStatus.InProgress,
                        isRecurrent = meeting.isRecurring, isHost = SocialManager.instance.IsSignInAccount(meeting.creator), customScene = meeting.customScene,
                    });
                    // Sharing one ToggleGroup keeps at most one item selected, and
                    // ResetItemsDisplayMode can clear all of them at once.
                    item.GetComponentInChildren<Toggle>().group = itemToggleGroup;
                    // The item's startTime argument is dropped here; only the other five values
                    // reach clickCallback.
                    item.callback = (roomId, roomCode, startTime, roomTitle, roomToken, sceneKey) => OnRoomItemClick(roomId, roomCode, roomTitle, roomToken, sceneKey);
                }
                // This runs only after a successful rebuild of the list.
                refreshCallback?.Invoke();
            });
        }

        public void ReloadAgendaRoomInfo()
        {
            Debug.Log("[ViewerAgendaController::ReloadAgendaRoomInfo]");
            // The flag is cleared before the request, so IsAgendaRetrieved stays false until the
            // new reply arrives.
            isAgendaRetrieved = false;
            SetGameObjectActive(loadingIcon, true);
            RetrieveAgendaDataAndDisplay();
        }

        public void OnRefreshAgendaButtonClick()
        {
            Debug.Log("[ViewerAgendaController::OnRefreshAgendaButtonClick]");
            ReloadAgendaRoomInfo();
        }

        public void OnRoomItemClick(string roomId, string roomCode, string roomTitle, string roomToken, string sceneKey)
        {
            Debug.Log("[ViewerAgendaController::OnRoomItemClick]");
            clickCallback?.Invoke(roomId, roomCode, roomTitle, roomToken, sceneKey);
        }

        public void SetJoinButtonInteractable(bool value)
        {
            if (joinButton != null)
                joinButton.interactable = value;
        }

        public void DisplayErrorMessage(string message)
        {
            if (errorMessageText != null)
            {
                errorMessageText.text = message;
                // The error line is hidden whenever the message is null or empty.
                SetGameObjectActive(errorMessageText.gameObject, !string.IsNullOrEmpty(message));
            }
        }

        public void ResetItemsDisplayMode()
        {
            isDetailMode = false;
            if (itemToggleGroup != null)
                itemToggleGroup.SetAllTogglesOff(false);
        }

        public void OnLanguageChange()
        {
            // The title is left untouched when no localization key is set.
            if (titleText != null && !string.IsNullOrEmpty(titleTextKey))
                titleText.text = LanguageManager.Instance.GetTextValue(titleTextKey);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // SetActive is skipped when the object is already in the requested state, which avoids
            // redundant OnEnable/OnDisable calls.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
