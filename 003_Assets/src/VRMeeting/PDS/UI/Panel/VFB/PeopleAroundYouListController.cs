/*
 * Keeps a list of user items for the people in the current room and keeps it in step with players
 * joining and leaving. Enabling the component subscribes to join and leave events, resets the
 * count to zero and calls GeneratePeopleAroundYouList. Profiles delivered to
 * OnGetPeopleAroundYouUsersInfo are turned into items one per frame, each wired to the new-chat or
 * search controller depending on the active page or tab. peopleAroundYouControllerList is the
 * shared record of live items: the builder and join handler add or replace entries by Iri, the
 * leave handler removes one, and disabling destroys them all. After each change, a delayed pass
 * gives visible items their head icon and collider and reverts the rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using PDS;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.SyncUiObj;
using VRMeeting.Altatro.BusinessCommunity;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public partial class
        PeopleAroundYouListController : MonoBehaviour
    {
        /// <summary>
        /// The new-chat and search controllers supply the callbacks handed to each item; the
        /// viewport helper decides which items count as visible.
        /// </summary>
        [SerializeField] private AddressBookNewChatController addressBookNewChatController;
        [SerializeField] private AddressBookSearchChatListController addressBookSearchChatListController;
        [SerializeField] private PeopleAroundYouListView peopleAroundYouListView;
        [SerializeField] private PDSUGUIViewportHelper peopleAroundYouPDSUGUIViewportHelper;
        [SerializeField] private GameObject goUserProfileDialog;
        /// <summary>
        /// Live items in display order. The element type is the base AddressBookUserItemController,
        /// and the AddressBookContactItemController instances created below are stored through it.
        /// </summary>
        private List<AddressBookUserItemController> peopleAroundYouControllerList = new List<AddressBookUserItemController>();

        /// <summary>
        /// Handles kept so the running coroutines can be stopped from OnDisable or restarted.
        /// </summary>
        private IEnumerator generatePropleAroundYouListCoroutine = null;
        private IEnumerator determineVisibleItemCoroutine = null;

        /// <summary>
        /// The yield comes before each item, so the first item appears on the frame after the
        /// coroutine starts, and 20 users take about 20 frames. Which callbacks an item gets
        /// depends on the page or tab checked at the moment that item is created.
        /// </summary>
        private IEnumerator DoGeneratePeopleAroundYouCoroutine(List<IBusinessUser> peoples)
        {
            for (int i = 0; i < peoples.Count; i++)
            {
                // 避免一次太多item造成卡頓
                yield return null;
                GameObject go = peopleAroundYouListView.AddPeopleAroundYouItem(peoples[i]);
                if (go != null)
                {
                    go.name = peoples[i].Name; // for debug

                    if (PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChat))
                    {
                        AddressBookContactItemController itemController = go.GetComponent<AddressBookContactItemController>();
                        if (itemController != null)
                        {
                            itemController.selectedCallback = addressBookNewChatController.OnUserSelected;
                            itemController.SetUser(peoples[i]);
                            // A tracked item with the same Iri is destroyed and its slot reused,
                            // so a user delivered twice keeps a single entry at the earlier
                            // position; a new user is appended.
                            bool hasFound = false;
                            for (int j = 0; j < peopleAroundYouControllerList.Count; j++)
                            {
                                if (peopleAroundYouControllerList[j].GetUserIri() == peoples[i].Iri)
                                {
                                    hasFound = true;
                                    Destroy(peopleAroundYouControllerList[j].gameObject);
                                    peopleAroundYouControllerList[j] = itemController;
                                }
                            }


                            if (!hasFound)
                            {
                                peopleAroundYouControllerList.Add(itemController);
                            }
                        }
                    }
                    else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Search))
                    {
                        // Search tab: items get both the user and the chat selection callbacks
                        // from the search list controller, and replacement by Iri works as in the
                        // new-chat branch.
                        AddressBookContactItemController itemController = go.GetComponent<AddressBookContactItemController>();
                        if (itemController != null)
                        {
                            itemController.selectedCallback = addressBookSearchChatListController.OnUserSelected;
                            itemController.chatSelectedCallback = addressBookSearchChatListController.OnChatSelected;
                            itemController.SetUser(peoples[i]);
                            bool hasFound = false;
                            for (int j = 0; j < peopleAroundYouControllerList.Count; j++)
                            {
                                if (peopleAroundYouControllerList[j].GetUserIri() == peoples[i].Iri)
                                {
                                    hasFound = true;
                                    Destroy(peopleAroundYouControllerList[j].gameObject);
                                    peopleAroundYouControllerList[j] = itemController;
                                }
                            }


                            if (!hasFound)
                            {
                                peopleAroundYouControllerList.Add(itemController);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[PeopleAroundYouListController][DoGeneratePeopleAroundYouCoroutine] not support this page");
                    }
                }
            }

            // Runs once after the last item, so the icons and the count reflect the complete list
            // rather than each intermediate step.
            DetermineItemsShouldShowIcon(1.0f);
            peopleAroundYouListView.RefreshPeopleAroundYouCount(peopleAroundYouControllerList.Count);
        }

        /// <summary>
        /// The count is reset to 0 first, so the label and the empty-state icon show until items
        /// arrive.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            peopleAroundYouListView.RefreshPeopleAroundYouCount(0);
            GeneratePeopleAroundYouList();
        }

        /// <summary>
        /// Unsubscribes before tearing down, so no join or leave event reaches a cleared list. Both
        /// coroutines are stopped and their handles nulled before the items are destroyed, so
        /// neither touches the list afterwards and the next OnEnable starts clean.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            if (generatePropleAroundYouListCoroutine != null)
            {
                StopCoroutine(generatePropleAroundYouListCoroutine);
                generatePropleAroundYouListCoroutine = null;
            }

            StopDetermineShouldShowIconCoroutine();
            ClearPeopleAroundYou();
        }

        private void StopDetermineShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// Cancels any pending visibility pass before starting a new one, so at most one pass waits
        /// at a time.
        /// </summary>
        public void DetermineItemsShouldShowIcon(float value)
        {
            StopDetermineShouldShowIconCoroutine();
            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine();
            StartCoroutine(determineVisibleItemCoroutine);
        }

        /// <summary>
        /// Values outside 0..1, such as 1.05, are ignored. Each accepted call restarts the 0.4 s
        /// wait, so a continuous scroll runs the pass once, 0.4 s after the last in-range change.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            if (value > 1.0 || value < 0)
            {
                return;
            }

            DetermineItemsShouldShowIcon(value);
        }

        /// <summary>
        /// After the 0.4 s wait, each item with a RectTransform is checked against the viewport.
        /// Visible items get the head icon and an enabled collider; the others fall back to the
        /// default icon with the collider off, so off-screen items cannot be hit through it.
        /// </summary>
        private IEnumerator DetermineRowsShouldShowIconCoroutine()
        {
            yield return new WaitForSeconds(0.4f);

            for (int i = 0; i < peopleAroundYouControllerList.Count; i++)
            {
                RectTransform itemRectTransform = peopleAroundYouControllerList[i].GetComponent<RectTransform>();
                if (itemRectTransform == null)
                {
                    continue;
                }

                if (peopleAroundYouPDSUGUIViewportHelper.IsItemVisible(itemRectTransform))
                {
                    peopleAroundYouControllerList[i].DisplayHeadIcon();
                    peopleAroundYouControllerList[i].EnableCollider(true);
                }
                else
                {
                    peopleAroundYouControllerList[i].DisplayDefaultHeadIcon();
                    peopleAroundYouControllerList[i].EnableCollider(false);
                }
            }
        }

        /// <summary>
        /// Maps each item's Iri through VRMeetingVFBCommunityManager to an account id and compares
        /// it with the leaving user's Profile.Id. Only the first match is removed, and returning
        /// right after RemoveAt avoids walking the shifted indices. Later items move up, hence the
        /// count refresh and new visibility pass. The log line uses null-conditional access, so it
        /// runs even when the event or user is null.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            Debug.Log("[AddressBookSearchChatListController][OnOtherPlayerLeftRoom] " + theEvent?.user?.Profile?.Id + " left room");
            if (theEvent != null && theEvent.user != null)
            {
                for (int i = 0; i < peopleAroundYouControllerList.Count; i++)
                {
                    if (VRMeetingVFBCommunityManager.instance.GetBRARIBEXAccountByIri(peopleAroundYouControllerList[i].GetUserIri()) == theEvent.user.Profile.Id)
                    {
                        Destroy(peopleAroundYouControllerList[i].gameObject);
                        peopleAroundYouControllerList.RemoveAt(i);
                        peopleAroundYouListView.RefreshPeopleAroundYouCount(peopleAroundYouControllerList.Count);
                        DetermineItemsShouldShowIcon(1f);
                        return;
                    }
                }
            }
            else
            {
                Debug.LogError("[AddressBookSearchChatListController][OnOtherPlayerLeftRoom] theEvent or theEvent.user is null");
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame in Unity, but the list is emptied
        /// immediately, so nothing tracks the dying objects.
        /// </summary>
        private void ClearPeopleAroundYou()
        {
            foreach (AddressBookUserItemController item in peopleAroundYouControllerList)
            {
                Destroy(item.gameObject);
            }

            peopleAroundYouControllerList.Clear();
        }

        /// <summary>
        /// Failure callbacks only log errorResponse.Msg; the list keeps whatever it already had.
        /// </summary>
        private static void OnGetPeopleAroundYouUsersInfoError(ErrorResponse errorResponse)
        {
            Debug.LogError("[AddressBookSearchChatListController][GeneratePeopleAroundYouList] GetUsersInfoListWithAvatarIconUrl error: " + errorResponse.Msg);
        }

        /// <summary>
        /// Success callback for the initial fetch; a null or empty result only logs, leaving the
        /// list empty. ToList forces the Cast&lt;IBusinessUser&gt; over every profile before the
        /// coroutine starts. The handle is stored so OnDisable can stop the build.
        /// </summary>
        private void OnGetPeopleAroundYouUsersInfo(List<UserProfile> userProfiles)
        {
            if (userProfiles != null && userProfiles.Count > 0)
            {
                Debug.Log(string.Format("[AddressBookSearchChatListController][GeneratePeopleAroundYouList] GetUsersInfoListWithAvatarIconUrl count: {0}", userProfiles.Count));
                generatePropleAroundYouListCoroutine = DoGeneratePeopleAroundYouCoroutine(userProfiles.Cast<IBusinessUser>().ToList());
                StartCoroutine(generatePropleAroundYouListCoroutine);
            }
            else
            {
                Debug.LogError("[AddressBookSearchChatListController][GeneratePeopleAroundYouList] GetUsersInfoListWithAvatarIconUrl count is 0");
            }
        }

        private static void OnGetJoinedPlayerUsersInfoError(ErrorResponse errorResponse)
        {
            Debug.LogError("[AddressBookSearchChatListController][OnOtherPlayerJoinedRoom] GetUsersInfoListWithAvatarIconUrl error: " + errorResponse.Msg);
        }

        /// <summary>
        /// Join callback: only users[0] becomes an item, and any further profiles in the result are
        /// ignored. A new user is inserted at index 0 and made first sibling, so the newest joiner
        /// sits at the top and the list order matches the on-screen order. An existing Iri is
        /// replaced in place, as in the build coroutine.
        /// </summary>
        private void OnGetJoinedPlayerUsersInfo(List<UserProfile> userProfiles)
        {
            if (userProfiles != null && userProfiles.Count > 0)
            {
                Debug.Log(string.Format("[AddressBookSearchChatListController][OnOtherPlayerJoinedRoom] GetUsersInfoListWithAvatarIconUrl count: {0}", userProfiles.Count));
                List<IBusinessUser> users = userProfiles.Cast<IBusinessUser>().ToList();
                GameObject go = peopleAroundYouListView.AddPeopleAroundYouItem(users[0]);
                if (go != null)
                {
                    go.name = users[0].Name;

                    if (PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatNewChat))
                    {
                        AddressBookContactItemController itemController = go.GetComponent<AddressBookContactItemController>();
                        if (itemController != null)
                        {
                            itemController.selectedCallback = addressBookNewChatController.OnUserSelected;
                            itemController.SetUser(users[0]);
                            bool hasFound = false;
                            for (int j = 0; j < peopleAroundYouControllerList.Count; j++)
                            {
                                if (peopleAroundYouControllerList[j].GetUserIri() == users[0].Iri)
                                {
                                    hasFound = true;
                                    Destroy(peopleAroundYouControllerList[j].gameObject);
                                    peopleAroundYouControllerList[j] = itemController;
                                }
                            }

                            if (!hasFound)
                            {
                                peopleAroundYouControllerList.Insert(0, itemController);
                                itemController.transform.SetAsFirstSibling();
                            }
                        }
                    }
                    else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Search))
                    {
                        AddressBookContactItemController itemController = go.GetComponent<AddressBookContactItemController>();
                        if (itemController != null)
                        {
                            itemController.selectedCallback = addressBookSearchChatListController.OnUserSelected;
                            itemController.chatSelectedCallback = addressBookSearchChatListController.OnChatSelected;
                            itemController.SetUser(users[0]);
                            bool hasFound = false;
                            for (int j = 0; j < peopleAroundYouControllerList.Count; j++)
                            {
                                if (peopleAroundYouControllerList[j].GetUserIri() == users[0].Iri)
                                {
                                    hasFound = true;
                                    Destroy(peopleAroundYouControllerList[j].gameObject);
                                    peopleAroundYouControllerList[j] = itemController;
                                }
                            }

                            if (!hasFound)
                            {
                                peopleAroundYouControllerList.Insert(0, itemController);
                                itemController.transform.SetAsFirstSibling();
                            }
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[PeopleAroundYouListController][OnOtherPlayerJoinedRoom] not support this page");
                    }
                }

                // Runs whenever the lookup returned profiles, even if no item was added above, so
                // icons and count are recomputed after each successful join lookup.
                DetermineItemsShouldShowIcon(1f);
                peopleAroundYouListView.RefreshPeopleAroundYouCount(peopleAroundYouControllerList.Count);
            }
            else
            {
                Debug.LogError("[AddressBookSearchChatListController][OnOtherPlayerJoinedRoom] GetUsersInfoListWithAvatarIconUrl count is 0");
            }
        }
    }
}
