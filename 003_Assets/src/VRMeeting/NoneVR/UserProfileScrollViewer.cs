/*
 * Keeps a horizontal strip of 2D profile cards for the online users in non-VR mode and shows or
 * hides each card by a sort order. Room events from the EventBus add, remove or rebuild the cards.
 * Pin events, speaking changes and hover changes re-sort the list through CompareAlgorithm and
 * UpdateUiListQueue. These keep at most MAX_VISIBLE_COUNT cards visible, taken from the end of the
 * sorted list, and put a badge with the hidden count in front of them. Update polls once per
 * second for casting presenters (through castingPresenterIdsCb) and for 3D model owners (through
 * ModelViewingDevice), and pushes flags to the cards only when the id lists change. The optional
 * user list panel gets the same list when it opens, and again on every change while it is visible.
 */
using System;
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SmartLocalization;
using VRMeeting.Users;
using VRMeeting.Datas;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    public class UserProfileScrollViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject userProfilePrefab;
        [SerializeField]
        private GameObject profileRoot;
        [SerializeField]
        private GameObject userProfileAmountPrefab;
        [SerializeField]
        private Material[] defaultSnapshotMaterials;
        [SerializeField]
        private HorizontalLayoutGroup layoutPanel;
        [SerializeField]
        private ViewerUserListController userListPanel;
        [SerializeField]
        private GameObject userListButton;
        [SerializeField]
        private TextMeshProUGUI userListButtonHintText;
        /// <summary>
        /// Layout spacing used while the user list panel is closed; minSpacing below replaces it
        /// while the panel is open.
        /// </summary>
        private readonly float normalSpacing = 80;
        private readonly float minSpacing = 10;
        /// <summary>
        /// Set once in Awake and never changed; it gates the room-event listening, the initial
        /// build in Start and the polling in Update.
        /// </summary>
        private bool isNoneVRMode = false;
        /// <summary>
        /// While true, UpdateUiListQueue calls without forceUpdate return early, so cards do not
        /// reorder under the pointer.
        /// </summary>
        private bool isProfileIconHovering = false;
        private bool isUserListButtonHovering = false;
        private UserProfile2DAmountController userProfileAmount = null;
        /// <summary>
        /// Number of cards kept visible; SetAvailableAvatarIcon can change it at runtime.
        /// </summary>
        private int MAX_VISIBLE_COUNT = 6;
        /// <summary>
        /// Once this many cards have a nonzero LastPinnedTime, users who are not pinned are
        /// reported as not pinnable.
        /// </summary>
        private int MAX_PINNED_USER_COUNT = 6;
        /// <summary>
        /// Kept in the order set by the last UpdateUiListQueue, apart from cards appended by
        /// AddUser; each card's sibling index under profileRoot is set to its list index.
        /// </summary>
        private List<UserProfile2DController> userProfileList = new List<UserProfile2DController>();
        /// <summary>
        /// Elapsed seconds and target top padding for IconAnim; HideIcon and ShowIcon reset both
        /// before restarting it.
        /// </summary>
        private float timer = 0;
        private float targetTop = 0;
        private Coroutine iconAnimCoroutine = null;

        /// <summary>
        /// Starts at one full period, so the first presenter poll runs about a second after Update
        /// begins.
        /// </summary>
        private float checkCastingPresenterTimer = CHECK_CASTING_PRESENTER_PERIOD;
        private const float CHECK_CASTING_PRESENTER_PERIOD = 1f;
        /// <summary>
        /// Presenter ids last applied to the cards. They are compared in order with SequenceEqual,
        /// so the same ids in a new order count as a change and refresh every card.
        /// </summary>
        private List<string> currentCastingPresenterIdList = new List<string>();
        private float checkModelTimer = CHECK_MODEL_PERIOD;
        private const float CHECK_MODEL_PERIOD = 1f;
        private List<string> currentModelOwnerIdList = new List<string>();
        /// <summary>
        /// Found in Awake or on a model play/close event; while it is null, CheckModelIsExist does
        /// nothing.
        /// </summary>
        private ModelViewingDevice modelViewDevice;

        /// <summary>
        /// True while the pointer is over any card icon or over the user list button.
        /// </summary>
        public bool IsIconHovering
        {
            get
            {
                return isProfileIconHovering || isUserListButtonHovering;
            }
        }

        /// <summary>
        /// In non-VR mode, subscribes to room events and looks up the model device. If a panel is
        /// assigned, it also wires the panel's close callback and fills the hint text. In any other
        /// case the object turns itself off.
        /// </summary>
        private void Awake()
        {
            if (VRSystem.instance != null)
            {
                isNoneVRMode = VRSystem.instance.IsNonVRMode;
            }

            if (isNoneVRMode)
            {
                StartListeningVRMeetingEvent();
                modelViewDevice = UnityEngine.Object.FindObjectOfType<ModelViewingDevice>();
                if (userListPanel != null)
                {
                    userListPanel.closeCallback = OnUserListCloseButtonClickCallback;
                    this.OnLanguageChange();
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// These three subscriptions follow the enabled state and do not depend on the mode, unlike
        /// the room events subscribed in Awake.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<ViewerModeUserPinEvent>(OnViewerModeUserPinEvent);
            EventBus.StartListeningEvent<ViewerModeRetrievePinStatusEvent>(OnViewerModeRetrievePinStatusEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<ViewerModeUserPinEvent>(OnViewerModeUserPinEvent);
            EventBus.StopListeningEvent<ViewerModeRetrievePinStatusEvent>(OnViewerModeRetrievePinStatusEvent);
        }

        /// <summary>
        /// Builds the cards from the users already online when the scene starts.
        /// </summary>
        private void Start()
        {
            if (isNoneVRMode)
            {
                ClearAllUserProfileList();
                AddAllUser();
            }
        }

        private void OnDestroy()
        {
            if (isNoneVRMode)
            {
                StopListeningVRMeetingEvent();
            }
        }

        /// <summary>
        /// Both polls run every frame, and each one counts down its own one-second timer.
        /// </summary>
        private void Update()
        {
            if (!isNoneVRMode)
            {
                return;
            }
            CheckModelIsExist();
            CheckCastingPresenter();
        }
        
        /// <summary>
        /// Re-lays out only when the count changes. The call is not forced, so while an icon is
        /// hovered the new count is stored but only takes effect at the next queue update.
        /// </summary>
        public void SetAvailableAvatarIcon(int visibleCount)
        {
            if (visibleCount !=  MAX_VISIBLE_COUNT)
            {
                MAX_VISIBLE_COUNT = visibleCount;
                UpdateUiListQueue();
            }
        }

        /// <summary>
        /// Destroys each card and empties the list; the amount badge is kept and reused.
        /// </summary>
        public void ClearAllUserProfileList()
        {
            foreach (UserProfile2DController profile in userProfileList)
            {
                if (profile != null)
                {
                    profile.Destroy();
                }
            }
            userProfileList.Clear();
        }

        /// <summary>
        /// Skips null entries in AllOnlineUsers, then forces a re-sort so the strip refreshes even
        /// while an icon is hovered.
        /// </summary>
        private void AddAllUser()
        {
            for (int i = 0; i < VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length; i++)
            {
                User aUser = VRMeetingDataManager.instance.UsersData.AllOnlineUsers[i];
                if (aUser != null)
                { 
                    this.AddUser(aUser.Profile.Id);
                }
            }

            UpdateUiListQueue(true);
        }


        /// <summary>
        /// A duplicate id is logged and ignored. A new card is appended at the end of the list and
        /// stays unsorted until the caller runs UpdateUiListQueue.
        /// </summary>
        private void AddUser(string userId)
        {
            if (IsExistUserInList(userId))
            {
                Debug.LogError("[UserProfileScrollViewer::AddUser] User have been exist in list. userId:" + userId);
                return;
            }
                        
            UserProfile2DController profile = SpawnUserProfile2D(userId);
            if (profile != null)
            {
                UpdatePlayerCardTransformByIndex(profile.gameObject, userProfileList.Count);
                userProfileList.Add(profile);
            }

            // update user list panel
            if (userListPanel != null && userListPanel.IsUiVisible)
            {
                userListPanel.SetUserList(userProfileList);
            }
        }

        /// <summary>
        /// Removes and destroys the first card with this id; an unknown id leaves the list
        /// unchanged but still refreshes a visible panel.
        /// </summary>
        private void RemoveUser(string userId)
        {
            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController profile = userProfileList[i];
                if (profile != null && profile.GetId() == userId)
                {
                    userProfileList.RemoveAt(i);
                    profile.Destroy();
                    break;
                }
            }

            if (userListPanel != null && userListPanel.IsUiVisible)
            {
                userListPanel.SetUserList(userProfileList);
            }
        }

        private bool IsExistUserInList(string userId)
        {
            bool result = false;
            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController item = userProfileList[i];
                if (item != null && item.GetId() == userId)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Incremented for every spawn and not reset by ClearAllUserProfileList, so values keep
        /// growing across rebuilds; CompareAlgorithm uses it to break ties between equal
        /// BaseUpdateTime values.
        /// </summary>
        private int lastSpawnIndex = 0;

        /// <summary>
        /// Stamps the card with the current time and a new spawn index, which the sort uses, and
        /// hooks the speaking, hover and default-snapshot callbacks. The presenter and model-owner
        /// flags come from the current id lists, because the polls only push flags when the lists
        /// change, so a late joiner would otherwise get none.
        /// </summary>
        private UserProfile2DController SpawnUserProfile2D(string userId)
        {
            GameObject playerUi = UnityEngine.Object.Instantiate(userProfilePrefab);
            this.lastSpawnIndex++;

            UserProfile2DController profile = playerUi.GetComponent<UserProfile2DController>();
            profile.BaseUpdateTime = Time.time;
            profile.SpawnIndex = lastSpawnIndex;
            profile.SetId(userId);
            profile.speakingCallback = OnNotifyPlayerSpeakingStatusChange;
            profile.iconHoverCallback = OnUserProfileIconHoverStatusChange;
            profile.userSnapshotLoadDefaultRequestCallback = OnUserSnapshotLoadDefaultRequestCallback;
            profile.InitializeMuteStatue();
            profile.LoadUserInfo();
            profile.SetPresenter(IsExistInPresenterIdsList(userId));
            profile.SetModelOwner(IsExistInModelOwnerIdsList(userId));
            return profile;
        }

        /// <summary>
        /// Parents the card under profileRoot, zeroes its local z and resets its scale to one, so
        /// the card sits flat in the canvas at normal size.
        /// </summary>
        private void UpdatePlayerCardTransformByIndex(GameObject obj, int index)
        {
            RectTransform trans = obj.GetComponent<RectTransform>();
            obj.transform.SetParent(profileRoot.transform);
            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, 0);
            trans.localScale = Vector3.one;
        }

        /// <summary>
        /// Paired with StopListeningVRMeetingEvent in OnDestroy; both run only in non-VR mode.
        /// </summary>
        private void StartListeningVRMeetingEvent()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnMultiplayerPlay3DModelEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnMultiplayerClose3DModelEvent);
            EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
        }

        private void StopListeningVRMeetingEvent()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerPlay3DModelEvent>(OnMultiplayerPlay3DModelEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClose3DModelEvent>(OnMultiplayerClose3DModelEvent); 
            EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnDisconnectedToServer);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
        }

        private void OnDisconnectedToServer(DisconnectedToServerEvent eventArg)
        {
        }

        /// <summary>
        /// The local player entered a room, so every card is rebuilt from the current online users.
        /// </summary>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
        {
            ClearAllUserProfileList();
            AddAllUser();
        }

        private void OnPlayerLeftRoom(PlayerLeftRoomEvent eventArg)
        {
        }

        /// <summary>
        /// Forced so the new card is placed and counted even while an icon is hovered.
        /// </summary>
        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
        {
            this.AddUser(eventArg.userId); 
            UpdateUiListQueue(true);

        }

        /// <summary>
        /// Uses the id from the event's user profile; forced for the same reason as a join.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
        {
            RemoveUser(eventArg.user.Profile.Id);
            UpdateUiListQueue(true);

        }
        /// <summary>
        /// A private talk closes the user list panel and restores the normal spacing it had
        /// narrowed.
        /// </summary>
        private void OnPrivateTalkStartEvent(PrivateTalkStartEvent theEvent)
        {
            if (userListPanel != null && userListPanel.IsUiVisible)
            {
                userListPanel.SetUiVisible(false);
                layoutPanel.spacing = normalSpacing;
            }
        }

        /// <summary>
        /// Re-sorts only for cards that are still children of profileRoot. The call is not forced,
        /// so a speaking change is ignored while an icon is hovered.
        /// </summary>
        private void OnNotifyPlayerSpeakingStatusChange(UserProfile2DController profile)
        {
            if (profile != null && profileRoot != null && profile.transform.IsChildOf(profileRoot.transform))
            {
                UpdateUiListQueue();
            }
        }

        /// <summary>
        /// When the pointer leaves an icon, a non-forced re-sort applies any changes that were
        /// skipped during the hover.
        /// </summary>
        private void OnUserProfileIconHoverStatusChange(bool isHovering)
        {
            isProfileIconHovering = isHovering;

            if (!isHovering)
            {
                UpdateUiListQueue();
            }
        }

        /// <summary>
        /// Picks a default snapshot material by avatar index; an index past the end of the array is
        /// ignored.
        /// </summary>
        private void OnUserSnapshotLoadDefaultRequestCallback(UserProfile2DController profile, int avatarIndex)
        {
            if (profile != null && defaultSnapshotMaterials != null && avatarIndex < defaultSnapshotMaterials.Length)
            {
                profile.SetDefaultSnapshotMaterial(defaultSnapshotMaterials[avatarIndex]);
            }
        }

        /// <summary>
        /// Comparer for List.Sort; a negative result puts userA first. If both are unpinned
        /// (LastPinnedTime 0), the larger BaseUpdateTime comes first, and on a tie the larger
        /// SpawnIndex. If both are pinned, the larger LastPinnedTime comes first. If only one is
        /// pinned, LastPinnedTime is compared ascending, so the unpinned one (0) comes before a
        /// pinned one such as 12.5. Pinned cards therefore gather at the end of the list, which is
        /// where the visible seats are taken from.
        /// </summary>
        private int CompareAlgorithm(UserProfile2DController userA, UserProfile2DController userB)
        {
            int comparison = 0;
            if (userA.LastPinnedTime == 0f && userB.LastPinnedTime == 0f)
            {
                if (userA.BaseUpdateTime == userB.BaseUpdateTime)
                {
                    comparison = -userA.SpawnIndex.CompareTo(userB.SpawnIndex);
                }
                else
                {
                    comparison = -userA.BaseUpdateTime.CompareTo(userB.BaseUpdateTime);
                }
            }
            else if (userA.LastPinnedTime != 0f && userB.LastPinnedTime != 0f)
            {
                comparison = -userA.LastPinnedTime.CompareTo(userB.LastPinnedTime);
            }
            else
            {
                comparison = userA.LastPinnedTime.CompareTo(userB.LastPinnedTime);
            }
            return comparison;
        }

        /// <summary>
        /// Seats are counted backward from the last list element. With 8 cards and a maximum of 6,
        /// indices 7 to 2 get seats 0 to 5 and are shown, and indices 0 and 1 are hidden. With 4
        /// cards, all are shown and only seat 3 (index 0) is flagged close to the left edge.
        /// </summary>
        private void UpdateUiListQueue(bool forceUpdate = false)
        {
            if (this.isProfileIconHovering && !forceUpdate)
            {
                return;
            }
            userProfileList.Sort(( x, y) =>
            {
                return CompareAlgorithm(x, y);
            });
            
            
            // Each card's sibling index is set to its list index, so the on-screen order follows
            // the sorted list.
            int iconHier = userProfileList.Count - 1;
            int seatNumber = 0;
            for (int i = iconHier; i >= 0; i--)
            {
                if (seatNumber < MAX_VISIBLE_COUNT)
                {
                    userProfileList[i].IsCloseLeftEdge = IsCloseLeftEdge(seatNumber, userProfileList.Count);
                    userProfileList[i].SetProfileVisible(true);
                }
                else
                {
                    userProfileList[i].IsCloseLeftEdge = false;
                    userProfileList[i].SetProfileVisible(false);
                }
                userProfileList[i].transform.SetSiblingIndex(i);
                seatNumber++;
            }
            UpdateUserAmountInfo();
            UpdateUserListButton();
        }

        /// <summary>
        /// Creates the badge once, under profileRoot, and makes a click on it open the user list.
        /// With 8 cards and a maximum of 6, it shows 2 and is placed at sibling index 2, just after
        /// the two hidden cards.
        /// </summary>
        private void UpdateUserAmountInfo()
        {
            if (userProfileAmount == null)
            {
                GameObject item = UnityEngine.Object.Instantiate(userProfileAmountPrefab);
                userProfileAmount = item.GetComponent<UserProfile2DAmountController>();
                userProfileAmount.transform.SetParent(profileRoot.transform);
                userProfileAmount.clickCb = OnUserListButtonClick;
                userProfileAmount.transform.localPosition = new Vector3(userProfileAmount.transform.localPosition.x, userProfileAmount.transform.localPosition.y, 0);
                userProfileAmount.GetComponent<RectTransform>().localScale = Vector3.one;
            }

            if (userProfileList.Count > MAX_VISIBLE_COUNT)
            {
                userProfileAmount.SetAmount(userProfileList.Count - MAX_VISIBLE_COUNT);
                userProfileAmount.gameObject.SetActive(true);
                userProfileAmount.transform.SetSiblingIndex(userProfileList.Count - MAX_VISIBLE_COUNT);
            }
            else
            {
                userProfileAmount.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only hides the user list button; nothing here shows it again.
        /// </summary>
        private void UpdateUserListButton()
        {
            if (userListButton != null)
            {
                if (userListButton.activeSelf)
                {
                    userListButton.SetActive(false);
                }
            }
        }

        public void OnUserListButtonHoverEnter()
        {
            isUserListButtonHovering = true;

            if (userListButtonHintText != null)
            {
                userListButtonHintText.gameObject.SetActive(true);
            }
        }

        public void OnUserListButtonHoverExit()
        {
            isUserListButtonHovering = false;

            if (userListButtonHintText != null)
            {
                userListButtonHintText.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Invokes the external callback with the list instance itself, then opens the panel with
        /// the same list and narrows the spacing. The panel keeps receiving updates while it stays
        /// visible.
        /// </summary>
        public void OnUserListButtonClick()
        {
            if (userListButtonClickCb != null)
            {
                userListButtonClickCb(userProfileList);
            }

            if (userListPanel != null)
            {
                userListPanel.SetUiVisible(true);
                userListPanel.SetUserList(userProfileList);
                layoutPanel.spacing = minSpacing;
            }
        }

        /// <summary>
        /// Restarts the padding animation toward a top padding of 250; any running animation is
        /// stopped first so two never fight over the padding.
        /// </summary>
        public void HideIcon()
        {
            if (iconAnimCoroutine != null)
            {
                StopCoroutine(iconAnimCoroutine);
            }
            timer = 0;
            targetTop = 250;
            iconAnimCoroutine = StartCoroutine(IconAnim());
        }

        /// <summary>
        /// Restarts the padding animation toward a top padding of 0, after stopping any running
        /// animation.
        /// </summary>
        public void ShowIcon()
        {
            if (iconAnimCoroutine != null)
            {
                StopCoroutine(iconAnimCoroutine);
            }
            timer = 0;
            targetTop = 0;
            iconAnimCoroutine = StartCoroutine(IconAnim());
        }

        /// <summary>
        /// Each frame lerps from the current padding toward the target with t = timer / 2, so the
        /// motion eases out and ends once timer passes 2 seconds. The int cast truncates each step.
        /// Toggling the layout group off and on makes it apply the new padding.
        /// </summary>
        IEnumerator IconAnim()
        {
            while (timer <= 2)
            {
                yield return null;
                timer += Time.deltaTime;
                layoutPanel.padding.top = (int)Mathf.Lerp(layoutPanel.padding.top, targetTop, timer / 2);
                layoutPanel.enabled = false;
                layoutPanel.enabled = true;
            }
        }

        /// <summary>
        /// A null argument clears the list, but only if it holds ids. A non-null array replaces the
        /// list only when it differs in order or content. The cards are refreshed only when one of
        /// these changes happens.
        /// </summary>
        public void SetCastingPresenterIds(string[] ids)
        {
            if (ids != null)
            {
                if (!currentCastingPresenterIdList.SequenceEqual(ids))
                {
                    currentCastingPresenterIdList.Clear();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        currentCastingPresenterIdList.Add(ids[i]);
                    }
                    this.UpdatePresenterIcons();
                }
            }
            else
            {
                if (currentCastingPresenterIdList.Count > 0)
                {
                    currentCastingPresenterIdList.Clear();
                    this.UpdatePresenterIcons();
                }
            }
        }

        /// <summary>
        /// Sets every card's presenter flag from the current id list, and mirrors each flag to the
        /// panel while it is visible.
        /// </summary>
        private void UpdatePresenterIcons()
        {
            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController profile = userProfileList[i];
                if (profile != null)
                {
                    bool isExistInList = this.IsExistInPresenterIdsList(profile.GetId());
                    profile.SetPresenter(isExistInList);
                    if (userListPanel != null && userListPanel.IsUiVisible)
                    {
                        userListPanel.UpdatePresenters(profile.GetId(), isExistInList);
                    }
                }
            }
        }

        /// <summary>
        /// Same change-only update as SetCastingPresenterIds, applied to model owners.
        /// </summary>
        public void SetModelOwnerIds(string[] ids)
        {
            if (ids != null)
            {
                if (!currentModelOwnerIdList.SequenceEqual(ids))
                {
                    currentModelOwnerIdList.Clear();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        currentModelOwnerIdList.Add(ids[i]);
                    }
                    this.UpdateModelOwnerIcons();
                }
            }
            else
            {
                if (currentModelOwnerIdList.Count > 0)
                {
                    currentModelOwnerIdList.Clear();
                    this.UpdateModelOwnerIcons();
                }
            }
        }

        /// <summary>
        /// Sets every card's model-owner flag from the current id list, and mirrors each flag to
        /// the panel while it is visible.
        /// </summary>
        private void UpdateModelOwnerIcons()
        {
            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController profile = userProfileList[i];
                if (profile != null)
                {
                    bool isExistInList = this.IsExistInModelOwnerIdsList(profile.GetId());
                    profile.SetModelOwner(isExistInList);
                    if (userListPanel != null && userListPanel.IsUiVisible)
                    {
                        userListPanel.UpdateModelOwners(profile.GetId(), isExistInList);
                    }
                }
            }
        }

        private bool IsExistInModelOwnerIdsList(string targetId)
        {
            for (int i = 0; i < currentModelOwnerIdList.Count; i++)
            {
                if (currentModelOwnerIdList[i] == targetId)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsExistInPresenterIdsList(string targetId)
        {
            for (int i = 0; i < currentCastingPresenterIdList.Count; i++)
            {
                if (currentCastingPresenterIdList[i] == targetId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only re-acquires the model device if it was missing; the owner flags change at the next
        /// poll.
        /// </summary>
        private void OnMultiplayerPlay3DModelEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlay3DModelEvent inEvent)
        {
            if (modelViewDevice == null)
            {
                modelViewDevice = UnityEngine.Object.FindObjectOfType<ModelViewingDevice>();
            }
        }

        private void OnMultiplayerClose3DModelEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerClose3DModelEvent inEvent)
        {
            if (modelViewDevice == null)
            {
                modelViewDevice = UnityEngine.Object.FindObjectOfType<ModelViewingDevice>();
            }
        }

        /// <summary>
        /// Every CHECK_MODEL_PERIOD seconds, clears the owner flags when no model exists, and
        /// otherwise applies the device's current owner list.
        /// </summary>
        private void CheckModelIsExist()
        {
            if (modelViewDevice == null)
            {
                return;
            }
            checkModelTimer -= Time.deltaTime;
            if (checkModelTimer <= 0)
            {
                checkModelTimer = CHECK_MODEL_PERIOD;
                if (!modelViewDevice.IsAnyModelExist)
                {
                    this.SetModelOwnerIds(null);
                }
                else
                {
                    this.SetModelOwnerIds(modelViewDevice.ModelOwners);
                }
            }
        }

        /// <summary>
        /// Presenter polling needs the external castingPresenterIdsCb delegate; until it is set,
        /// nothing happens. An empty result is turned into null, so "no presenters" takes the
        /// clearing path in SetCastingPresenterIds.
        /// </summary>
        private void CheckCastingPresenter()
        {
            if (castingPresenterIdsCb == null)
            {
                return;
            }

            checkCastingPresenterTimer -= Time.deltaTime;
            if (checkCastingPresenterTimer <= 0)
            {
                checkCastingPresenterTimer = CHECK_CASTING_PRESENTER_PERIOD;
                string[] presenterIds = castingPresenterIdsCb();
                if (presenterIds == null || presenterIds.Length == 0)
                {
                    this.SetCastingPresenterIds(null);
                }
                else
                {
                    this.SetCastingPresenterIds(presenterIds);
                }
            }
        }

        /// <summary>
        /// Fills the hint text from the localization key; it is called from Awake and again
        /// whenever the language setting changes.
        /// </summary>
        private void OnLanguageChange()
        {
            this.SetText(userListButtonHintText, LanguageManager.Instance.GetTextValue("STRING_Viewer_ListBtn_Hint"));
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                OnLanguageChange();
            }
        }

        /// <summary>
        /// Calls SetUserPinnedMode with the negation of the event's isPinned flag on the matching
        /// card, then re-sorts. The re-sort is not forced, so it is skipped while an icon is
        /// hovered. Finally a visible panel gets the list.
        /// </summary>
        private void OnViewerModeUserPinEvent(ViewerModeUserPinEvent theEvent)
        {
            Debug.Log("[UserProfileScrollViewer::OnViewerModeUserPinEvent]");

            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController profile = userProfileList[i];
                if (profile != null && profile.GetId() == theEvent.userId)
                {
                    profile.SetUserPinnedMode(!theEvent.isPinned);
                    break;
                }
            }

            UpdateUiListQueue();

            if (userListPanel != null && userListPanel.IsUiVisible)
            {
                userListPanel.SetUserList(userProfileList);
            }

        }

        /// <summary>
        /// Replies through a ViewerModeReturnPinStatusEvent. A pinned user is always pinnable so
        /// they can be unpinned; anyone else is pinnable only while fewer than
        /// MAX_PINNED_USER_COUNT cards are pinned.
        /// </summary>
        private void OnViewerModeRetrievePinStatusEvent(ViewerModeRetrievePinStatusEvent theEvent)
        {
            string userId = theEvent.userId;
            
            bool isPinned = IsUserPinned(userId);
            bool isPinnable = !IsLimitPinUser() || isPinned;

            EventBus.TriggerEvent(new ViewerModeReturnPinStatusEvent(userId, isPinned, isPinnable));
        }

        private void OnUserListCloseButtonClickCallback()
        {
            Debug.Log("[UserProfileScrollViewer::OnUserListCloseButtonClickCallback] ");

            if (userListPanel != null)
            {
                userListPanel.SetUiVisible(false);
                layoutPanel.spacing = normalSpacing;
            }
        }

        /// <summary>
        /// A user counts as pinned when their card's LastPinnedTime is above zero; an id with no
        /// card returns false.
        /// </summary>
        private bool IsUserPinned(string userId)
        {
            bool result = false;
            for (int i = 0; i < userProfileList.Count; i++)
            {
                UserProfile2DController profile = userProfileList[i];
                if (profile != null && profile.GetId() == userId)
                {
                    result = profile.LastPinnedTime > 0 ? true : false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts cards with a nonzero LastPinnedTime; 6 or more pinned cards with the default
        /// limit returns true.
        /// </summary>
        private bool IsLimitPinUser()
        {
            bool result = false;
            int count = 0;
            foreach(UserProfile2DController profile in userProfileList)
            {
                if (profile != null && profile.LastPinnedTime != 0)
                {
                    count++;
                }
            }

            if (count >= MAX_PINNED_USER_COUNT)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// True only when fewer cards exist than visible seats and index is the last seat. With 3
        /// cards and 6 seats, seat 2 returns true; with 6 or more cards, no seat does.
        /// </summary>
        private bool IsCloseLeftEdge(int index, int amount)
        {
            bool result = false;
            if (amount > 0 && amount < MAX_VISIBLE_COUNT)
            {
                result = (amount - 1) == index;
            }

            return result;
        }

        /// <summary>
        /// A missing text component is skipped without error.
        /// </summary>
        protected void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value, true);
            }
        }

        /// <summary>
        /// Polled about once per second by CheckCastingPresenter; while it is null, the presenter
        /// flags are never updated from polling.
        /// </summary>
        public ViewerCastingPresenterIds castingPresenterIdsCb;

        /// <summary>
        /// Optional hook called on a user list click, before the panel opens.
        /// </summary>
        public System.Action<List<UserProfile2DController>> userListButtonClickCb;
    }

}
