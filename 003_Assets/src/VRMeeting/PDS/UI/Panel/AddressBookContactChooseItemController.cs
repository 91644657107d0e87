/*
 * Drives one contact row in an address-book chooser list. It fills the row's view from a user
 * relationship, highlights a search keyword inside the shown names, maps online-status strings to
 * view states and records whether the row is chosen. A delayed coroutine asks the address-book
 * data manager for this one user's online status and location, and a stored reference keeps a
 * second request from starting while one is pending. On the pending-request tab, hover events on
 * the row and on its buttons set two shared flags, and a delayed DisableButtons hides the buttons
 * only when neither flag is set. Selection and hover-in are reported outward through two public
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.AddressBook;
using FriendshipStatus = FriendGraph.FriendshipStatus;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookContactChooseItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Toggled by EnableCollider, which checks it for null, so leaving it unassigned only makes
        /// that method do nothing.
        /// </summary>
        [SerializeField]
        private Collider contactItemCollider;

        /// <summary>
        /// Called by OnUserPressed with the currently stored relationship.
        /// </summary>
        public Action<FriendGraph.IUserRelationship> selectedCallback;
        /// <summary>
        /// Called only from OnFirstHandHoverEnter, so it fires only on the pending-request tab.
        /// </summary>
        public Action<FriendGraph.IUserRelationship> hoverInCallback;
        /// <summary>
        /// DisableButtons reads this flag and its sibling below, and hides the buttons only when
        /// both are false.
        /// </summary>
        private bool isHoverOnButton = false;
        private bool isHoverOnUserItem = false;

        /// <summary>
        /// Non-null while a refresh is waiting or in flight, which makes
        /// RefreshUserOnlineAndLocation ignore new calls. The success and failure callbacks clear
        /// it, and so does OnEnable.
        /// </summary>
        private IEnumerator refreshUserOnlineAndLocationCoroutine = null;
        /// <summary>
        /// Overwritten by every accepted call to RefreshUserOnlineAndLocation before the coroutine
        /// starts.
        /// </summary>
        private float refreshUserOnlineAndLocationDelaySeconds = 3;

        /// <summary>
        /// Starts true so the first DisplayHeadIcon call loads the real icon. DisplayHeadIcon and
        /// DisplayDefaultHeadIcon each touch the view only when this flag changes.
        /// </summary>
        private bool isDefaultHeadIcon = true;
        /// <summary>
        /// Written only by ShowSelectedBackground and read by isUserChosen.
        /// </summary>
        private bool isChosen = false;

        private void OnEnable()
        {
            // A refresh cut off while the object was inactive never reaches the callbacks that
            // clear this field. Without this reset, RefreshUserOnlineAndLocation would never start
            // a request again.
            refreshUserOnlineAndLocationCoroutine = null;
            ((AddressBookContactItemView)addressBookUserItemView).ChangeLanguage();
        }

        private void OnDisable()
        {
            // The hover flags are reset so stale hover state cannot keep the buttons up after
            // re-enabling. Any queued DisableButtons call is cancelled, and the buttons are hidden
            // directly.
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            ((AddressBookContactItemView)addressBookUserItemView).DisplayButtons(false);
            CancelInvoke("DisableButtons");
        }

        private IEnumerator RefreshUserOnlineAndLocationCoroutine()
        {
            // Waits for the delay chosen by the caller that started this coroutine.
            yield return new WaitForSeconds(refreshUserOnlineAndLocationDelaySeconds);
            // Asks about exactly one user and passes the current Unix time in milliseconds as the
            // request time.
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(
                new FriendGraph.IUser[] { userRelationship },
                "vvh",
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                delegate (List<UserOnLineLocationInfo> infos, long reqTime)
                {
                    // Because one user was requested, only a one-entry result is applied. A null
                    // or differently sized list is logged and leaves the view unchanged.
                    if (infos != null && infos.Count == 1)
                    {
                        UserOnLineLocationInfo info = infos[0];
                        // Only the exact string "online" shows online here. Every other value,
                        // busy and idle included, shows offline, unlike the six-way mapping in
                        // SetUser.
                        if (!string.IsNullOrEmpty(info.OnlineStatus) && info.OnlineStatus.Equals("online"))
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
                        }
                        else
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                        }
                        ((AddressBookContactItemView)addressBookUserItemView).SetLocationInfo(info.OnlineLocation);
                    }
                    else
                    {
                        Debug.LogError("[AddressBookContactChooseItemController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                    }
                    // Clearing the field in both the success and the failure path lets the next
                    // RefreshUserOnlineAndLocation call start a new request.
                    refreshUserOnlineAndLocationCoroutine = null;
                },
                delegate (FriendGraph.FriendGraphSession session, long requestTime, FriendGraph.ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookContactChooseItemController][RefreshUserOnlineAndLocationCoroutine][OnFailed] " + errorResponse.Msg);
                    refreshUserOnlineAndLocationCoroutine = null;
                });
        }

        /// <summary>
        /// Calls made while a refresh is pending are dropped together with their delay. For
        /// example, Refresh(3) followed one second later by Refresh(0) still sends the request
        /// three seconds after the first call.
        /// </summary>
        public void RefreshUserOnlineAndLocation(float delaySeconds)
        {
            if (refreshUserOnlineAndLocationCoroutine == null)
            {
                refreshUserOnlineAndLocationDelaySeconds = delaySeconds;
                refreshUserOnlineAndLocationCoroutine = RefreshUserOnlineAndLocationCoroutine();
                StartCoroutine(refreshUserOnlineAndLocationCoroutine);
            }
        }

        /// <summary>
        /// Wraps the first case-insensitive match of the keyword in a rich-text mark tag and keeps
        /// the matched text in its original case. For example, name "Alice Smith" with keyword
        /// "smi" matches at index 6. Removing three characters gives "Alice th", and inserting the
        /// tagged "Smi" at index 6 gives "Alice &lt;mark=...&gt;Smi&lt;/mark&gt;th". When either
        /// input is empty or there is no match, the name is returned unchanged.
        /// </summary>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            if (string.IsNullOrEmpty(name) == false && string.IsNullOrEmpty(searchKeyword) == false
                && name.Length >= searchKeyword.Length
                && name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
            {
                int startIndex = name.ToLower().IndexOf(searchKeyword.ToLower());
                string removeText = name.Remove(startIndex, searchKeyword.Length);
                string highlightText = name.Substring(startIndex, searchKeyword.Length);
                string addTagText = string.Format("<mark=#FAAF3F6A>{0}</mark>", highlightText);
                return removeText.Insert(startIndex, addTagText);
            }
            return name;
        }

        /// <summary>
        /// A null relationship is logged and returns early, so the row keeps whatever it showed
        /// before. Otherwise the method stores the relationship, then updates names, status,
        /// location and the relationship icon, and can also load the head icon.
        /// </summary>
        public void SetUser(FriendGraph.IUserRelationship userRelationship, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null)
        {
            if (userRelationship == null)
            {
                Debug.LogError("[AddressBookContactChooseItemController][SetUser] userRelationship is null.");
                return;
            }

            // Update name
            Debug.Log("[AddressBookContactChooseItemController][SetUser] " + SyncStringUtils.GetHideString(userRelationship.Name));
            // Stored before the view updates below because they read this field. OnUserPressed,
            // the hover handlers and DisplayHeadIcon read it later as well.
            this.userRelationship = userRelationship;
            // The display name falls back to Name only when NickName is exactly the empty string.
            // Both the display name and the preferred name receive the keyword highlight.
            if (showName)
            {
                ((AddressBookContactItemView)addressBookUserItemView).EnableName();
                ((AddressBookContactItemView)addressBookUserItemView).SetDisplayName(GenerateHighlightText(this.userRelationship.NickName == "" ? this.userRelationship.Name : this.userRelationship.NickName, searchKeyword));
                ((AddressBookContactItemView)addressBookUserItemView).SetPreferredName(GenerateHighlightText(this.userRelationship.PreferredUsername, searchKeyword));
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).DisableName();
            }

            // Update online status
            if (userRelationship.OnlineStatus != null)
            {
                // Each of the six known strings selects its own view state. Any other string, and
                // a null status in the else branch, shows offline with a warning.
                switch (userRelationship.OnlineStatus)
                {
                    case ("offline"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                            break;
                        }
                    case ("online"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
                            break;
                        }
                    case ("busy"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusBusy();
                            break;
                        }
                    case ("idle"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusIdle();
                            break;
                        }
                    case ("be-right-back"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusBeRightBack();
                            break;
                        }
                    case ("do-not-disturb"):
                        {
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusDoNotDistrub();
                            break;
                        }
                    default:
                        {
                            Debug.LogWarning("[AddressBookContactChooseItemController][SetUser] unknown OnlineStatus == " + userRelationship.OnlineStatus);
                            ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                            break;
                        }
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookContactChooseItemController][SetUser] user.OnlineStatus == null from BE");
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
            }

            // Update location 
            ((AddressBookContactItemView)addressBookUserItemView).SetLocationInfo(userRelationship.OnlineLocation);

            // Update relationship
            if (userRelationship.Status != null)
            {
                // With a known status, the friend icon is shown only for Friend. With a null
                // status, the data manager is asked by preferred username instead.
                ShowFriendIconOrAddFriendButton(userRelationship.Status.Equals(FriendshipStatus.Friend));
            }
            else
            {
                Debug.LogWarning(this.userRelationship.Name + " userRelationship.Status is null");
                ShowFriendIconOrAddFriendButton(VRMeetingAddressBookDataManager.instance.IsUserMyFriend(userRelationship.PreferredUsername));
            }

            // The URL checks below only log. When downloadHeadIconImmediately is false, the icon
            // is left for a later DisplayHeadIcon call.
            if (string.IsNullOrEmpty(this.userRelationship.HeadIconDataUrl))
                Debug.LogError("[AddressBookContactChooseItemController][SetUser] Head icon url of " + SyncStringUtils.GetHideString(this.userRelationship.Name) + " is empty.");
            else
            {
                try
                {
                    // Diagnostic only: the segment at index 4 is logged as the avatar id when the
                    // split yields more than five pieces. The catch keeps a parse failure from
                    // stopping SetUser before the head-icon step.
                    string[] tokens = this.userRelationship.HeadIconDataUrl.Split(separator: "/");
                    if (tokens.Length > 5)
                        Debug.Log("[AddressBookContactChooseItemController][SetUser] Head icon avatar id of " + SyncStringUtils.GetHideString(this.userRelationship.Name) + " is " + tokens[4]);
                    else
                        Debug.Log("[AddressBookContactChooseItemController][SetUser] Can not dump head icon url");
                }
                catch (Exception e)
                {
                    Debug.LogError("[AddressBookContactChooseItemController][SetUser] Failed to parse head icon url. ex: " + e.Message);
                }
            }

            // Update head icon
            if (downloadHeadIconImmediately)
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIcon(this.userRelationship.HeadIconDataUrl);
        }

        /// <summary>
        /// Switches the background and the selected icon together and records the state that
        /// isUserChosen reports.
        /// </summary>
        public void ShowSelectedBackground(bool show)
        {
            ((AddressBookContactItemView)addressBookUserItemView).ShowSelectedBackground(show);
            ((AddressBookContactItemView)addressBookUserItemView).SetContactSelectedIcon(show);
            isChosen = show;
        }

        public bool isUserChosen() {
            return this.isChosen;
        }

        /// <summary>
        /// The relationship icon is always set. The mutual-friends view and the plus button change
        /// only on the Search tab while the add-friend UI is showing; there, the plus button is
        /// shown only for non-friends.
        /// </summary>
        private void ShowFriendIconOrAddFriendButton(bool friend)
        {
            if (friend)
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Friend);
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
            }
            if (PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.Search && PDSPanelAddressBookController.showingAddFriendUI)
            {
                ((AddressBookContactItemView)addressBookUserItemView).ShowMutualFriends(false);
                if (friend)
                {
                    ((AddressBookContactItemView)addressBookUserItemView).ShowPlusButton(false);
                }
                else
                {
                    ((AddressBookContactItemView)addressBookUserItemView).ShowPlusButton(true);
                }
            }
        }

        /// <summary>
        /// Any status other than ReceiveRequest resets both hover flags, cancels a queued hide and
        /// hides the buttons at once. The stored relationship is then replaced in every case, but
        /// the view is not redrawn.
        /// </summary>
        public void UpdateUserData(FriendGraph.IUserRelationship userRelationship)
        {
            Debug.Log("[AddressBoAddressBookContactChooseItemControllerokContactItemController][UpdateUserData] Preferred name: " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername) +
                ", new status: " + userRelationship.Status);
            if (userRelationship != null && userRelationship.Status != FriendshipStatus.ReceiveRequest)
            {
                Debug.Log("[AddressBookContactChooseItemController][UpdateUserData] Disable buttons");
                isHoverOnUserItem = false;
                isHoverOnButton = false;
                CancelInvoke("DisableButtons");
                DisableButtons();
            }
            this.userRelationship = userRelationship;
        }

        public void OnUserPressed()
        {
            Debug.Log("[AddressBookContactChooseItemController][OnUserPressed] Select " + SyncStringUtils.GetHideString(userRelationship.PreferredUsername));
            // The callback receives whatever relationship SetUser or UpdateUserData last stored.
            selectedCallback?.Invoke(userRelationship);
        }

        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            // Hover handling is active only on the pending-request tab and only after a user has
            // been set.
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnUserItem = true;
                // Cancelling first stops a hide queued by an earlier exit from removing the
                // buttons that are about to be shown.
                CancelInvoke("DisableButtons");
                ((AddressBookContactItemView)addressBookUserItemView).DisplayButtons(true);
                hoverInCallback?.Invoke(userRelationship);
            }
        }

        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnUserItem = false;
                // The 0.5-second delay lets the hand move from the row onto a button. If that
                // happens, OnFirstHandHoverEnterButton sets its flag and cancels this hide.
                Invoke("DisableButtons", 0.5f);
            }
        }

        public void OnFirstHandHoverEnterButton(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnButton = true;
                // For example, the hand leaves the row at t=0, which queues a hide for t=0.5.
                // Entering a button at t=0.2 cancels it, so the buttons stay visible.
                CancelInvoke("DisableButtons");
            }
        }

        public void OnLastHandHoverExitButton(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnButton = false;
                // Uses the same grace period, so moving from a button back onto the row also keeps
                // the buttons.
                Invoke("DisableButtons", 0.5f);
            }
        }

        /// <summary>
        /// Invoke and CancelInvoke call this method by its string name, so renaming it breaks them
        /// silently. It rechecks both flags when it runs, not when it was queued.
        /// </summary>
        public void DisableButtons()
        {
            if (!isHoverOnButton && !isHoverOnUserItem)
            {
                ((AddressBookContactItemView)addressBookUserItemView).DisplayButtons(false);
            }
        }

        /// <summary>
        /// Also makes the status indicator visible and sets only the online or offline state,
        /// unlike the wider mapping in SetUser.
        /// </summary>
        public void SetOnlineStatus(bool online)
        {
            ((AddressBookContactItemView)addressBookUserItemView).EnableOnlineStatus(true);
            if (online)
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
            }
        }

        /// <summary>
        /// Loads the real icon only when the default one is showing, so repeated calls do not
        /// download it again. It reads userRelationship, so it needs a user set beforehand.
        /// </summary>
        public void DisplayHeadIcon()
        {
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIcon(userRelationship.HeadIconDataUrl);
            }
        }

        /// <summary>
        /// Returns the row to the default icon and clears the flag, so the next DisplayHeadIcon
        /// call loads the real icon again.
        /// </summary>
        public void DisplayDefaultHeadIcon()
        {
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIconToDefault();
            }
        }

        /// <summary>
        /// Does nothing when no collider was assigned in the inspector.
        /// </summary>
        public void EnableCollider(bool enable)
        {
            if (contactItemCollider != null)
            {
                contactItemCollider.enabled = enable;
            }
        }
    }
}
