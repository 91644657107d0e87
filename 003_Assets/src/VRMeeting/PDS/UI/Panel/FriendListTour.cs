/*
 * Runs a paged first-time tour over the friend list, with a mask behind the current page.
 * SetRequiredGameObjects must supply the mask and one page per TipPage value, in enum order,
 * before any page is shown. ShowTour(bool) reads persisted first-time flags to start either the
 * full tour at Introduction or just the detail-view page, or to hide the mask. Each shown page's
 * FriendListTourController gets skip and next callbacks; next advances one enum step until an end
 * page is reached. FinishTour clears the flags and saves them to the server.
 */
using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    public class FriendListTour : MonoBehaviour
    {
        #region Public

        /// <summary>
        /// The declaration order is load-bearing: each value's integer indexes friendListTourPages,
        /// and OnNextDonePress adds 1 to move forward. The six values require exactly six pages.
        /// </summary>
        public enum TipPage
        {
            Introduction,
            Friend_Tab,
            Add_Friend,
            Pending_Request_Tab,
            Chat_Tab,
            Deatil_View,
        }

        public void SetRequiredGameObjects(GameObject[] tourPages, GameObject tourMask)
        {
            friendListTourPages = tourPages;
            friendListTourMask = tourMask;
        }

        /// <summary>
        /// Re-shows the current page, which re-runs SetPageAndButtonCallback on it, and only while
        /// a tour is on screen.
        /// </summary>
        public void LanguageChanged()
        {
            if (showingTour)
            {
                ShowTour(currentPage);
            }
        }

        public void ShowTour(bool hasFriend)
        {
            // Kept for FinishTour, which uses it to decide whether the detail-view flag is
            // cleared.
            this.hasFriend = hasFriend;

            // Without friends and on first launch, the full tour runs. With friends and before the
            // first detail check, only the detail-view page runs. Any other case just hides the
            // mask and leaves showingTour unchanged. Both tour branches clear
            // FirstTimeShowAddingFriendTip in memory, but the change is saved only when FinishTour
            // runs.
            if (!hasFriend && VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeLaunchFriendList)
            {
                // show the whole tour
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeShowAddingFriendTip = false;
                SetGameObjectActive(friendListTourMask, true);
                ShowTour(TipPage.Introduction);
                showingTour = true;
            }
            else if (hasFriend && VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeCheckFriendDetail)
            {
                // show the friend detail tour
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeShowAddingFriendTip = false;
                SetGameObjectActive(friendListTourMask, true);
                ShowTour(TipPage.Deatil_View);
                showingTour = true;
            }
            else
            {
                SetGameObjectActive(friendListTourMask, false);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// friendListTourPages must already be set, since it is enumerated before the check below.
        /// </summary>
        private void ShowTour(TipPage tipPage)
        {
            // inactive all child objects
            foreach (var tourPage in friendListTourPages)
            {
                SetGameObjectActive(tourPage, false);
            }

            // If the page count differs from the enum count, an error is logged and no page is
            // shown. currentPage stays unchanged, while the mask the caller enabled stays up.
            if (friendListTourPages != null && friendListTourPages.Length == Enum.GetNames(typeof(TipPage)).Length)
            {
                currentPage = tipPage;
                SetGameObjectActive(friendListTourPages[(int)currentPage], true);

                // Every page object needs a FriendListTourController, or GetComponent returns null
                // and this call throws.
                friendListTourPages[(int)currentPage].GetComponent<FriendListTourController>().SetPageAndButtonCallback(currentPage, OnSkipPress, OnNextDonePress);
            }
            else
            {
                Debug.LogError("[FriendListTour][ShowTour] Wrong reference of friendListTourPages");
            }
        }

        /// <summary>
        /// FirstTimeLaunchFriendList is cleared on every finish, but the detail flag only when the
        /// user had friends. Example: finishing the full tour without friends leaves
        /// FirstTimeCheckFriendDetail set, so the detail page can still appear later.
        /// </summary>
        private void FinishTour()
        {
            SetGameObjectActive(friendListTourMask, false);
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeLaunchFriendList = false;
            if (hasFriend)
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeCheckFriendDetail = false;
            }
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            // inactive all child objects
            foreach (var tourPage in friendListTourPages)
            {
                SetGameObjectActive(tourPage, false);
            }

            showingTour = false;
        }

        private void OnSkipPress()
        {
            FinishTour();
        }

        /// <summary>
        /// Chat_Tab ends the full tour, so Deatil_View is reached only as a direct start. Example:
        /// Introduction (0) steps through 1, 2 and 3 to Chat_Tab (4), and the next press there
        /// finishes the tour.
        /// </summary>
        private void OnNextDonePress()
        {
            if (currentPage == TipPage.Deatil_View || currentPage == TipPage.Chat_Tab)
            {
                FinishTour();
                return;
            }

            TipPage target = currentPage + 1;
            ShowTour(target);
        }

        private FriendListTour.TipPage currentPage;

        private GameObject friendListTourMask;
        private GameObject[] friendListTourPages;
        private bool showingTour = false;
        private bool hasFriend = false;

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }

        #endregion
    }
}
