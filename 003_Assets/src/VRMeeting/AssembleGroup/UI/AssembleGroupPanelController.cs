/*
 * Drives a panel for choosing online room members to summon as a group. Start raises a request
 * event, and OnResponseUserInfo fills the profile table (keyed by account id) and the cooldown
 * table. It then builds one row per online user, restores saved selections as tag chips and ends
 * the loading state. Selecting a row creates a chip and clicking a chip deselects its row; every
 * chip change ends in RefreshAllTagItem, which reorders the chips, updates the counts and sets the
 * button state. Search hides rows whose email or name lacks the keyword. Assemble compares the
 * available positions with the chip count, then either closes the panel and raises a summon
 * request or opens a limited-space dialog whose confirm does the same. Event-bus handlers keep the
 * rows and chips in step with avatars joining, players leaving, language changes and summons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.OMC;
using CommonComponent;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Events.AssembleGroup;
using VRMeeting.Events.HostControl;
using VRMeeting.GroupTeleportSummon;
using VRMeeting.Menu;
using VRMeeting.SyncUiObj;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupPanelController : MonoBehaviour
    {
        /// <summary>
        /// Prefix put on every log line from this class, in the form [TAG::Method].
        /// </summary>
        private static readonly string TAG = nameof(AssembleGroupPanelController);
        
        // LocalizationManager keys
        private const string AllUserListTitleKey = "STRING_RolesPermission_SpaceUserList_Title";
        private const string SelectedUserListTitleKey = "STRING_AssembleGroup_SelectedUsers";
        private const string DefaultSearchKey = "STRING_VFB_InviteMenu_SearchFieldHint";

        [SerializeField] private AssembleGroupPanelView panelView = null;
        [SerializeField] private GameObject userItemPrefab = null;
        [SerializeField] private PDSUGUIViewportHelper userItemViewportHelper = null;
        [SerializeField] private GameObject tagItemPrefab = null;
        [SerializeField] private PDSUGUIViewportHelper tagItemViewportHelper = null;

        [SerializeField] private BaseKeyBoardSpawner keyboardSpawner = null;
        [SerializeField] private MultiKeyboardTransHandler multiKeyboardTransHelper = null;

        /// <summary>
        /// Opened by OnAssembleBtnClick when there are fewer valid positions than selected users.
        /// Start registers OnConfirmAssembleGroup as its confirm callback, so Start must run before
        /// any Open.
        /// </summary>
        [SerializeField] private AssembleGroupPopupDialogController limitedSpaceDialogController = null;

        /// <summary>
        /// Profile info keyed by acc_id. It is filled by OnResponseUserInfo and by the single-user
        /// lookups started in OnCreateAvatarEvent. Rows and chips get their data and click
        /// callbacks from here, and search matches against these entries.
        /// </summary>
        private Dictionary<string, VfbUserInfo> userInfoTable = new Dictionary<string, VfbUserInfo>();
        /// <summary>
        /// One row per online user, keyed by User.Profile.Id. RefreshAllUserItem is the only place
        /// that adds or removes entries. A row's active flag means it passes the current search
        /// filter.
        /// </summary>
        private Dictionary<string, AssembleGroupUserItemController> userItemTable = new Dictionary<string, AssembleGroupUserItemController>();
        /// <summary>
        /// One chip per selected user. Its Count is the selected-user number and drives the Clear
        /// all and Assemble buttons. Its entries also form the id list sent in a summon request.
        /// </summary>
        private Dictionary<string, AssembleGroupTagItemController> tagItemTable = new Dictionary<string, AssembleGroupTagItemController>();
        /// <summary>
        /// For each user, the Time.time value at which that user's summon cooldown ends. It is
        /// replaced by OnResponseUserInfo, extended by OnOtherPlayerSummon, and applied to newly
        /// created rows.
        /// </summary>
        private Dictionary<string, float> userAssembleGroupTable = new Dictionary<string, float>();

        /// <summary>
        /// Keyword of the search now applied, or empty when no search is active. Both search paths
        /// compare against it to ignore a repeat of the same keyword.
        /// </summary>
        private string searchKeyword = string.Empty;
        /// <summary>
        /// Text typed on the non-VR viewer keyboard. It is built one key event at a time in
        /// OnViewerCanvasEnterKeyPressed and used to refill the keyboard when it is reopened.
        /// </summary>
        private string viewerKeyboardCache = string.Empty;
        /// <summary>
        /// Room capacity, read once in Start and shown as the denominator of the user count.
        /// </summary>
        private int roomCapacityNum = 0;
        /// <summary>
        /// Handles to the pending delayed visibility passes. A new request stops the old coroutine,
        /// so several calls close together produce a single pass.
        /// </summary>
        private Coroutine updateUserItemVisibleCoroutine = null;
        private Coroutine updateTagItemVisibleCoroutine = null;
        /// <summary>
        /// Set only by OnResponseUserInfo. Until then, avatar-created and player-left events are
        /// dropped, because the full refresh run by that response already reads every online user.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// First sibling index given to sorted rows and chips. Index 0 stays outside the sorted
        /// range, so three items get the indices 1, 2 and 3.
        /// </summary>
        private const int ItemIndexOffset = 1;

        /// <summary>
        /// Subscribes to every event this panel handles and announces that the menu has focus.
        /// OnDisable undoes each subscription and sends the matching leave-focus event.
        /// </summary>
        void OnEnable()
        {
            Debug.Log($"[{TAG}::{nameof(OnEnable)}]");
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StartListeningEvent<AssembleGroupResponseUserInfoEvent>(OnResponseUserInfo);
            EventBus.StartListeningEvent<OtherPlayerSummonEvent>(OnOtherPlayerSummon);
            EventBus.StartListeningEvent<SummonToTeleportEvent>(OnSummonToTeleport);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        void OnDisable()
        {
            Debug.Log($"[{TAG}::{nameof(OnDisable)}]");
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            EventBus.StopListeningEvent<AssembleGroupResponseUserInfoEvent>(OnResponseUserInfo);
            EventBus.StopListeningEvent<OtherPlayerSummonEvent>(OnOtherPlayerSummon);
            EventBus.StopListeningEvent<SummonToTeleportEvent>(OnSummonToTeleport);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Sets up buttons and capacity, wires the dialog and draws the empty state before any data
        /// arrives. The user-info request is sent last, so the loading indicator it turns on stays
        /// visible until OnResponseUserInfo hides it.
        /// </summary>
        void Start()
        {
            Debug.Log($"[{TAG}::{nameof(Start)}]");
            // The keyboard transform helper is turned off in non-VR mode. It stays as configured
            // when either reference is missing.
            if (multiKeyboardTransHelper != null && VRSystem.instance != null)
            {
            
                if (VRSystem.instance.IsNonVRMode)
                {
                    multiKeyboardTransHelper.enabled = false;
                }
            }

            panelView.SetMobileCloseBtnActive(false);
            panelView.SetCloseBtnActive(true);
            roomCapacityNum = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            Debug.Log($"[{TAG}::{nameof(Start)}] maxNumberCanJoin: {roomCapacityNum}");

            limitedSpaceDialogController.Initialize(OnConfirmAssembleGroup);
            // With empty tables these three calls show a count of zero and the "no selected user"
            // object, hide Clear all and disable Assemble. They also show Deselect all, because 0
            // active rows is not greater than 0 selected.
            UpdateRoomUserNumber();
            UpdateSelectedUserNumber();
            UpdateBtnStatus();
            RetrieveAllUsersData();
        }

        /// <summary>
        /// Turns on the loading indicator and asks the event bus for the user info. The reply
        /// arrives as AssembleGroupResponseUserInfoEvent in OnResponseUserInfo.
        /// </summary>
        private void RetrieveAllUsersData()
        {
            Debug.Log($"[{TAG}::{nameof(RetrieveAllUsersData)}]");
            panelView.SetLoadingObjActive(true);
            EventBus.TriggerEvent(new AssembleGroupRequestUserInfoEvent());
        }

        /// <summary>
        /// Sets the button state from two sources. The chip count controls Clear all, Assemble and
        /// the "no selected user" object. The rows count only when active (passing the search
        /// filter), so hidden selected rows are left out. For example, 5 active rows with 3
        /// selected show Select all; 3 of 3 show Deselect all.
        /// </summary>
        private void UpdateBtnStatus()
        {
            int tagCount = tagItemTable == null ? 0 : tagItemTable.Count;
            int userSelectCount = 0;
            int userCount = 0;
            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
                if (userItem.gameObject.activeSelf)
                {
                    if (userItem.IsSelected)
                    {
                        userSelectCount++;
                    }
                    userCount++;
                }
            }

            Debug.Log($"[{TAG}::{nameof(UpdateBtnStatus)}] selectCount: {userSelectCount} userCount: {userCount} tagCount: {tagCount}");
            panelView.SetNoSelectedUserObjActive(tagCount == 0);
            panelView.SetClearAllBtnActive(tagCount > 0);
            panelView.SetAssembleBtnEnable(tagCount > 0);
            panelView.SetSelectAllBtnActive(userCount > userSelectCount);
            panelView.SetDeselectAllBtnActive(userCount <= userSelectCount);
        }

        /// <summary>
        /// Stores the keyword before anything else, so searchKeyword changes even when there are no
        /// members to search. The matching acc_ids then decide which rows stay active.
        /// </summary>
        private void DoSearch(string keyword)
        {
            Debug.Log($"[{TAG}::{nameof(DoSearch)}] Key: {SyncStringUtils.GetHideString(keyword, 3)}.");
            searchKeyword = keyword;

            if (userInfoTable.Count == 0)
            {
                Debug.Log($"[{TAG}::{nameof(DoSearch)}] No members.");
                return;
            }

            Debug.Log($"[{TAG}::{nameof(DoSearch)}] Search org member.");
            List<VfbUserInfo> orgUserList = new List<VfbUserInfo>();
            foreach (var pair in userInfoTable)
            {
                orgUserList.Add(pair.Value);
            }

            // search email & name
            List<VfbUserInfo> userList = orgUserList.FindAll(x =>
                (!string.IsNullOrEmpty(x.email) && x.email.Contains(keyword)) ||
                (!string.IsNullOrEmpty(x.name) && x.name.Contains(keyword)));

            // FindAll returns an empty list rather than null. With no match, every row is hidden
            // and the no-result object is shown.
            if (userList != null && userList.Count > 0)
            {
                Debug.Log($"[{TAG}::{nameof(DoSearch)}] Matched: {userList.Count}.");
                panelView.SetNoSearchResultObjActive(false);
                SetPartialUserVisible(userList);
            }
            else
            {
                Debug.Log($"[{TAG}::{nameof(DoSearch)}] No result.");
                panelView.SetNoSearchResultObjActive(true);
                SetAllUserVisible(false);
            }
        }

        /// <summary>
        /// Brings the rows in line with the current online users. It creates rows for ids it does
        /// not yet hold, then removes rows whose id is not online, and finally reorders the rows,
        /// recounts them, rechecks visibility and resets the buttons. Chips are not touched here,
        /// so callers that drop users also remove their chips.
        /// </summary>
        private void RefreshAllUserItem()
        {
            User[] onlineUserArr = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            int onlineUserCount = onlineUserArr.Length;
            Debug.Log($"[{TAG}::{nameof(RefreshAllUserItem)}] Number of Online users : {onlineUserCount}");
            for (int i = 0; i < onlineUserCount; ++i)
            {
                User user = onlineUserArr[i];
                // Null entries are logged and skipped, and they never match in the removal pass
                // below.
                if (user != null)
                {
                    string userId = user.Profile.Id;
                    Debug.Log($"[{TAG}::{nameof(RefreshAllUserItem)}] Try to create user id : {userId}");
                    if (!userItemTable.ContainsKey(userId))
                    {
                        CreateUserItem(user);
                    }
                    else
                    {
                        Debug.Log($"[{TAG}::{nameof(RefreshAllUserItem)}] user id : {userId} already existed in UI, no need to create it again");
                    }
                }
                else
                {
                    Debug.LogError($"[{TAG}::{nameof(RefreshAllUserItem)}] the user data is null, i : {i}");
                }
            }
            
            // Remove offline user
            List<string> removeUserIdList = new List<string>();
            // The ids are collected first and removed afterwards, because removing entries from a
            // Dictionary while enumerating it throws InvalidOperationException. The nested scan
            // compares every row with every online user.
            foreach (var pair in userItemTable)
            {
                bool isMatched = false;
                foreach (User user in onlineUserArr)
                {
                    if (user != null && user.Profile.Id == pair.Key)
                    {
                        isMatched = true;
                        break;
                    }
                }

                if (!isMatched)
                {
                    Debug.LogWarning($"[{TAG}::{nameof(RefreshAllUserItem)}] User id : {pair.Key} is not online, but it's in UI, try to remove it");
                    removeUserIdList.Add(pair.Key);
                }
            }
            Debug.Log($"[{TAG}::{nameof(RefreshAllUserItem)}] Remove offline user count: {removeUserIdList.Count}");
            foreach (string userId in removeUserIdList)
            {
                RemoveUserItem(userId);
            }

            // Reordering runs after creation and removal so that new rows take their sorted place.
            UpdateUserListOrder();
            UpdateRoomUserNumber();
            UpdateUserItemVisible();
            UpdateBtnStatus();
        }

        /// <summary>
        /// Activates each row whose UserId equals an acc_id in the list and deactivates the others.
        /// Rows created without profile info cannot match. SetActive is called only when the state
        /// actually changes.
        /// </summary>
        private void SetPartialUserVisible(List<VfbUserInfo> visibleUserList)
        {
            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
            
                bool isVisible = false;
                foreach (VfbUserInfo userInfo in visibleUserList)
                {
                    if (userInfo.acc_id == userItem.UserId)
                    {
                        isVisible = true;
                        break;
                    }
                }

                if (userItem.gameObject.activeSelf != isVisible)
                {
                    userItem.gameObject.SetActive(isVisible);
                }
            }
        }

        private void SetAllUserVisible(bool isVisible)
        {
            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
                if (userItem.gameObject.activeSelf != isVisible)
                {
                    userItem.gameObject.SetActive(isVisible);
                }
            }
        }

        /// <summary>
        /// Sorts every row, including hidden ones, with the item's own CompareTo, then assigns
        /// sibling indices starting at ItemIndexOffset. Because hidden rows are included, the order
        /// stays the same when a search is cleared. An empty table returns early.
        /// </summary>
        private void UpdateUserListOrder()
        {
            if (userItemTable.Count <= 0) return;
            List<AssembleGroupUserItemController> valueList = new List<AssembleGroupUserItemController>();
            valueList.AddRange(userItemTable.Values);
            valueList.Sort((x, y) => x.CompareTo(y));
            int offsetBeforeItem = ItemIndexOffset;
            for (int i = 0, length = valueList.Count; i < length; i++)
            {
                AssembleGroupUserItemController userItem = valueList[i];
                int index = i + offsetBeforeItem;
                userItem.transform.SetSiblingIndex(index);
            }
        }

        /// <summary>
        /// Counts only active rows, so during a search the title shows the number of matches. For
        /// example, 4 matches in a room of 20 show the title with 4 and 20.
        /// </summary>
        private void UpdateRoomUserNumber()
        {
            int userCount = 0;
            foreach (var pair in userItemTable)
            {
                if (pair.Value.gameObject.activeSelf)
                {
                    userCount++;
                }
            }
            string title = SmartLocalization.LanguageManager.Instance.GetTextValue(AllUserListTitleKey);
            panelView.SetRoomUserNumber(title, userCount, roomCapacityNum);
        }

        /// <summary>
        /// Creates the row and registers it. Data and the click callback are set only when profile
        /// info exists; without it the row is added but never set up, so it cannot raise
        /// OnSelectedUserItem. A stored cooldown deadline is applied so the row shows its cooldown
        /// from the start.
        /// </summary>
        private void CreateUserItem(User user)
        {
            string userId = user.Profile.Id;
        
            GameObject userItemObj = Instantiate(userItemPrefab);
            AssembleGroupUserItemController userItem = userItemObj.GetComponent<AssembleGroupUserItemController>();
            if (userInfoTable.ContainsKey(userId))
            {
                userItem.SetupData(userInfoTable[userId]);
                userItem.OnBtnClickCallback = OnSelectedUserItem;
            }

            if (userAssembleGroupTable.ContainsKey(userId))
            {
                float coolDown = userAssembleGroupTable[userId];
                userItem.SetAssembleGrouping(coolDown);
            }
        
            // RefreshAllUserItem already checks the key, and this check keeps the table from ever
            // receiving a duplicate key.
            if (!userItemTable.ContainsKey(userId))
            {
                userItemTable.Add(userId, userItem);
            }
        
            panelView.AddUserItemObj(userItemObj);
        }

        /// <summary>
        /// The row is detached from its parent before Destroy, because Unity destroys objects only
        /// at the end of the frame. Detaching removes the row from the container at once, so
        /// reordering and counting in the same frame no longer include it.
        /// </summary>
        private void RemoveUserItem(string userId)
        {
            if (userItemTable.ContainsKey(userId))
            {
                Component userItem = userItemTable[userId];
                userItem.gameObject.transform.SetParent(null);
                Destroy(userItem.gameObject);
                userItemTable.Remove(userId);
            }
            else
            {
                Debug.LogError($"[{TAG}::{nameof(RemoveUserItem)}] Didn't find id : {userId}");
            }
        }

        /// <summary>
        /// Restarts the delayed row visibility pass, so repeated calls within 0.2 s collapse into
        /// one pass.
        /// </summary>
        private void UpdateUserItemVisible()
        {
            if (updateUserItemVisibleCoroutine != null)
            {
                StopCoroutine(updateUserItemVisibleCoroutine);
                updateUserItemVisibleCoroutine = null;
            }

            updateUserItemVisibleCoroutine = StartCoroutine(DelayUpdateUserItemVisible());
        }

        /// <summary>
        /// Waits 0.2 s, then checks each active row's RectTransform against the viewport and passes
        /// the result to SetVisible. Inactive rows are skipped and keep their earlier state.
        /// </summary>
        private IEnumerator DelayUpdateUserItemVisible()
        {
            yield return new WaitForSeconds(0.2f);

            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
                if (userItem.gameObject.activeSelf)
                {
                    RectTransform rectTransform = userItem.gameObject.GetComponent<RectTransform>();
                    if (rectTransform == null) continue;
                    bool isVisible = userItemViewportHelper.IsItemVisible(rectTransform);
                    userItem.SetVisible(isVisible);
                }
            }
        }

        /// <summary>
        /// The standard follow-up after chips change: reorder the chips, update the selected count,
        /// schedule the visibility check and reset the buttons.
        /// </summary>
        private void RefreshAllTagItem()
        {
            UpdateTagListOrder();
            UpdateSelectedUserNumber();
            UpdateTagItemVisible();
            UpdateBtnStatus();
        }

        /// <summary>
        /// Uses the same ordering scheme as UpdateUserListOrder, applied to chips.
        /// </summary>
        private void UpdateTagListOrder()
        {
            if (tagItemTable.Count > 0)
            {
                List<AssembleGroupTagItemController> valueList = new List<AssembleGroupTagItemController>();
                valueList.AddRange(tagItemTable.Values);
                valueList.Sort((x, y) => x.CompareTo(y));
                int offsetBeforeItem = ItemIndexOffset;
                for (int i = 0, length = valueList.Count; i < length; i++)
                {
                    AssembleGroupTagItemController tagItem = valueList[i];
                    int index = i + offsetBeforeItem;
                    tagItem.transform.SetSiblingIndex(index);
                }
            }
        }

        /// <summary>
        /// The selected-user number is the chip count, not the number of selected rows.
        /// </summary>
        private void UpdateSelectedUserNumber()
        {
            int tagCount = tagItemTable == null ? 0 : tagItemTable.Count;
            string title = SmartLocalization.LanguageManager.Instance.GetTextValue(SelectedUserListTitleKey);
            panelView.SetSelectedUserNumber(title, tagCount);
        }

        /// <summary>
        /// Mirrors CreateUserItem for chips. Without profile info the chip is added with no data
        /// and no click callback, so clicking it cannot reach OnClickTagItem.
        /// </summary>
        private void CreateTagItem(string userId)
        {
            GameObject tagItemObj = Instantiate(tagItemPrefab);
            AssembleGroupTagItemController tagItem = tagItemObj.GetComponent<AssembleGroupTagItemController>();
            if (userInfoTable.ContainsKey(userId))
            {
                VfbUserInfo user = userInfoTable[userId];
                tagItem.SetupData(user);
                tagItem.OnBtnClickCallback = OnClickTagItem;
            }

            if (!tagItemTable.ContainsKey(userId))
            {
                tagItemTable.Add(userId, tagItem);
            }
        
            panelView.AddTagItemObj(tagItemObj);
        }

        /// <summary>
        /// Detaches the chip before Destroy for the same deferred-destroy reason as RemoveUserItem.
        /// The matching row's selection is left as it is.
        /// </summary>
        private void RemoveTagItem(string userId)
        {
            if (tagItemTable.ContainsKey(userId))
            {
                Component tagItem = tagItemTable[userId];
                tagItem.gameObject.transform.SetParent(null);
                Destroy(tagItem.gameObject);
                tagItemTable.Remove(userId);
            }
            else
            {
                Debug.LogError($"[{TAG}::{nameof(RemoveTagItem)}] Didn't find id : {userId}");
            }
        }

        /// <summary>
        /// Destroying inside the loop is allowed because the dictionary itself is changed only by
        /// Clear after the loop.
        /// </summary>
        private void RemoveAllTagItems()
        {
            foreach (var pair in tagItemTable)
            {
                Component tagItem = pair.Value;
                tagItem.gameObject.transform.SetParent(null);
                Destroy(tagItem.gameObject);
            }
            tagItemTable.Clear();
        }

        /// <summary>
        /// Restarts the delayed chip visibility pass, like UpdateUserItemVisible.
        /// </summary>
        private void UpdateTagItemVisible()
        {
            if (updateTagItemVisibleCoroutine != null)
            {
                StopCoroutine(updateTagItemVisibleCoroutine);
                updateTagItemVisibleCoroutine = null;
            }

            updateTagItemVisibleCoroutine = StartCoroutine(DelayUpdateTagItemVisible());
        }

        /// <summary>
        /// After 0.2 s, checks every chip against its own viewport and passes the result to
        /// SetEnable. Chips have no active filter, so none are skipped.
        /// </summary>
        private IEnumerator DelayUpdateTagItemVisible()
        {
            yield return new WaitForSeconds(0.2f);

            foreach (var pair in tagItemTable)
            {
                AssembleGroupTagItemController tagItem = pair.Value;
                RectTransform rectTransform = tagItem.gameObject.GetComponent<RectTransform>();
                if (rectTransform == null) continue;
                bool isVisible = tagItemViewportHelper.IsItemVisible(rectTransform);
                tagItem.SetEnable(isVisible);
            }
        }

        /// <summary>
        /// Announces the close, then destroys the panel. Destroy takes effect only at the end of
        /// the frame, so callers can still read the tables and raise events after this call. The
        /// destruction also runs OnDisable, which removes the event subscriptions.
        /// </summary>
        public void OnCloseBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnCloseBtnClick)}]");
            EventBus.TriggerEvent(new AssembleGroupPanelClosedEvent(this));
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Deselects every row, including rows hidden by search, and then removes every chip.
        /// </summary>
        public void OnClearAllBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnClearAllBtnClick)}]");
            foreach (var pair in userItemTable)
            {
                pair.Value.SetSelected(false);
            }

            RemoveAllTagItems();
            RefreshAllTagItem();
        }

        /// <summary>
        /// Selects only active rows that are not in a summon cooldown, and adds a chip for each one
        /// that lacks one. Selections of hidden rows are kept.
        /// </summary>
        public void OnSelectAllBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnSelectAllBtnClick)}]");
            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
            
                if (!userItem.gameObject.activeSelf || userItem.IsAssembleGrouping) continue;
                userItem.SetSelected(true);
                
                string userId = userItem.UserId;
                if (!tagItemTable.ContainsKey(userId))
                {
                    CreateTagItem(userId);
                }
            }
            RefreshAllTagItem();
        }

        /// <summary>
        /// Works only on active rows, so rows hidden by search keep their selection and their
        /// chips. Rows in cooldown are not skipped here.
        /// </summary>
        public void OnDeselectBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnDeselectBtnClick)}]");
            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
            
                if (!userItem.gameObject.activeSelf) continue;
                userItem.SetSelected(false);
                
                string userId = userItem.UserId;
                if (tagItemTable.ContainsKey(userId))
                {
                    RemoveTagItem(userId);
                }
            }
            RefreshAllTagItem();
        }

        /// <summary>
        /// Closes this panel and asks for the roles-and-permission panel to open in its place.
        /// </summary>
        public void OnBackBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnBackBtnClick)}]");
            OnCloseBtnClick();
            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
        }
        
        /// <summary>
        /// Summons only when there are at least as many valid positions as chips. For example, 3
        /// chips and 3 positions close the panel and raise RequestToSummonUserEvent; 5 chips and 3
        /// positions open the limited-space dialog instead.
        /// </summary>
        public void OnAssembleBtnClick()
        {
            Debug.Log($"[{TAG}::{nameof(OnAssembleBtnClick)}]");
            List<string> userIdList = new List<string>();
            foreach (var pair in tagItemTable)
            {
                AssembleGroupTagItemController tagItem = pair.Value;
                userIdList.Add(tagItem.UserId);
            }

            int validPosCount = GroupTeleportSummonDevice.CalculateValidPositionNumber(userIdList);
            Debug.Log($"[{TAG}::{nameof(OnAssembleBtnClick)}] selectedUserListCount: {userIdList.Count} validPosNumber: {validPosCount}");
            if (validPosCount >= userIdList.Count)
            {
                OnCloseBtnClick();
                EventBus.TriggerEvent(new RequestToSummonUserEvent(userIdList));
            }
            else
            {
                limitedSpaceDialogController.Open();
            }
        }

        /// <summary>
        /// Opens or reopens the in-room keyboard and binds it to this panel, but only when
        /// IsCurrentKeyboardUsed reports true. In non-VR mode the viewer keyboard gets the key and
        /// close callbacks and is filled from viewerKeyboardCache. In VR mode the keyboard is
        /// filled with the applied keyword and bound to OnKeyPress.
        /// </summary>
        public void OnSearchTextFieldPress()
        {
            Debug.Log($"[{TAG}::{nameof(OnSearchTextFieldPress)}]");

            if (keyboardSpawner != null)
            {
                MultiLanguageKeyboardManager.Instance.SetPrivate(false);
                keyboardSpawner.CreateOrReOpenInRoomKeyboard();

                if (VRSystem.instance.IsNonVRMode)
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        MultiLanguageKeyboardManager.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                        MultiLanguageKeyboardManager.Instance.SetKeyPressedCallback(OnViewerCanvasEnterKeyPressed);
                        // Paired with the removal in OnViewerCanvasKeyboardClose, so each open
                        // adds one close callback and each close removes it.
                        keyboardSpawner.AddOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);
                        MultiLanguageKeyboardManager.Instance.SetText(viewerKeyboardCache);
                    }
                }
                else
                {
                    if (keyboardSpawner.IsCurrentKeyboardUsed())
                    {
                        MultiLanguageKeyboardManager.Instance.SetText(searchKeyword);
                        MultiLanguageKeyboardManager.Instance.SetKeyPressedCallback(OnKeyPress);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the keyword from the search field in non-VR mode and from the keyboard in VR mode.
        /// The keyboard is closed before the checks, so it closes even when an empty or repeated
        /// keyword is rejected.
        /// </summary>
        public void OnSearchButtonPress()
        {
            Debug.Log($"[{TAG}::{nameof(OnSearchButtonPress)}]");

            if (keyboardSpawner == null)
            {
                Debug.LogError($"[{TAG}::{nameof(OnSearchButtonPress)}] Unexpected case.");
                return;
            }

            string searchString = "";
            if (VRSystem.instance.IsNonVRMode)
            {
                searchString = panelView.GetSearchFieldText();
            }
            else
            {
                searchString = MultiLanguageKeyboardManager.Instance.GetText();
            }
            
            keyboardSpawner.CloseInRoomKeyboard();

            if (string.IsNullOrEmpty(searchString))
            {
                Debug.LogError($"[{TAG}::{nameof(OnSearchButtonPress)}] Empty search keyword.");
                return;
            }

            if (searchKeyword == searchString)
            {
                Debug.LogError($"[{TAG}::{nameof(OnSearchButtonPress)}] Same keyword.");
                return;
            }
            
            // Writes the keyword back so the field shows the applied search. The count and buttons
            // are then recomputed from the filtered rows.
            panelView.SetSearchFieldText(searchString);
            DoSearch(searchString);
            UpdateRoomUserNumber();
            UpdateBtnStatus();
            panelView.SetSearchBtnActive(false);
            panelView.SetStopSearchBtnActive(true);
        }

        /// <summary>
        /// Shows every row again, recounts, clears both the applied keyword and the typed buffer,
        /// and restores the localized hint text and the search button.
        /// </summary>
        public void OnStopSearchButtonPress()
        {
            Debug.Log($"[{TAG}::{nameof(OnStopSearchButtonPress)}]");

            if (keyboardSpawner != null)
            {
                keyboardSpawner.CloseInRoomKeyboard();
            }
            
            SetAllUserVisible(true);
            UpdateRoomUserNumber();
            UpdateSelectedUserNumber();
            UpdateBtnStatus();

            searchKeyword = "";
            viewerKeyboardCache = "";
            string searchFieldText = SmartLocalization.LanguageManager.Instance.GetTextValue(DefaultSearchKey);
            panelView.SetSearchFieldText(searchFieldText);
            panelView.SetSearchBtnActive(true);
            panelView.SetStopSearchBtnActive(false);
            panelView.SetNoSearchResultObjActive(false);
        }

        /// <summary>
        /// Result of the single-user lookup started in OnCreateAvatarEvent. The new profile is
        /// added first, so the following refresh creates the row with its data and click callback.
        /// </summary>
        private void OnGetUserInfoComplete(VfbUserInfos vfbUserInfos)
        {
            Debug.Log($"[{TAG}::{nameof(OnGetUserInfoComplete)}]");
            if (vfbUserInfos != null)
            {
                foreach (var userInfo in vfbUserInfos.members)
                {
                    Debug.Log($"[{TAG}::{nameof(OnGetUserInfoComplete)}] Add user accId: {userInfo.acc_id} name: {SyncStringUtils.GetHideString(userInfo.name, 3)}");
                    userInfoTable.Add(userInfo.acc_id, userInfo);
                }
            }
            RefreshAllUserItem();
            panelView.SetLoadingObjActive(false);
        }

        /// <summary>
        /// The refresh still runs on failure, so the new user gets a row, but without profile info.
        /// That row cannot be selected and never matches a search.
        /// </summary>
        private void OnGetUserInfoFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::{nameof(OnGetUserInfoFailed)}] {errorRes.Msg}");
            RefreshAllUserItem();
            panelView.SetLoadingObjActive(false);
        }

        /// <summary>
        /// Row click callback: adds or removes that user's chip and then refreshes the chip list.
        /// </summary>
        private void OnSelectedUserItem(string userId, bool isSelected)
        {
            if (isSelected)
            {
                CreateTagItem(userId);
            }
            else
            {
                RemoveTagItem(userId);
            }
            RefreshAllTagItem();
        }

        /// <summary>
        /// Chip click callback: removes the chip and clears the matching row's selection. It logs
        /// an error when the row is gone, for example after that user went offline.
        /// </summary>
        private void OnClickTagItem(string userId)
        {
            RemoveTagItem(userId);
            RefreshAllTagItem();

            if (userItemTable.ContainsKey(userId))
            {
                userItemTable[userId].SetSelected(false);
            }
            else
            {
                Debug.LogError($"[{TAG}::{nameof(OnClickTagItem)}] Didn't find user item! id : {userId}");
            }
        }

        /// <summary>
        /// Confirm action of the limited-space dialog: summons every chip's user even though
        /// positions are short. tagItemTable is read after OnCloseBtnClick, which works only
        /// because Destroy takes effect at the end of the frame.
        /// </summary>
        private void OnConfirmAssembleGroup()
        {
            Debug.Log($"[{TAG}::{nameof(OnConfirmAssembleGroup)}]");
            OnCloseBtnClick();

            List<string> userIdList = new List<string>();
            foreach (var pair in tagItemTable)
            {
                AssembleGroupTagItemController tagItem = pair.Value;
                userIdList.Add(tagItem.UserId);
            }

            EventBus.TriggerEvent(new RequestToSummonUserEvent(userIdList));
        }

        /// <summary>
        /// Key callback of the VR keyboard. OUTPUT and ENTER run the full search, which reads the
        /// whole text from the keyboard.
        /// </summary>
        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // For click lightray
            EventBus.TriggerEvent(new ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                OnSearchButtonPress();
            }
        }

        /// <summary>
        /// The viewer keyboard reports single keys, so the text is kept in viewerKeyboardCache.
        /// BACKSPACE removes the last character (for example "ab" becomes "a", and an empty text
        /// stays empty), NORMAL appends the key's text, and ENTER closes the keyboard and searches.
        /// </summary>
        private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType,
            string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                string text = viewerKeyboardCache;
                if (text.Length > 0)
                    text = text.Remove(text.Length - 1, 1);

                viewerKeyboardCache = text;

                panelView.SetSearchFieldText(text);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.NORMAL)
            {
                string text = viewerKeyboardCache;
                text += enterString;

                viewerKeyboardCache = text;

                panelView.SetSearchFieldText(text);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                keyboardSpawner.CloseInRoomKeyboard();
                // When nothing was typed, the field may still show the hint text, so an empty
                // keyword is used instead. This keeps the hint from ever becoming a search
                // keyword.
                var enterText = viewerKeyboardCache.Length > 0 ? panelView.GetSearchFieldText() : "";

                if (string.IsNullOrEmpty(enterText))
                {
                    Debug.LogError($"[{TAG}::{nameof(OnViewerCanvasEnterKeyPressed)}] Empty keyword.");
                    return;
                }

                if (searchKeyword == enterText)
                {
                    Debug.LogError($"[{TAG}::{nameof(OnViewerCanvasEnterKeyPressed)}] Same keyword.");
                    return;
                }
            
                DoSearch(enterText);
                panelView.SetSearchBtnActive(false);
                panelView.SetStopSearchBtnActive(true);
            }
        }

        /// <summary>
        /// Removes the close callback added in OnSearchTextFieldPress. The hint text is restored
        /// only when nothing was typed and no search is applied.
        /// </summary>
        private void OnViewerCanvasKeyboardClose()
        {
            Debug.Log($"[{TAG}::OnKeyboardClose]");
            if (keyboardSpawner != null)
                keyboardSpawner.RemoveOnCloseBtnClickedCallback(OnViewerCanvasKeyboardClose);

            if (viewerKeyboardCache.Length == 0 && searchKeyword.Length == 0)
            {
                string searchFieldText = SmartLocalization.LanguageManager.Instance.GetTextValue(DefaultSearchKey);
                panelView.SetSearchFieldText(searchFieldText);
            }
        }

        #region Callbacks

        /// <summary>
        /// Ignores the local avatar, events that arrive before initialization, and users whose info
        /// is already held. Skipping known users also keeps the later Add in OnGetUserInfoComplete
        /// away from an existing key, which Dictionary.Add rejects with an exception. Otherwise it
        /// looks up just this one account.
        /// </summary>
        private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
        {
            if (inEvent.isLocal) return;
            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::{nameof(OnCreateAvatarEvent)}] Not initialzed and skip event!");
                return;
            }
            if (userInfoTable.ContainsKey(inEvent.avatarController.UserId))
            {
                Debug.LogWarning($"[{TAG}::{nameof(OnCreateAvatarEvent)}] Duplicate user avatar created! UserId: {inEvent.avatarController.UserId}");
                return;
            }
            string[] userIds = new string[] { inEvent.avatarController.UserId };
            Debug.Log($"[{TAG}::{nameof(OnCreateAvatarEvent)}] User id : {inEvent.avatarController.UserId}");
            VRMeetingVFBOMCManager.Instance.GetUserInfoByAccountId(userIds, OnGetUserInfoComplete, OnGetUserInfoFailed);
        }

        /// <summary>
        /// The refresh removes rows for users no longer online. The leaving user's chip is removed
        /// here because RefreshAllUserItem leaves chips alone.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            if (!isInitialized)
            {
                Debug.LogWarning($"[{TAG}::{nameof(OnOtherPlayerLeftRoom)}] Not initialzed and skip event!");
                return;
            }
            string userId = inEvent.user.Profile.Id;
            Debug.Log($"[{TAG}::{nameof(OnOtherPlayerLeftRoom)}] User id : {userId}");
            RefreshAllUserItem();
            if (tagItemTable.ContainsKey(userId))
            {
                RemoveTagItem(userId);
                RefreshAllTagItem();
            }
        }

        /// <summary>
        /// Only a language change matters here: both list titles are fetched again in the new
        /// language.
        /// </summary>
        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log($"[{TAG}::{nameof(OnPDSSettingsChanged)}]");
                UpdateRoomUserNumber();
                UpdateSelectedUserNumber();
            }
        }

        /// <summary>
        /// Initial data load. It marks the panel initialized, replaces the cooldown table, adds
        /// profiles, builds the rows, and then reselects the saved user ids, skipping rows in
        /// cooldown.
        /// </summary>
        private void OnResponseUserInfo(AssembleGroupResponseUserInfoEvent theEvent)
        {
            Debug.Log($"[{TAG}::{nameof(OnResponseUserInfo)}]");
            
            isInitialized = true;
            panelView.SetLoadingObjActive(false);
            
            userAssembleGroupTable.Clear();
            foreach (var pair in theEvent.userAssembleGroupTable)
            {
                userAssembleGroupTable.Add(pair.Key, pair.Value);
            }
            
            if (theEvent.vfbUserInfos != null)
            {
                foreach (var userInfo in theEvent.vfbUserInfos.members)
                {
                    Debug.Log($"[{TAG}::{nameof(OnResponseUserInfo)}] Add user accId: {userInfo.acc_id} name: {SyncStringUtils.GetHideString(userInfo.name, 3)}");
                    userInfoTable.Add(userInfo.acc_id, userInfo);
                }
            }
            
            RefreshAllUserItem();

            foreach (var pair in userItemTable)
            {
                AssembleGroupUserItemController userItem = pair.Value;
                if (userItem.IsAssembleGrouping) continue;
                
                string userId = userItem.UserId;
                if (theEvent.savedAssembleGroupList.Contains(userId))
                {
                    userItem.SetSelected(true);

                    if (!tagItemTable.ContainsKey(userId))
                    {
                        CreateTagItem(userId);
                    }
                }
            }
            RefreshAllTagItem();
        }

        /// <summary>
        /// Every target gets the same deadline of Time.time + AutoTeleportDelayTime + 1 s; at time
        /// 100 with a delay of 5 that is 106. A target whose stored deadline has not yet passed
        /// keeps it and is left out. Handled users have their rows marked with the deadline and
        /// their chips removed, so they cannot be summoned again during the cooldown.
        /// </summary>
        private void OnOtherPlayerSummon(OtherPlayerSummonEvent theEvent)
        {
            Debug.Log($"[{TAG}::{nameof(OnOtherPlayerSummon)}] TargetUserList count : {theEvent.TargetUserIdList.Count}");
            float audoTeleportTime = Time.time + GroupTeleportSummonDevice.AutoTeleportDelayTime + 1f;            
            List<string> handledUserIdList = new List<string>();
            foreach (string userId in theEvent.TargetUserIdList)
            {
                if (userAssembleGroupTable.ContainsKey(userId))
                {
                    float coolDown = userAssembleGroupTable[userId];
                    // For example, at time 100 a stored deadline of 104 is kept and the user is
                    // skipped, while a stored 98 is replaced with 106.
                    if (Time.time >= coolDown)
                    {
                        userAssembleGroupTable[userId] = audoTeleportTime;
                        handledUserIdList.Add(userId);
                    }
                }
                else
                {
                    userAssembleGroupTable.Add(userId, audoTeleportTime);
                    handledUserIdList.Add(userId);
                }
            }

            foreach (string userId in handledUserIdList)
            {
                if (userItemTable.ContainsKey(userId))
                {
                    userItemTable[userId].SetAssembleGrouping(audoTeleportTime);
                }

                if (tagItemTable.ContainsKey(userId))
                {
                    RemoveTagItem(userId);
                }
            }
            RefreshAllTagItem();
        }

        /// <summary>
        /// Closes the panel when this user is summoned to teleport.
        /// </summary>
        private void OnSummonToTeleport(SummonToTeleportEvent theEvent)
        {
            Debug.Log($"[{TAG}::{nameof(OnSummonToTeleport)}]");
            OnCloseBtnClick();
        }

        #endregion
    }
}
