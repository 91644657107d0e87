using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    // Personal office list of the viewer login page.
    public class ViewerPersonalOfficeController : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private ToggleGroup itemToggleGroup;
        [SerializeField] private RectTransform listRoot;
        [SerializeField] private float listTopPortrait = 0f;
        [SerializeField] private float listTopLandscape = 0f;
        [SerializeField] private GameObject roomItemPrefab;

        private class OfficeRoomInfo
        {
            public string RoomId;
            public string RoomCode;
            public string RoomToken;
        }

        /// <summary>
        /// Kept in the same order as the items under listRoot, so an item's index in this list is
        /// the index OnRoomItemClick receives.
        /// </summary>
        private readonly List<OfficeRoomInfo> rooms = new List<OfficeRoomInfo>();

        // roomId, roomCode, roomToken
        public Action<string, string, string> clickCallback;
        public Action refreshCallback;

        /// <summary>
        /// Reloads the list from the backend every time the object is enabled.
        /// </summary>
        private void OnEnable()
        {
            RefreshRooms();
        }

        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsContainTargetRoom(string roomToken)
        {
            // A null or empty token never matches, even if a room was stored with an empty token.
            if (string.IsNullOrEmpty(roomToken))
                return false;

            return rooms.Exists(room => room.RoomToken == roomToken);
        }

        public void OnRoomItemClick(int index)
        {
            // Out-of-range indexes are ignored without a callback.
            if (index < 0 || index >= rooms.Count)
                return;

            OfficeRoomInfo room = rooms[index];
            clickCallback?.Invoke(room.RoomId, room.RoomCode, room.RoomToken);
        }

        public void OnRefreshPersonalOfficeButtonClick()
        {
            Debug.Log("[ViewerPersonalOfficeController::OnRefreshPersonalOfficeButtonClick]");
            ResetItemsDisplayMode();
            RefreshRooms();
        }

        // The offices the user was invited to, from the backend, each listed as an item whose press picks it.
        private void RefreshRooms()
        {
            new WebServiceRoomManagementHelper().GetInvitedPersonalOfficeList(result =>
            {
                // On a failed call the current rooms and items stay as they were, and
                // refreshCallback is not raised.
                if (result.nResultCode != 1)
                    return;

                rooms.Clear();
                // Unity destroys these at the end of the frame, so removing children while walking
                // listRoot does not break the loop.
                foreach (Transform item in listRoot)
                    Destroy(item.gameObject);
                foreach (MeetingRoomInfo info in (List<MeetingRoomInfo>)result.GetResultObject())
                {
                    // Read before Add, so this is the new entry's position. It is a fresh local
                    // each pass, so each item's lambda keeps its own value.
                    int index = rooms.Count;
                    rooms.Add(new OfficeRoomInfo { RoomId = info.roomId, RoomCode = info.partCode, RoomToken = info.token });
                    var item = Instantiate(roomItemPrefab, listRoot).GetComponent<ViewerPersonalOfficeRoomItemController>();
                    item.SetRoomItemInfo(new PersonalOfficeRoomInfo { roomId = info.roomId, ownerName = info.ownerName, guestCode = info.partCode, token = info.token });
                    item.GetComponentInChildren<Toggle>().group = itemToggleGroup;
                    // The item's own arguments are ignored. The click is resolved through rooms by
                    // index instead.
                    item.callback = (roomId, roomCode, roomToken) => OnRoomItemClick(index);
                }
                refreshCallback?.Invoke();
            });
        }

        public void ResetItemsDisplayMode()
        {
            if (itemToggleGroup != null)
                itemToggleGroup.SetAllTogglesOff(false);
        }

        public void HandleUiOrientationChange()
        {
            if (listRoot == null)
                return;

            // Only the top edge moves. offsetMax.y is the top's offset from its anchor, so the
            // list's bottom and sides are kept.
            bool isPortrait = VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Portrait;
            Vector2 rectMaxPos = listRoot.offsetMax;
            rectMaxPos.y = isPortrait ? listTopPortrait : listTopLandscape;
            listRoot.offsetMax = rectMaxPos;
        }

        public void OnLanguageChange()
        {
            // Without a key the title keeps whatever text it already has.
            if (titleText != null && !string.IsNullOrEmpty(titleTextKey))
                titleText.text = LanguageManager.Instance.GetTextValue(titleTextKey);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
