/*
 * Drives one contact row in the address book panel: it fills the row's view with a user's names,
 * search highlight, friendship icon, mutual friends, online status and location, and turns button
 * presses and hand hovers into callbacks or friend-graph requests. SetUser is the entry point; it
 * stores the relationship, starts a status and location request, and then lays out the row
 * according to PDSPanelAddressBookController's active tab. Status also arrives later through the
 * EventBus subscription made in OnEnable and through the delayed RefreshUserOnlineAndLocation
 * coroutine. Hover handlers in the pending-request tab share two flags with DisableButtons, which
 * Unity's Invoke delays so the accept and reject buttons do not flicker.
 */
using CommonComponent;
using FriendGraph;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;
using VRMeeting.PDS.UI.Panel.VFB;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookContactItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Optional; EnableCollider checks it for null before touching it.
        /// </summary>
        [SerializeField]
        private Collider contactItemCollider;

        /// <summary>
        /// Starts at 3 seconds, but each RefreshUserOnlineAndLocation call overwrites it with its
        /// own delay before the coroutine starts.
        /// </summary>
        private float refreshUserOnlineAndLocationDelaySeconds = 3;

        //userRelationship is inherited from AddressBookUserItemController.cs

        public Action<IUserRelationship> acceptCallback;
        /// <summary>
        /// These callbacks and acceptCallback above are set by whoever owns the row; every invoke
        /// uses ?. so an unassigned callback is skipped silently.
        /// </summary>
        public Action<IUserRelationship> rejectCallback;
        public Action<IUserRelationship> selectedCallback;
        public Action<IUserRelationship> hoverInCallback;

        /// <summary>
        /// Kept separately for the buttons and for the item so DisableButtons hides the buttons
        /// only after the hand has left both.
        /// </summary>
        private bool isHoverOnButton;
        private bool isHoverOnUserItem;

        /// <summary>
        /// Replaced on every SetUser call with the caller's list, which may be null; the head icon
        /// methods below read it again later.
        /// </summary>
        private List<string> mutulFriendsHeadIconUrls = new List<string>();

        /// <summary>
        /// Holds the pending refresh iterator; both request callbacks set it back to null so the
        /// next refresh builds a new one.
        /// </summary>
        private IEnumerator refreshUserOnlineAndLocationCoroutine;

        /// <summary>
        /// A direct cast, so it throws InvalidCastException if the inherited view is not an
        /// AddressBookContactItemView.
        /// </summary>
        private AddressBookContactItemView contactItemView => (AddressBookContactItemView)addressBookUserItemView;

        private void OnEnable()
        {
            // Clears any iterator reference left from before the row was disabled, so the next
            // refresh creates a fresh iterator instead of reusing an old one.
            refreshUserOnlineAndLocationCoroutine = null;
            contactItemView.ChangeLanguage();
            EventBus.StartListeningEvent<FriendInviteCallbackEvent>(OnFriendInviteCallback);
            EventBus.StartListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        private void OnDisable()
        {
            // Unsubscribes with the same handlers OnEnable registered, so a pooled row that is
            // re-enabled does not receive events twice.
            EventBus.StopListeningEvent<FriendInviteCallbackEvent>(OnFriendInviteCallback);
            EventBus.StopListeningEvent<VRMeeting.Events.FriendGraph.FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);

            // Resets hover state and cancels any delayed DisableButtons, so a re-enabled row
            // starts with its buttons hidden.
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            contactItemView.DisplayButtons(false);
            CancelInvoke(nameof(DisableButtons));
        }

        /// <summary>
        /// Reacts to pushed status changes only while the contact list tab is active, and only when
        /// the event's user Iri matches this row's user.
        /// </summary>
        private void OnFriendGraphOtherUserOnlineStatusChanged(VRMeeting.Events.FriendGraph.FriendGraphOtherUserOnlineStatusChanged arg1)
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.ContactList))
            {
                if (arg1 != null && userRelationship != null && userRelationship.Iri != null && arg1.userIri == userRelationship.Iri)
                {
                    UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                }
            }
        }

        /// <summary>
        /// Maps the pushed enum status onto the status indicator; unlike the string overload, it
        /// leaves the location text unchanged.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(VRMeeting.Users.UserStatus onlineStatusType)
        {
            switch (onlineStatusType)
            {
                case VRMeeting.Users.UserStatus.Online:
                    {
                        contactItemView.SetStatusOnline();
                    }
                    break;

                case VRMeeting.Users.UserStatus.Busy:
                    {
                        contactItemView.SetStatusBusy();
                    }
                    break;

                case VRMeeting.Users.UserStatus.Offline:
                    {
                        contactItemView.SetStatusOffline();
                    }
                    break;

                case VRMeeting.Users.UserStatus.BeRightBack:
                    {
                        contactItemView.SetStatusBeRightBack();
                    }
                    break;

                case VRMeeting.Users.UserStatus.DoNotDisturb:
                    {
                        contactItemView.SetStatusDoNotDistrub();
                    }
                    break;

                // Any value not listed above is logged and shown as unknown rather than left as
                // the previous status.
                default:
                    {
                        Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                        contactItemView.SetStatusUnknown();
                    }
                    break;
            }
        }

        private void OnFriendInviteCallback(FriendInviteCallbackEvent theEvent)
        {
            _ = PDSPanelAddressBookController.CurrentActiveTab;
        }

        /// <summary>
        /// Waits for the configured delay and then requests status and location for this single
        /// user, sending the current Unix time in milliseconds as the request time.
        /// </summary>
        private IEnumerator RefreshUserOnlineAndLocationCoroutine()
        {
            // The wait object is built on the iterator's first step, which StartCoroutine runs, so
            // the delay set in RefreshUserOnlineAndLocation applies; for example
            // RefreshUserOnlineAndLocation(1.5f) waits 1.5 seconds, not the default 3.
            yield return new WaitForSeconds(refreshUserOnlineAndLocationDelaySeconds);

            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { userRelationship }, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (List<UserOnLineLocationInfo> infos, long reqTime)
            {
                // One user was asked for, so anything other than exactly one result is treated as
                // missing data.
                if (infos != null && infos.Count == 1)
                {
                    UserOnLineLocationInfo info = infos[0];
                    UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                }
                else
                {
                    Debug.LogError($"[AddressBookContactItemController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                    // Passing empty strings makes the string overload show the status as unknown
                    // and set the location to an empty string.
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
                // Released in both success and failure callbacks; until one of them runs, further
                // refresh calls keep using the same iterator.
                refreshUserOnlineAndLocationCoroutine = null;

            }, delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[AddressBookContactItemController][RefreshUserOnlineAndLocationCoroutine][OnFailed] {errorResponse.Msg}");
                UpdateCurrentOnlineStautsAndLocationUI("", "");
                refreshUserOnlineAndLocationCoroutine = null;
            });
        }

        /// <summary>
        /// The same request as the coroutine but with no delay and no iterator bookkeeping; SetUser
        /// calls it every time a user is assigned.
        /// </summary>
        private void UpdateUserOnlineAndLocation()
        {
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { userRelationship }, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (List<UserOnLineLocationInfo> infos, long reqTime)
            {
                if (infos != null && infos.Count == 1)
                {
                    UserOnLineLocationInfo info = infos[0];
                    Debug.Log($"[AddressBookContactItemController][UpdateUserOnlineAndLocation] id:{userRelationship.PreferredUsername} info.OnlineStatus:{info.OnlineStatus} info.OnlineLocation:{info.OnlineLocation}");
                    UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                }
                else
                {
                    Debug.LogError($"[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnSuccess] info is null");
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
            }, delegate (FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError($"[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnFailed] {errorResponse.Msg}");
                UpdateCurrentOnlineStautsAndLocationUI("", "");
            });
        }

        /// <summary>
        /// Maps the backend's status strings onto the view; a value that matches none of them,
        /// including the empty string sent on failure, shows unknown.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    contactItemView.SetStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    contactItemView.SetStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    contactItemView.SetStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    contactItemView.SetStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    contactItemView.SetStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    contactItemView.SetStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == {OnlineStatus}");
                    contactItemView.SetStatusUnknown();
                }

                // Offline users never show a location; every other status, including unknown,
                // shows whatever location came with it, which may be empty.
                if (OnlineStatus.Equals("offline"))
                {
                    contactItemView.SetLocationInfo("");
                }
                else
                {
                    contactItemView.SetLocationInfo(OnlineLocation);
                }
            }
            else
            {
                Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
                contactItemView.SetStatusOffline();
                contactItemView.SetLocationInfo("");
            }
        }

        /// <summary>
        /// Sets the delay and starts the delayed refresh; while an earlier request is still
        /// unanswered the held iterator is passed to StartCoroutine again instead of creating a new
        /// one.
        /// </summary>
        public void RefreshUserOnlineAndLocation(float delaySeconds)
        {
            if (refreshUserOnlineAndLocationCoroutine == null)
            {
                refreshUserOnlineAndLocationCoroutine = RefreshUserOnlineAndLocationCoroutine();
            }
            refreshUserOnlineAndLocationDelaySeconds = delaySeconds;
            StartCoroutine(refreshUserOnlineAndLocationCoroutine);
        }


        /// <summary>
        /// Wraps the keyword in a plain mark tag only when the name starts with it, ignoring case
        /// in the current culture; for example ("Bob", "bo") gives "&lt;mark&gt;Bo&lt;/mark&gt;b",
        /// while ("Abo", "bo") returns "Abo" unchanged.
        /// </summary>
        private static string MarkSearchKeywordOnName(string name, string searchKeyword)
        {
            if (string.IsNullOrEmpty(name) == false &&
                string.IsNullOrEmpty(searchKeyword) == false &&
                name.Length >= searchKeyword.Length && name.StartsWith(searchKeyword, true, null))
            {
                // The original casing of the name is kept inside the tag, because the prefix is
                // taken from the name and not from the keyword.
                string h1 = name.Substring(0, searchKeyword.Length);
                string t = name.Substring(searchKeyword.Length);
                name = $"<mark>{h1}</mark>{t}";
            }

            return name;
        }

        /// <summary>
        /// to highlight the specified string into yellow mark
        /// </summary>
        /// <param name="name"></param>
        /// <param name="searchKeyword">specified string</param>
        /// <returns></returns>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            // Matches anywhere in the name by lowercasing both strings; only the first occurrence
            // is marked, and null or empty input returns the name unchanged.
            if (string.IsNullOrEmpty(name) == false &&
                string.IsNullOrEmpty(searchKeyword) == false &&
                name.Length >= searchKeyword.Length &&
                name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
            {
                // Example: name "Alice", keyword "LI": the index is 1, t is "Ace", h is "li", and
                // the result is "A" + the mark tag around "li" + "ce".
                int index = name.ToLower().IndexOf(searchKeyword.ToLower()); //get index
                // The matched text is taken out first and reinserted inside the tag at the same
                // index, so the name's own casing is kept.
                string t = name.Remove(index, searchKeyword.Length);
                string h = name.Substring(index, searchKeyword.Length);

                string mark = string.Format("<mark=#FAAF3F6A>{0}</mark>", h);
                return t.Insert(index, mark);
            }

            return name;
        }

        /// <summary>
        /// A null relationship is logged and ignored, leaving the row showing its previous user.
        /// </summary>
        public void SetUser(IUserRelationship userRelationship, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null, List<string> mutulFriendsHeadIconUrls = null)
        {
            if (userRelationship == null)
            {
                Debug.LogError("[AddressBookContactItemController][SetUser] userRelationship is null.");
                return;
            }

            Debug.Log("[AddressBookContactItemController][SetUser] " + SyncStringUtils.GetHideString(userRelationship.Name));
            this.userRelationship = userRelationship;
            // Stored before ShowMutualFriendsUI runs because that method checks the field, and the
            // head icon methods reuse it later.
            this.mutulFriendsHeadIconUrls = mutulFriendsHeadIconUrls;

            if (showName)
            {
                contactItemView.EnableName();
                // Falls back to Name only when NickName is the empty string; both names are
                // highlighted against the same keyword.
                contactItemView.SetDisplayName(GenerateHighlightText(this.userRelationship.NickName == "" ? this.userRelationship.Name : this.userRelationship.NickName, searchKeyword));
                contactItemView.SetPreferredName(GenerateHighlightText(this.userRelationship.PreferredUsername, searchKeyword));
            }
            else
            {
                contactItemView.DisableName();
            }
            //get user location
            UpdateUserOnlineAndLocation();

            ShowMutualFriendsUI(userRelationship, downloadHeadIconImmediately, mutulFriendsHeadIconUrls);
        }

        // Shows the user again with the name and the head icon, keeping the mutual friends already set.
        public new void SetUser(IUserRelationship userRelationship)
        {
            SetUser(userRelationship, true, true, null, mutulFriendsHeadIconUrls);
        }

        /// <summary>
        /// Chooses location, mutual friend and head icon content by active tab; this method only
        /// ever hides the mutual friends block, when the list is null or empty.
        /// </summary>
        private void ShowMutualFriendsUI(IUserRelationship userRelationship, bool downloadHeadIconImmediately, List<string> mutulFriendsHeadIconUrls = null)
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.ContactList) || PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.FavoriteList))
            {
                // Contact and favorite lists show the cached location and never mutual friends
                // text.
                contactItemView.SetLocationInfo(userRelationship.OnlineLocation);
                contactItemView.SetMutualFriendsText(null);
                if (this.mutulFriendsHeadIconUrls == null || this.mutulFriendsHeadIconUrls.Count <= 0)
                {
                    contactItemView.ShowMutualFriends(false);
                }
                if (downloadHeadIconImmediately)
                {
                    contactItemView.SetHeadIcon(this.userRelationship.HeadIconDataUrl);
                }
            }
            else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Search))
            {
                // In search, the location is shown only while the add-friend UI is open.
                if (PDSPanelAddressBookController.showingAddFriendUI)
                {
                    contactItemView.SetLocationInfo(userRelationship.OnlineLocation);
                }
                else
                {
                    contactItemView.SetLocationInfo(null);
                }
                contactItemView.SetMutualFriendsText(mutulFriendsHeadIconUrls);
                if (this.mutulFriendsHeadIconUrls == null || this.mutulFriendsHeadIconUrls.Count <= 0)
                {
                    contactItemView.ShowMutualFriends(false);
                }
                if (downloadHeadIconImmediately)
                {
                    contactItemView.SetHeadIcon(this.userRelationship.HeadIconDataUrl);
                }
            }
            else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.PendingRequest))
            {
                contactItemView.SetLocationInfo(null);
                contactItemView.SetMutualFriendsText(mutulFriendsHeadIconUrls);
                if (this.mutulFriendsHeadIconUrls == null || this.mutulFriendsHeadIconUrls.Count <= 0)
                {
                    contactItemView.ShowMutualFriends(false);
                }
                if (downloadHeadIconImmediately)
                {
                    contactItemView.SetHeadIcon(this.userRelationship.HeadIconDataUrl);
                }
            }
            else if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat))
            {
                // The chat tab sets only the head icon.
                if (downloadHeadIconImmediately)
                {
                    contactItemView.SetHeadIcon(this.userRelationship.HeadIconDataUrl);
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookContactItemController][SetUser] UI not support this tab yet");
            }

            // A null status is filled in here and written back onto the shared relationship
            // object: first from the favorite entry with the same Iri, then from the friend check
            // by preferred username.
            if (userRelationship.Status != null)
            {
                RefreshFriendshipIcon(userRelationship.Status);
            }
            else
            {
                foreach (IUserRelationship item in VRMeetingAddressBookDataManager.instance.FavoriteList)
                {
                    if (item.Iri.Equals(userRelationship.Iri))
                    {
                        userRelationship.Status = item.Status;
                        break;
                    }
                }

                // An empty status left by the favorite lookup is also replaced, so
                // RefreshFriendshipIcon always receives a non-null value on this path.
                if (string.IsNullOrEmpty(userRelationship.Status))
                {
                    userRelationship.Status = VRMeetingAddressBookDataManager.instance.IsUserMyFriend(userRelationship.PreferredUsername) ? FriendshipStatus.Friend : FriendshipStatus.None;
                }
                RefreshFriendshipIcon(userRelationship.Status);
            }

            if (string.IsNullOrEmpty(this.userRelationship.HeadIconDataUrl))
            {
                Debug.LogError($"[AddressBookContactItemController][SetUser] Head icon url of {SyncStringUtils.GetHideString(this.userRelationship.Name)} is empty.");
            }
            else
            {
                try
                {
                    string[] urlParts = this.userRelationship.HeadIconDataUrl.Split('/');
                    if (urlParts.Length > 5)
                    {
                        Debug.Log($"[AddressBookContactItemController][SetUser] Head icon avatar id of {SyncStringUtils.GetHideString(this.userRelationship.Name)} is {urlParts[4]}");
                    }
                    else
                    {
                        Debug.Log("[AddressBookContactItemController][SetUser] Can not dump head icon url");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[AddressBookContactItemController][SetUser] Failed to parse head icon url. ex: {ex.Message}");
                }
            }
        }

        public void ShowSelectedBackground(bool show)
        {
            contactItemView.ShowSelectedBackground(show);
        }

        /// <summary>
        /// use on compeltly diff UI
        /// </summary>
        /// <param name="relationshipStatus"></param>
        public void RefreshFriendshipIcon(string relationshipStatus)
        {
            switch (PDSPanelAddressBookController.CurrentActiveTab)
            {
                case PDSPanelAddressBookController.ActiveTab.Search:

                    if (relationshipStatus.Equals(FriendshipStatus.Favorite))
                    {
                        contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Favorite);
                    }
                    else
                    {
                        contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
                    }
                    break;

                case PDSPanelAddressBookController.ActiveTab.FavoriteList:

                    contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
                    break;

                default:

                    if (relationshipStatus.Equals(FriendshipStatus.Favorite))
                    {
                        contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Favorite);
                    }
                    else if (relationshipStatus.Equals(FriendshipStatus.Friend))
                    {
                        contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Friend);
                    }
                    else
                    {
                        contactItemView.SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
                    }
                    break;
            }
        }

        /// <summary>
        /// Any status other than a received request hides the accept and reject buttons at once and
        /// cancels a pending delayed hide, since those buttons only apply to incoming requests.
        /// </summary>
        public void UpdateUserData(IUserRelationship userRelationship)
        {
            Debug.Log($"[AddressBookContactItemController][UpdateUserData] Preferred name: {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}, new status: {userRelationship.Status}");

            if (userRelationship != null && userRelationship.Status != FriendshipStatus.ReceiveRequest)
            {
                Debug.Log($"[AddressBookContactItemController][UpdateUserData] Disable buttons");
                isHoverOnUserItem = false;
                isHoverOnButton = false;
                CancelInvoke(nameof(DisableButtons));
                DisableButtons();
            }
            // Stored even when it is null, so the row's next handlers see whatever was passed
            // here.
            this.userRelationship = userRelationship;
        }

        #region UI event
        public void OnAddFriendButtonPress()
        {
            // Selects the row first, so the owner's selectedCallback runs before the request is
            // sent.
            OnUserPressed();

            Debug.Log($"[AddressBookContactItemController][OnAddFriendButtonPress] Add {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}");
            // The plus button is hidden before the request completes, and the failure handler only
            // logs, so it is not shown again on failure.
            contactItemView.ShowPlusButton(false);

            VRMeetingAddressBookDataManager.instance.SendFriendRequest(userRelationship, DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate (FriendGraphSession session, long requestTime)
            {
                Debug.Log($"[AddressBookContactItemController][OnAddFriendButtonPress][OnSendFriendRequestCompleted] {requestTime}");
                // fire event - friend request sent
                EventBus.TriggerEvent(new FriendRequestSentEvent(this.userRelationship));
            }, OnSendFriendRequestFailed);

            void OnSendFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookContactItemController][OnAddFriendButtonPress][OnSendFriendRequestFailed] {requestTime} {errorResponse.Msg}");

            }

            //report telemetry
            EventBus.TriggerEvent(new VRMeeting.Events.TelemetryEvents.TelemetryAddFriendEvent("Search"));
        }

        public void OnAcceptButtonPress()
        {
            Debug.Log($"[AddressBookContactItemController][OnAcceptButtonPress] Accept {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}");
            acceptCallback?.Invoke(userRelationship);
        }

        /// <summary>
        /// For a sent friend request the row retracts it through the data manager itself; in every
        /// other style rejection is left to rejectCallback.
        /// </summary>
        public void OnRejectButtonPress()
        {
            if (contactItemView.ItemViewStyle != AddressBookContactItemView.AddressBookUserItemViewStyle.PendingRequest_SentFriendRequests)
            {
                Debug.Log($"[AddressBookContactItemController][OnRejectButtonPress] Reject {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}");
                rejectCallback?.Invoke(userRelationship);
            }
            else
            {
                Debug.Log($"[AddressBookContactItemController][OnRejectButtonPress] Reject2 {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}");
                VRMeetingAddressBookDataManager.instance.UndoSendFriendRequest(userRelationship, DateTimeOffset.Now.ToUnixTimeMilliseconds(), OnRetractSentFriendRequestCompleted, OnRetractSentFriendRequestFailed);
            }

            // Both retract handlers only log; the row does not change its own UI on either result.
            void OnRetractSentFriendRequestCompleted(FriendGraphSession session, long requestTime)
            {
                Debug.Log($"[AddressBookContactItemController][OnRetractSentFriendRequestCompleted] {requestTime}");
            }

            void OnRetractSentFriendRequestFailed(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.Log($"[AddressBookContactItemController][OnRetractSentFriendRequestFailed] {requestTime}");
            }
        }

        public void OnUserPressed()
        {
            Debug.Log($"[AddressBookContactItemController][OnUserPressed] Select {SyncStringUtils.GetHideString(userRelationship.PreferredUsername)}");
            selectedCallback?.Invoke(userRelationship);
        }

        /// <summary>
        /// Buttons are shown on hover only in the pending-request tab, and entering cancels any
        /// delayed hide still queued from an earlier exit.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnUserItem = true;
                CancelInvoke(nameof(DisableButtons));
                contactItemView.DisplayButtons(true);
                hoverInCallback?.Invoke(userRelationship);
            }
        }

        public void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnUserItem = false;
                // The hide waits 0.5 seconds, so moving the hand from the item onto a button lets
                // OnFirstHandHoverEnterButton cancel it first.
                Invoke(nameof(DisableButtons), 0.5f);
            }
        }

        /// <summary>
        /// Call when OnFirstHandHoverEnter from button
        /// </summary>
        /// remove isHoverOnUserItem : if mouse hover from userItem to reject button, not to disable button
        /// <param name="hand"></param>
        /// <param name="info"></param>
        public void OnFirstHandHoverEnterButton(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnButton = true;
                CancelInvoke(nameof(DisableButtons));
            }
        }

        /// <summary>
        /// Leaving a button schedules the same delayed hide, which DisableButtons skips while the
        /// item is still hovered.
        /// </summary>
        public void OnLastHandHoverExitButton(Hand hand, InputInfo info)
        {
            if (userRelationship != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.PendingRequest)
            {
                isHoverOnButton = false;
                Invoke(nameof(DisableButtons), 0.5f);
            }
        }

        /// <summary>
        /// only when neither the buttons nor the item are hovered -> disable
        /// </summary>
        public void DisableButtons()
        {
            // Both flags must be false; for example a hand that left the item but rests on the
            // reject button keeps the buttons shown.
            if (isHoverOnButton == false && isHoverOnUserItem == false)
            {
                contactItemView.DisplayButtons(false);
            }
        }
        #endregion

        public void SetOnlineStatus(bool online)
        {
            // Always turns the status indicator on, and then shows only online or offline from the
            // boolean.
            contactItemView.EnableOnlineStatus(true);
            if (online)
            {
                contactItemView.SetStatusOnline();
            }
            else
            {
                contactItemView.SetStatusOffline();
            }
        }

        /// <summary>
        /// Starts true so the first DisplayHeadIcon call loads the real icon; the pair of methods
        /// below only acts when the state actually changes, so repeated calls do nothing, and
        /// SetUser's direct icon loads do not change this flag.
        /// </summary>
        private bool isDefaultHeadIcon = true;
        /// <summary>
        /// Loads the user's head icon URL, and the mutual friend icons too when bShow is true.
        /// </summary>
        public void DisplayHeadIcon(bool bShow)
        {
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                contactItemView.SetHeadIcon(userRelationship.HeadIconDataUrl);
                if (bShow)
                {
                    contactItemView.SetMutualFriendIcon(mutulFriendsHeadIconUrls);
                }
            }
        }

        /// <summary>
        /// Reverts to the default head icon, and to default mutual friend icons when bShow is true,
        /// releasing nothing else.
        /// </summary>
        public void DisplayDefaultHeadIcon(bool bShow)
        {
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                contactItemView.SetHeadIconToDefault();
                if (bShow)
                {
                    contactItemView.SetMutualFriendIconToDefault(mutulFriendsHeadIconUrls);
                }
            }
        }

        /// <summary>
        /// Turns hits on the row on or off; an unassigned collider is skipped without error.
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
