/*
 * Shows the friends of a chosen user in the address book detail area, with a mutual-friend count
 * on each row. SetTargetFriend stores the user and calls GetUserFriends. GetUserFriends clears the
 * content view, asks the address book data manager for that user's friends and sets the title from
 * the first result. It then passes that result's data to GetUserFriendMutuals, which fetches
 * mutual totals for those friends. Each friend row is added with the total at its position, in its
 * own coroutine one frame later. GetUserFriendFriends is another path: it first builds plain rows,
 * then sets counts on them by index from a second request.
 */
using FriendGraph;
using FriendGraph.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using VRMeeting.AddressBook;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookDetailAreaFriendFriendsListController : MonoBehaviour
    {

        [SerializeField]
        private AddressBookContactListController addressBookContactListController;

        [SerializeField]
        private GameObject addFriendFriendItemObject;

        [SerializeField]
        private AddressBookDetailAreaView addressBookDetailAreaView;

        /// <summary>
        /// Called by OnBackButtonPress with the user currently shown; ResetData and ClearCallbacks
        /// set it to null.
        /// </summary>
        public Action<FriendGraph.IUserRelationship> backCallback;

        /// <summary>
        /// Read only by WaitRetrievingFriendList, which keeps waiting while it is true.
        /// </summary>
        private bool bIsRetrievedFriendList = false;

        private FriendGraph.IUserRelationship currentUser;

        private IEnumerator generateFriendListCoroutine;

        /// <summary>
        /// Reapplies the view's language text each time the object is enabled.
        /// </summary>
        public void OnEnable()
        {
            ChangeFriendFriendsListViewLanguage();
        }

        public void ChangeFriendFriendsListViewLanguage()
        {
            addressBookDetailAreaView.ChangeDetailAreaFriendFriendsViewLanguage();
        }

        public void ClearCallbacks() { backCallback = null; }

        public void ResetData()
        {
            ClearCallbacks();
            // An empty name with a count of zero resets the title.
            addressBookDetailAreaView.SetFriendListTitle("", 0);
        }

        public void OnBackButtonPress()
        {
            backCallback?.Invoke(currentUser);
        }

        public void SetTargetFriend(FriendGraph.IUserRelationship user)
        {
            this.currentUser = user;
            // Passes ContactList as the tab, though GetUserFriends uses ContactList in its own
            // calls whatever tab it receives.
            GetUserFriends(PDSPanelAddressBookController.ActiveTab.ContactList , user);
        }

        private void OnGenerateFriendListCompleted()
        {
            Debug.Log(string.Format("[AddressBookContactListController][OnGenerateFriendListCompleted] current at {0}", PDSPanelAddressBookController.CurrentActiveTab));
        }

        public void GetUserFriends(PDSPanelAddressBookController.ActiveTab tab, FriendGraph.IUserRelationship user)
        {
            // Old rows are cleared first so that rows from the previous user do not mix with the
            // new ones.
            CleanFriendFriendContentView();

            void OnFailed(ErrorResponse error)
            {
                Debug.LogError("[AddressBookDetailAreaFriendFriendsListController::GetUserFriends] OnFailed error=" + error.Msg);
            };

            // The request is made for this single user only.
            List<string> iris = new List<string>();
            iris.Add(user.Iri);

            Debug.Log( string.Format("[AddressBookDetailAreaFriendFriendsListController::GetUserFriends]  RetrieveFriendFriendsList ++  Count={0}", iris.Count) );
            // The current Unix time in milliseconds goes with the request. Only the first entry of
            // the result is read, matching the single IRI sent. Its Data count becomes the title
            // count, and its Data is the friend list passed on for mutual counts.
            VRMeetingAddressBookDataManager.instance.RetrieveFriendFriendsList(0, 10, true, iris, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), (List<UserFriendInfos> userFriends) => {
                Debug.Log(string.Format("[AddressBookDetailAreaFriendFriendsListController::GetUserFriends]  RetrieveFriendFriendsList -- userFriends.Count={0}", userFriends.Count));
                addressBookDetailAreaView.SetFriendListTitle(user.Name, userFriends[0].Data.Count);
                this.GetUserFriendMutuals(PDSPanelAddressBookController.ActiveTab.ContactList, userFriends[0].Data);
            }, OnFailed);

        }

        public void GetUserFriendFriends(PDSPanelAddressBookController.ActiveTab tab, List<FriendGraph.IUserRelationship> userFriends)
        {
            // Row generation starts before the request, and rows then appear one per frame while
            // the request runs.
            GenerateFriendFriendList(PDSPanelAddressBookController.ActiveTab.ContactList, userFriends, OnGenerateFriendListCompleted);

            void OnFailed(ErrorResponse error)
            {
                Debug.LogError("[AddressBookDetailAreaFriendFriendsListController::GenerateFriendFriendList] OnFailed error=" + error.Msg);
            };

            List<string> iris = new List<string>();
            foreach (var aFriend in userFriends)
            {
                iris.Add(aFriend.Iri);
            }

            Debug.Log(string.Format("[AddressBookDetailAreaFriendFriendsListController::GenerateFriendFriendList]  RetrieveFriendFriendsList ++  iris.Count={0}", iris.Count));
            VRMeetingAddressBookDataManager.instance.RetrieveFriendFriendsList(0, 10, true, iris, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), (List<UserFriendInfos> userFriendInfosList) => {

                int aUserFriendInfosIdx = 0;
                Debug.Log(string.Format("[AddressBookDetailAreaFriendFriendsListController::GenerateFriendFriendList] userFriends={0}  Count={1}", userFriendInfosList, userFriendInfosList.Count));
                // The position in the returned list is used as the row index. A response with
                // three entries targets rows 0, 1 and 2.
                foreach (var aUserFriendInfos in userFriendInfosList)
                {
                    int mutualCount = 0;

                    foreach (var aFriend in aUserFriendInfos.Data)
                    {
                        // Only friends whose status is exactly the string FRIEND count toward the
                        // mutual total.
                        if (aFriend.Status.Equals("FRIEND"))
                        {
                            mutualCount++;
                        }
                    }

                    // A count of zero leaves the row's mutual count untouched.
                    if (mutualCount > 0)
                    {
                        addressBookDetailAreaView.SetFriendMutualCount(aUserFriendInfosIdx, mutualCount);
                    }
                    aUserFriendInfosIdx++;
                    Debug.Log(string.Format("[AddressBookDetailAreaFriendFriendsListController::GenerateFriendFriendList]  RetrieveFriendFriendsList  aUserFriendInfosIdx={0}  mutualCount={1}   totalCount={2}", aUserFriendInfosIdx, mutualCount, aUserFriendInfos.Data.Count));
                }

                Debug.Log(string.Format("[AddressBookDetailAreaFriendFriendsListController::GenerateFriendFriendList]  RetrieveFriendFriendsList --  userFriends.Count={0}", userFriendInfosList.Count));
            }, OnFailed);
        }

        /// <summary>
        /// Static, so the last list passed to GetUserFriendMutuals is shared by every instance of
        /// this controller.
        /// </summary>
        private static List<FriendGraph.IUserRelationship> sUserFriends;

        public void GetUserFriendMutuals(PDSPanelAddressBookController.ActiveTab tab, List<FriendGraph.IUserRelationship> userFriends)
        {
            sUserFriends = userFriends;

            List<string> iris = new List<string>();
            foreach (var aFriend in userFriends)
            {
                iris.Add(aFriend.Iri);
            }

            VRMeetingAddressBookDataManager.instance.RetrieveFriendMutualFriendsWithHeadIconUrl(iris, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), (List<UserFriendInfos> mutuallist) => {
                Debug.Log( string.Format("[AddressBookDetailAreaFriendFriendsListController][GetUserFriendMutuals][OnGetMutualCompleted] mutuallist.Count={0}", mutuallist.Count));

                List<int> mutualCounts = new List<int>();
                foreach (var aMutualList in mutuallist)
                {
                    // Totals are taken in response order, so mutualCounts[i] is later paired with
                    // userFriends[i].
                    mutualCounts.Add(aMutualList.Total);
                }

                int aUserIdx = 0;
                foreach (var aFriend in userFriends)
                {
                    // Each friend gets its own coroutine. The field is overwritten on every pass,
                    // so it holds only the coroutine started last.
                    this.generateAUserFriendMutualItemCoroutine = this.DoGenerateAUserFriendMutualItemCoroutine(aFriend, mutualCounts[aUserIdx], null);
                    aUserIdx++;
                    StartCoroutine(this.generateAUserFriendMutualItemCoroutine);
                }

            }, (response) => { 
                Debug.LogError("[AddressBookDetailAreaFriendFriendsListController][GetUserFriendMutuals][OnGetMutualFailed]  Msg=" + response.Msg);
            });
        }
        private IEnumerator generateAUserFriendMutualItemCoroutine;
        /// <summary>
        /// Waits one frame before adding the row with its mutual count.
        /// </summary>
        private IEnumerator DoGenerateAUserFriendMutualItemCoroutine(FriendGraph.IUserRelationship aFriend, int mutualCount,  Action completedCallback)
        {
            yield return null;
            addressBookDetailAreaView.AddFriendItem(aFriend, mutualCount);
            completedCallback?.Invoke();
        }

        /// <summary>
        /// Starts a wait that calls this same method again when the wait ends.
        /// </summary>
        private void UpdateFriendListUI()
        {
            Debug.Log("[AddressBookDetailAreaFriendFriendsListController][UpdateFriendListUI] Wait for retrieving friend list.");
            StartCoroutine(WaitRetrievingFriendList(UpdateFriendListUI));
        }

        /// <summary>
        /// Yields one frame at a time while the flag is true, then invokes the callback.
        /// </summary>
        private IEnumerator WaitRetrievingFriendList(Action callback)
        {
            while (bIsRetrievedFriendList)
            {
                yield return null;
            }
            callback?.Invoke();
        }


        public void CleanFriendFriendContentView()
        {
            addressBookDetailAreaView.CleanFriendFriendContentView();
        }

        /// <summary>
        /// Stops any earlier build so that two builds do not add rows to the view at the same time.
        /// </summary>
        public void GenerateFriendFriendList(PDSPanelAddressBookController.ActiveTab tab, List<FriendGraph.IUserRelationship> friends, Action completedCallback)
        {
            if (generateFriendListCoroutine != null)
            {
                StopCoroutine(generateFriendListCoroutine);
            }
            this.generateFriendListCoroutine = DoGenerateFriendListCoroutine(friends, completedCallback);
            StartCoroutine(this.generateFriendListCoroutine);
        }

        /// <summary>
        /// Yields before each row, so n friends take n frames to appear. The callback runs after
        /// the last row is added.
        /// </summary>
        private IEnumerator DoGenerateFriendListCoroutine(List<FriendGraph.IUserRelationship> friends, Action completedCallback)
        {
            foreach (var aFriend in friends)
            {
                yield return null;
                addressBookDetailAreaView.AddFriendItem(aFriend);
            }
            completedCallback?.Invoke();
        }
    }
}
