/*
 * Shows a panel of public meeting rooms. ShowPublicMeetingRooms filters and sorts the room data
 * for the chosen display mode and sets the mode label. It then toggles between the list and a "no
 * result" object, and GenerateSpaceItems creates one item per room under a root from a template.
 * All created items are tracked in generatedSingleItems. DoSearch and CancelSearch work only on
 * those existing items by switching them on or off, and ClearAllSinglePublicSpaceItems destroys
 * them. Generation only appends, so items from an earlier call stay until the clear method runs.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.VFB.UI
{
    public class PublicSpaceUiView : MonoBehaviour
    {
        [SerializeField]
        private SinglePublicSpaceItemController singleSpaceItemTemplate;
        [SerializeField]
        private Transform singleSpaceItemRoot;
        [SerializeField]
        private GameObject loadingBlocker;
        [SerializeField]
        private GameObject scrollViewGo;
        [SerializeField]
        private TextMeshProUGUI searchTexts;
        [SerializeField]
        private TextMeshProUGUI searchHintText;
        [SerializeField]
        private TextMeshProUGUI curFilterText;
        [SerializeField]
        private TextMeshProUGUI[] filterTexts;
        [SerializeField]
        private InteractButton searchBtn;
        [SerializeField]
        private InteractButton cancelSearchBtn;
        [SerializeField]
        private InteractButton openKeyboardBtn;
        [SerializeField]
        private InteractButton closeKeyboardBtn;
        [SerializeField]
        private InteractButton closeBtn;
        [SerializeField]
        private InteractButton closeBtnForMobileViewer;
        [SerializeField]
        private InteractButton settingsBtn;
        [SerializeField]
        private GameObject noSearchResultGo;

        /// <summary>
        /// Holds the controller of every item GenerateSpaceItems created. Search hides or shows
        /// these entries in place, and only ClearAllSinglePublicSpaceItems destroys and removes
        /// them.
        /// </summary>
        private List<SinglePublicSpaceItemController> generatedSingleItems = new List<SinglePublicSpaceItemController>();
        /// <summary>
        /// A room that is not open and whose start and end times both equal this value is skipped
        /// as a draft by GenerateSpaceItems.
        /// </summary>
        private const long FOREVER_TIME = 9999999999;

        #region MonoBehaviour
        /// <summary>
        /// Runs every time the panel is enabled. In the user's own personal office, the settings
        /// button replaces the close button. The mobile-viewer close button is hidden in both
        /// branches.
        /// </summary>
        private void OnEnable()
        {
            if(IsInSelfPersonalOffice())
            {
                settingsBtn?.gameObject.SetActive(true);
                closeBtn?.gameObject.SetActive(false);
                closeBtnForMobileViewer?.gameObject.SetActive(false);
            }
            else
            {
                settingsBtn?.gameObject.SetActive(false);
                closeBtn?.gameObject.SetActive(true);
                closeBtnForMobileViewer?.gameObject.SetActive(false);
            }

            // Keyboard buttons are hidden only in non-VR mode. In VR mode they keep whatever state
            // the keyboard switch methods last gave them.
            if(CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                openKeyboardBtn?.gameObject.SetActive(false);
                closeKeyboardBtn?.gameObject.SetActive(false);
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// A missing blocker reference is logged as an error instead of throwing, so callers can
        /// toggle it unconditionally.
        /// </summary>
        public void ShowLoadingBlocker(bool inShow)
        {
            Debug.Log("[PublicSpaceUiView][ShowLoadingBlocker][Enter] inShow : " + inShow);
            if(null != loadingBlocker)
            {
                loadingBlocker.SetActive(inShow);
            }
            else
            {
                Debug.LogError("[PublicSpaceUiView][ShowLoadingBlocker] loadingBlocker is null");
            }
            Debug.Log("[PublicSpaceUiView][ShowLoadingBlocker][Leave]");
        }

        /// <summary>
        /// The no-result object and the scroll view are always set to opposite states. Each missing
        /// reference is logged separately, and the other object is still toggled.
        /// </summary>
        public void ShowNoSearchResult(bool inShow)
        {
            Debug.Log("[PublicSpaceUiView][ShowNoSearchResult][Enter] inShow : " + inShow);
            if(null != noSearchResultGo)
            {
                noSearchResultGo.SetActive(inShow);
            }
            else
            {
                Debug.LogError("[PublicSpaceUiView][ShowNoSearchResult] noSearchResultGo is null");
            }
            if(null != scrollViewGo)
            {
                scrollViewGo.SetActive(!inShow);
            }
            else
            {
                Debug.LogError("[PublicSpaceUiView][ShowNoSearchResult] scrollViewGo is null");
            }
            Debug.Log("[PublicSpaceUiView][ShowNoSearchResult][Leave]");
        }

        /// <summary>
        /// Builds a fresh list from inData for the filter, sorts it, updates the filter label and
        /// the no-result state, and then hands the list to GenerateSpaceItems.
        /// inData.publicMeetingRooms and, for the Interested filter, inSelfLikedRoomTokens must be
        /// non-null.
        /// </summary>
        public void ShowPublicMeetingRooms(PublicMeetingRoomsData inData, List<string> inSelfLikedRoomTokens, PublicSpaceDisplayFilterType inFilterType = PublicSpaceDisplayFilterType.Recommended, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi = PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE)
        {
            Debug.Log("[PublicSpaceUiView][ShowPublicMeetingRooms][Enter] inFilterType : " + inFilterType.ToString() + ", from UI : " + inFromUi.ToString());
            List<PublicMeetingRoomData> tempFilteredData = new List<PublicMeetingRoomData>();
            switch(inFilterType)
            {
                // Keeps only rooms whose roomToken appears in the user's liked tokens and orders
                // them by ascending openStartTime. For example, liked rooms starting at 300 and
                // 100 are listed 100 then 300.
                case PublicSpaceDisplayFilterType.Interested:
                {
                    for(int i = 0; i < inData.publicMeetingRooms.Length; i++)
                    {
                        if(inSelfLikedRoomTokens.Contains(inData.publicMeetingRooms[i].roomToken))
                        {
                            tempFilteredData.Add(inData.publicMeetingRooms[i]);
                        }
                    }
                    // List.Sort is not stable, so rooms with equal keys may appear in any order in
                    // every branch.
                    tempFilteredData.Sort((x, y) =>
                    {
                        if(x.openStartTime > y.openStartTime)
                        {
                            return 1;
                        }
                        if(y.openStartTime > x.openStartTime)
                        {
                            return -1;
                        }
                        return 0;
                    });
                    break;
                }
                // Keeps all rooms and orders them by descending visit count. For example, counts
                // 5, 12 and 3 become 12, 5, 3.
                case PublicSpaceDisplayFilterType.Visits:
                {
                    for(int i = 0; i < inData.publicMeetingRooms.Length; i++)
                    {
                        tempFilteredData.Add(inData.publicMeetingRooms[i]);
                    }
                    tempFilteredData.Sort((x, y) =>
                    {
                        if(x.visited > y.visited)
                        {
                            return -1;
                        }
                        if(y.visited > x.visited)
                        {
                            return 1;
                        }
                        return 0;
                    });
                    break;
                }
                // Keeps all rooms, newest first. The comparator returns -1 when x starts later, so
                // start times 100, 300 and 200 become 300, 200, 100.
                case PublicSpaceDisplayFilterType.Latest:
                {
                    for(int i = 0; i < inData.publicMeetingRooms.Length; i++)
                    {
                        tempFilteredData.Add(inData.publicMeetingRooms[i]);
                    }
                    tempFilteredData.Sort((x, y) =>
                    {
                        if(x.openStartTime > y.openStartTime)
                        {
                            return -1;
                        }
                        if(y.openStartTime > x.openStartTime)
                        {
                            return 1;
                        }
                        return 0;
                    });
                    break;
                }
                // Keeps all rooms, oldest first. This uses the same ascending comparator as
                // Interested, but without the liked filter.
                case PublicSpaceDisplayFilterType.Oldest:
                {
                    for(int i = 0; i < inData.publicMeetingRooms.Length; i++)
                    {
                        tempFilteredData.Add(inData.publicMeetingRooms[i]);
                    }
                    tempFilteredData.Sort((x, y) =>
                    {
                        if(x.openStartTime > y.openStartTime)
                        {
                            return 1;
                        }
                        if(y.openStartTime > x.openStartTime)
                        {
                            return -1;
                        }
                        return 0;
                    });
                    break;
                }
                case PublicSpaceDisplayFilterType.Recommended:
                // Any filter value without its own case falls here. Only rooms flagged as
                // recommended with a rank of zero or more are kept, in ascending rank order. For
                // example, ranks 2, 0, -1 and 1 give 0, 1, 2, because the room ranked -1 is
                // dropped.
                default:
                {
                    for(int i = 0; i < inData.publicMeetingRooms.Length; i++)
                    {
                        if(inData.publicMeetingRooms[i].recommend && 0 <= inData.publicMeetingRooms[i].recommendRank)
                        {
                            tempFilteredData.Add(inData.publicMeetingRooms[i]);
                        }
                    }
                    tempFilteredData.Sort((x, y) => 
                    {
                        if(x.recommendRank > y.recommendRank) 
                        {
                            return 1;
                        }
                        else if(y.recommendRank > x.recommendRank) 
                        {
                            return -1;
                        }
                        return 0;
                    });
                    break;
                }
            }
        
            // The enum's integer value is used as an index into filterTexts, so the array order
            // must match the enum order. An out-of-range value or empty slot falls back to the
            // Recommended name, even if another filter was applied. For example, with three labels
            // and a filter value of 4, the label reads "Recommended".
            if(0 <= (int)inFilterType && (int)inFilterType < filterTexts.Length && filterTexts[(int)inFilterType] != null)
            {
                curFilterText.text = filterTexts[(int)inFilterType].text;
            }
            else
            {
                curFilterText.text = PublicSpaceDisplayFilterType.Recommended.ToString();
            }

            Debug.Log("[PublicSpaceUiView][ShowPublicMeetingRooms] tempFilteredData count : " + tempFilteredData.Count);
            // The check uses the filtered count before GenerateSpaceItems drops draft rooms.
            // Generation still runs on an empty list, where its loop does nothing.
            if(0 >= tempFilteredData.Count)
            {
                ShowNoSearchResult(true);
            }
            else
            {
                ShowNoSearchResult(false);
            }
            GenerateSpaceItems(tempFilteredData, inFromUi);
            Debug.Log("[PublicSpaceUiView][ShowPublicMeetingRooms][Leave]");
        }

        /// <summary>
        /// Destroys the game object of each tracked item and then empties the list. This must run
        /// before a new ShowPublicMeetingRooms call, or the old items remain alongside the new
        /// ones.
        /// </summary>
        public void ClearAllSinglePublicSpaceItems()
        {
            Debug.Log("[PublicSpaceUiView][ClearAllSinglePublicSpaceItems][Enter]");
            if(null != generatedSingleItems)
            {
                for(int i = 0; i < generatedSingleItems.Count; i++)
                {
                    Destroy(generatedSingleItems[i].gameObject);
                }
                generatedSingleItems.Clear();
            }
            Debug.Log("[PublicSpaceUiView][ClearAllSinglePublicSpaceItems][Leave]");
        }

        /// <summary>
        /// Null and empty strings both hide the text object and show the hint. Any other text shows
        /// the text and hides the hint.
        /// </summary>
        public void SetSearchText(string inStr)
        {
            Debug.Log("[PublicSpaceUiView][SetSearchText][Enter] inStr : " + inStr);
            searchTexts.text = inStr;
            if(string.IsNullOrEmpty(searchTexts.text))
            {
                searchTexts.gameObject.SetActive(false);
                searchHintText.gameObject.SetActive(true);
            }
            else
            {
                searchTexts.gameObject.SetActive(true);
                searchHintText.gameObject.SetActive(false);
            }
            Debug.Log("[PublicSpaceUiView][SetSearchText][Leave]");
        }

        /// <summary>
        /// Returns the displayed search text, which DoSearch also reads directly.
        /// </summary>
        public string GetSearchText()
        {
            Debug.Log("[PublicSpaceUiView][GetSearchText]");
            return searchTexts.text;
        }

        /// <summary>
        /// The open and close keyboard buttons are kept mutually exclusive. Either may be
        /// unassigned, which the null-conditional calls tolerate.
        /// </summary>
        public void SwitchToOpenKeyboardBtn()
        {
            Debug.Log("[PublicSpaceUiView][SwitchToOpenKeyboardBtn][Enter]");
            openKeyboardBtn?.gameObject.SetActive(true);
            closeKeyboardBtn?.gameObject.SetActive(false);
            Debug.Log("[PublicSpaceUiView][SwitchToOpenKeyboardBtn][Leave]");
        }

        public void SwitchToCloseKeyboardBtn()
        {
            Debug.Log("[PublicSpaceUiView][SwitchToCloseKeyboardBtn][Enter]");
            openKeyboardBtn?.gameObject.SetActive(false);
            closeKeyboardBtn?.gameObject.SetActive(true);
            Debug.Log("[PublicSpaceUiView][SwitchToCloseKeyboardBtn][Leave]");
        }

        /// <summary>
        /// Filters only items that already exist. An empty search text leaves items, buttons and
        /// the no-result state untouched. Matching is decided by each item's IsMatchSearchText.
        /// </summary>
        public void DoSearch()
        {
            //If search text is not empty, filter all generated single items
            if(!string.IsNullOrEmpty(searchTexts.text))
            {
                int matchCount = 0;
                for(int i = 0; i < generatedSingleItems.Count; i++)
                {
                    if(generatedSingleItems[i].IsMatchSearchText(searchTexts.text))
                    {
                        generatedSingleItems[i].gameObject.SetActive(true);
                        matchCount++;
                    }
                    else
                    {
                        generatedSingleItems[i].gameObject.SetActive(false);
                    }
                }
                SwitchToCancelSearchBtn();
                // With zero matches, the no-result object replaces the list. When some items
                // match, the no-result state is left as it was before the search.
                if(0 >= matchCount)
                {
                    ShowNoSearchResult(true);
                }
            }
        }

        /// <summary>
        /// Reactivates every tracked item regardless of the last search. It restores the search
        /// button, clears the text so the hint shows, and brings the list back.
        /// </summary>
        public void CancelSearch()
        {
            for(int i = 0; i < generatedSingleItems.Count; i++)
            {
                generatedSingleItems[i].gameObject.SetActive(true);
            }
            SwitchToSearchBtn();
            SetSearchText("");
            ShowNoSearchResult(false);
        }

        /// <summary>
        /// Search and cancel-search buttons are shown one at a time. DoSearch switches to cancel
        /// and CancelSearch switches back.
        /// </summary>
        public void SwitchToSearchBtn()
        {
            searchBtn?.gameObject.SetActive(true);
            cancelSearchBtn?.gameObject.SetActive(false);
        }

        public void SwitchToCancelSearchBtn()
        {
            cancelSearchBtn?.gameObject.SetActive(true);
            searchBtn?.gameObject.SetActive(false);
        }
        #endregion

        #region private method
        /// <summary>
        /// Instantiates the template once per non-draft room, parents it under singleSpaceItemRoot
        /// and resets its local transform. It then passes the room data and the opening source to
        /// the item and activates it. Each item is tracked only after its controller is found.
        /// </summary>
        private void GenerateSpaceItems(List<PublicMeetingRoomData> inData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi)
        {
            Debug.Log("[PublicSpaceUiView][GenerateSpaceItems][Enter]");
            // Without a template, nothing is created and no item is added to the tracked list.
            if(null == singleSpaceItemTemplate || null == singleSpaceItemTemplate.gameObject)
            {
                Debug.LogError("[PublicSpaceUiView][GenerateSpaceItems][Leave] singleSpaceItemTemplate is null, please assign it");
                return;
            }
            for(int i = 0; i < inData.Count; i++)
            {
                // All three conditions must hold to skip a room. A closed room with ordinary
                // times, or an open room with these times, is still shown.
                if(!inData[i].isOpen && FOREVER_TIME == inData[i].openStartTime && FOREVER_TIME == inData[i].openEndTime)
                {
                    Debug.Log("[PublicSpaceUiView][GenerateSpaceItems] draft public space, no need to show, token : " + inData[i].roomToken);
                    continue;
                }
                GameObject tempItemGo = Instantiate(singleSpaceItemTemplate.gameObject);
                if(null != tempItemGo)
                {
                    SinglePublicSpaceItemController tempController = tempItemGo.GetComponent<SinglePublicSpaceItemController>();
                    if(null != tempController)
                    {
                        generatedSingleItems.Add(tempController);
                        // SetParent keeps world placement by default. The following lines
                        // therefore reset the local position, rotation and scale so the item sits
                        // at the root's origin with the root's orientation.
                        tempItemGo.transform.SetParent(singleSpaceItemRoot);
                        tempItemGo.transform.localPosition = Vector3.zero;
                        tempItemGo.transform.localRotation = Quaternion.identity;
                        tempItemGo.transform.localScale = Vector3.one;
                        tempController.SetData(inData[i], inFromUi);
                        tempItemGo.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("[PublicSpaceUiView][GenerateSpaceItems] Unable to get SinglePublicSpaceItemController");
                        // An instance without the controller is destroyed rather than left
                        // untracked, since search and clear only reach tracked items.
                        Destroy(tempItemGo);
                    }
                }
                else
                {
                    Debug.LogError("[PublicSpaceUiView][GenerateSpaceItems] Create singleSpaceItemTemplate failed");
                }
            }
            Debug.Log("[PublicSpaceUiView][GenerateSpaceItems][Leave]");
        }

        /// <summary>
        /// True only when session data and current room data exist, the room is a personal office,
        /// and its custom scene equals the join manager's personal office scene. The signed-in
        /// account must also be the room's creator. Short-circuiting keeps the null checks ahead of
        /// the member accesses.
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            return (null != VRMeetingDataManager.instance.SessionData 
                && null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData 
                && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice 
                && CommonComponent.ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene
                && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator));
        }
        #endregion
    }
}
