/*
 * Drives one address-book row that can stand for a contact, a message search hit or a group chat,
 * and fills its view for whichever of SetUser, SetMessage or SetGroup was called. Those setters
 * store the user or chat that later clicks, hovers and head-icon toggles act on. Online status
 * arrives two ways: the community manager's lookup returns status strings, and an event-bus
 * subscription, active while the row is enabled, pushes UserStatus values. Press timing turns a
 * quick press and release into a selection callback. Three hover flags and delayed Invoke calls
 * keep a profile dialog open while the pointer is on the row, the dialog or its button.
 */
using UnityEngine;
using FriendGraph.Business;
using FriendGraph.Model;
using System;
using System.Collections.Generic;
using SmartLocalization;
using System.Text.RegularExpressions;
using WebSocketSharp;
using CommonComponent;
using VRMeeting.Events.FriendGraph.Business;
using VRMeeting.Users;
using VRMeeting.Events;
using VRMeeting.Altatro.BusinessCommunity;
using FriendGraph;
using UserStatus = VRMeeting.Users.UserStatus;

namespace VRMeeting.PDS.UI.Panel.VFB {
    /// <summary>
    /// Extends the base item controller and casts its shared view to AddressBookContactItemView for
    /// every row-specific call, so the attached view must be of that type.
    /// </summary>
    public class AddressBookContactItemController : AddressBookUserItemController {
        /// <summary>
        /// Raised with the stored user when a short press selects a contact row.
        /// </summary>
        public Action<IBusinessUser> selectedCallback;
        /// <summary>
        /// Raised with the stored user whenever a hover enters the row, dialog or button on the
        /// contact-list tab.
        /// </summary>
        public Action<IBusinessUser> hoverInCallback;
        /// <summary>
        /// Raised for chat rows with the stored chat and the current NeedHighlight value.
        /// </summary>
        public Action<IBusinessChat, bool> chatSelectedCallback;

        private bool isDefaultHeadIcon = true;
        /// <summary>
        /// Head-icon URLs for a chat row, filled by SetMessage and SetGroup and handed to the view
        /// by the head-icon methods below.
        /// </summary>
        private List<string> bussinessChatHeadIconUrls = new();
        /// <summary>
        /// True while the chat row shows default avatars, so DisplayChatHeadIcons and
        /// DisplayDefaultChatHeadIcons only call the view when the state actually changes.
        /// </summary>
        private bool isDefaultChatHeadIcons = true;
        /// <summary>
        /// The three hover flags; the profile dialog is hidden only when all three are false.
        /// </summary>
        private bool isHoverOnUserItem;
        private bool isHoverOnDialog;
        private bool isHoverOnButton;

        /// <summary>
        /// Set by SetMessage or SetGroup; checked after businessUser when a press is turned into a
        /// selection.
        /// </summary>
        private IBusinessChat businessChat;

        /// <summary>
        /// Time.time when the press began, measured against clickDeltaTime on release.
        /// </summary>
        private float downClickTime = 0f;
        private float upClickTime = 0f;
        /// <summary>
        /// A release counts as a click only if it comes less than 0.2 seconds after the press.
        /// </summary>
        private float clickDeltaTime = 0.2f;

        /// <summary>
        /// Forwarded unchanged to chatSelectedCallback on selection.
        /// </summary>
        private bool needHighlight;

        /// <summary>
        /// Refreshes the localized labels each time the row is enabled and starts listening for
        /// pushed status changes.
        /// </summary>
        void OnEnable() {
            ((AddressBookContactItemView) addressBookUserItemView).ChangeLanguage();

            EventBus.StartListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);
        }

        /// <summary>
        /// Unsubscribes the handler added in OnEnable, hides the row buttons and cancels any
        /// pending Invoke of DisableButtons.
        /// </summary>
        void OnDisable() {
            EventBus.StopListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);

            ((AddressBookContactItemView) addressBookUserItemView).DisplayButtons(false);
            CancelInvoke("DisableButtons");
        }

        /// <summary>
        /// Applies a pushed status only while the Chat tab is active and only when the event's user
        /// IRI equals this row's user IRI; null events, users or IRIs are ignored.
        /// </summary>
        private void OnBusinessFriendGraphOtherUserOnlineStatusChanged(BusinessFriendGraphOtherUserOnlineStatusChanged arg1) {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat)) {
                if (arg1 != null && businessUser != null && businessUser.Iri != null && arg1.userIri == businessUser.Iri) {
                    UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                }
            }
        }

        /// <summary>
        /// Maps the pushed UserStatus enum to a view status. Any other value logs a warning and
        /// shows the unknown status. Unlike the string overload, this one does not touch the
        /// location text.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType) {
            switch (onlineStatusType) {
                case UserStatus.Online:
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusOnline();
                    break;
                case UserStatus.Busy:
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusBusy();
                    break;
                case UserStatus.Offline:
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusOffline();
                    break;
                case UserStatus.BeRightBack:
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusBeRightBack();
                    break;
                case UserStatus.DoNotDisturb:
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusDoNotDistrub();
                    break;
                default:
                    Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusUnknown();
                    break;
            }
        }

        /// <summary>
        /// Asks the community manager for this row's user under the "vfb" key with the current Unix
        /// time in milliseconds. On success it applies the first entry whose IRI matches; if none
        /// matches, the view is left as it was.
        /// </summary>
        private void UpdateUserOnlineAndLocation() {
            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] {businessUser}, "vfb",
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (BusinessFriendGraphSession session, long requestTime, IDatas<IUserOnLineInfoStatus> response) => {
                    // An empty or missing response, or a null stored user, passes two empty
                    // strings. These match none of the known status names, so the row ends up with
                    // the unknown status and an empty location.
                    if (response != null && response.Data != null && response.Data.Count > 0 && businessUser != null) {
                        foreach (var item in response.Data) {
                            if (item.Iri == businessUser.Iri) {
                                UpdateCurrentOnlineStautsAndLocationUI(item.OnlineStatus, item.OnlineLocation);
                                return;
                            }
                        }
                    } else {
                        Debug.LogWarning("[AddressBookContactItemController][UpdateUserOnlineAndLocation] response == null or response.Data == null or response.Data.Count == 0");
                        UpdateCurrentOnlineStautsAndLocationUI("", "");
                    }
                },
                (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse) => {
                    // On request failure the row is reset the same way as for an empty response.
                    Debug.LogError($"[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnFailed] {errorResponse.Msg}");
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                });
        }

        /// <summary>
        /// Same lookup as above, but for an arbitrary IRI wrapped in a bare UserInfo. SetMessage
        /// uses it to show the sender's status instead of a stored user's.
        /// </summary>
        private void UpdateUserOnlineAndLocation(string userIri) {
            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] {
                new UserInfo() { Iri = userIri }
            }, "vfb",
            DateTimeOffset.Now.ToUnixTimeMilliseconds(),
            (BusinessFriendGraphSession session, long requestTime, IDatas<IUserOnLineInfoStatus> response) => {
                if (response != null && response.Data != null && response.Data.Count > 0) {
                    foreach (var item in response.Data) {
                        if (item.Iri == userIri) {
                            UpdateCurrentOnlineStautsAndLocationUI(item.OnlineStatus, item.OnlineLocation);
                            break;
                        }
                    }
                } else {
                    Debug.LogWarning("[AddressBookContactItemController][UpdateUserOnlineAndLocation] response == null or response.Data == null or response.Data.Count == 0");
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
            },
            (BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse) => {
                Debug.LogError($"[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnFailed] {errorResponse.Msg}");
                UpdateCurrentOnlineStautsAndLocationUI("", "");
            });
        }

        /// <summary>
        /// Maps status strings to view states. Known values are "offline", "online", "busy",
        /// "idle", "be-right-back" and "do-not-disturb"; anything else non-null becomes unknown. A
        /// null status is shown as offline with no location.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation) {
            if (OnlineStatus != null) {
                if (OnlineStatus.Equals("offline")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusOffline();
                } else if (OnlineStatus.Equals("online")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusOnline();
                } else if (OnlineStatus.Equals("busy")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusBusy();
                } else if (OnlineStatus.Equals("idle")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusIdle();
                } else if (OnlineStatus.Equals("be-right-back")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusBeRightBack();
                } else if (OnlineStatus.Equals("do-not-disturb")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusDoNotDistrub();
                } else {
                    Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == {OnlineStatus}");
                    ((AddressBookContactItemView) addressBookUserItemView).SetStatusUnknown();
                }

                // An offline user never shows a location, even if one was sent.
                if (OnlineStatus.Equals("offline")) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetLocationInfo("");
                } else {
                    ((AddressBookContactItemView) addressBookUserItemView).SetLocationInfo(OnlineLocation);
                }
            } else {
                Debug.LogWarning("[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
                ((AddressBookContactItemView) addressBookUserItemView).SetStatusOffline();
                ((AddressBookContactItemView) addressBookUserItemView).SetLocationInfo("");
            }
        }

        /// <summary>
        /// Wraps each case-insensitive occurrence of the keyword in a rich-text mark tag; $&amp;
        /// reinserts the matched text with its original casing. For example, text "Alice" and
        /// keyword "al" give "&lt;mark=#FAAF3F6A&gt;Al&lt;/mark&gt;ice". An empty or null text or
        /// keyword returns the text unchanged.
        /// </summary>
        private static string HighlightKeyword(string text, string keyword) {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(keyword)) return text;

            // Escaping makes characters such as "." or "+" in the search keyword match literally
            // instead of acting as regex syntax.
            var pattern = Regex.Escape(keyword);

            var replacement = "<mark=#FAAF3F6A>$&</mark>";
            return Regex.Replace(text, pattern, replacement, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Fills a contact row. When showName is false the name area is hidden, and when
        /// downloadHeadIconImmediately is false the default icon is shown instead of loading the
        /// URL. Finally it requests the user's online status and location.
        /// </summary>
        public void SetUser(IBusinessUser businessUser, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null, List<string> mutulFriendsHeadIconUrls = null) {
            this.businessUser = businessUser;

            // A null user still produces a visible row with a localized unknown name and the
            // default icon. It returns before any status request is made.
            if (businessUser == null) {
                Debug.LogError("[AddressBookContactItemController][SetUser] businessUser is null.");

                if (showName) {
                    ((AddressBookContactItemView) addressBookUserItemView).EnableName();
                    ((AddressBookContactItemView) addressBookUserItemView).SetDisplayName(LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_ParticipantStatus_Unknown"));
                    ((AddressBookContactItemView) addressBookUserItemView).SetEmail("");
                } else {
                    ((AddressBookContactItemView) addressBookUserItemView).DisableName();
                }

                ((AddressBookContactItemView) addressBookUserItemView).SetHeadIconToDefault();
                return;
            }

            Debug.Log($"[AddressBookContactItemController][SetUser] {SyncStringUtils.GetHideString(businessUser.Name, 3)}");

            // Shows Name, falling back to PreferredUsername when Name is empty, with keyword marks
            // applied to both name and email.
            if (showName) {
                ((AddressBookContactItemView) addressBookUserItemView).EnableName();
                ((AddressBookContactItemView) addressBookUserItemView).SetDisplayName(HighlightKeyword(this.businessUser.Name.IsNullOrEmpty() ? this.businessUser.PreferredUsername : this.businessUser.Name, searchKeyword));
                ((AddressBookContactItemView) addressBookUserItemView).SetEmail(HighlightKeyword(businessUser.Email, searchKeyword));
            } else {
                ((AddressBookContactItemView) addressBookUserItemView).DisableName();
            }

            if (downloadHeadIconImmediately) {
                ((AddressBookContactItemView) addressBookUserItemView).SetHeadIcon(businessUser.HeadIconDataUrl);
            } else {
                ((AddressBookContactItemView) addressBookUserItemView).SetHeadIconToDefault();
            }

            UpdateUserOnlineAndLocation();
        }

        /// <summary>
        /// Fills a message search row: the sender's name as title, the note content as subtitle,
        /// the send time, the sender's head icon and, for group or session chats, a member summary.
        /// A null chat logs an error and leaves the row untouched.
        /// </summary>
        public void SetMessage(IBusinessChat businessChat, string searchKeyword, bool downloadIconImmediately = false) {
            if (businessChat == null) {
                Debug.LogError("[AddressBookContactItemController][SetMessage] businessChat is null.");
                return;
            }

            this.businessChat = businessChat;

            ((AddressBookContactItemView) addressBookUserItemView).EnableName();
            ((AddressBookContactItemView) addressBookUserItemView).SetDisplayName(HighlightKeyword(businessChat.Note.Sender.Name, searchKeyword));
            ((AddressBookContactItemView) addressBookUserItemView).SetEmail(HighlightKeyword(businessChat.Note.Content, searchKeyword));

            // Looks up the sender's head icon among the chat members by IRI. If the sender is not
            // a member, the URL stays null and is not added below.
            var senderHeadIconUrl = (string) null;
            foreach (var itme in businessChat.Member.Data) {
                if (itme.Iri == businessChat.Note.Sender.Iri) {
                    senderHeadIconUrl = itme.HeadIconDataUrl;
                    break;
                }
            }

            // Both times are converted to local time, so the year comparison uses the viewer's
            // calendar. A message from this year shows like "03/14 02:05 PM"; an older one adds
            // the year, like "2021/03/14 02:05 PM".
            var messageDate = UnixMillisecondsToDateTime(businessChat.Note.CreateTime, true);
            var nowDate = UnixMillisecondsToDateTime(DateTimeOffset.Now.ToUnixTimeMilliseconds(), true);
            var displayTime = messageDate.Year == nowDate.Year ? messageDate.ToString("MM/dd hh:mm tt") : messageDate.ToString("yyyy/MM/dd hh:mm tt");
            ((AddressBookContactItemView) addressBookUserItemView).SetMessageTime(displayTime);

            if (string.IsNullOrEmpty(senderHeadIconUrl)) {
                Debug.LogError("[AddressBookContactItemController][SetSearchMessageItem] senderHeadIconUrl is null.");
            } else {
                bussinessChatHeadIconUrls.Add(senderHeadIconUrl);
            }

            if (downloadIconImmediately) {
                ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadUrls(bussinessChatHeadIconUrls);
            } else {
                ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadsToDefault(bussinessChatHeadIconUrls);
            }

            // Only group and session chats get a member summary; other chat types skip it.
            if (this.businessChat.Type.Equals(ChatType.Group_Chat) || this.businessChat.Type.Equals(ChatType.Session_Chat)) {
                // Collects the other members' names, leaving out entries named like the current
                // user, and sorts them alphabetically.
                List<string> memberNames = new List<string>();
                foreach (var itme in businessChat.Member.Data) {
                    if (!itme.Name.Equals(VRMeetingDataManager.instance.UsersData.Me.Profile.Name))
                        memberNames.Add(itme.Name);
                }
                memberNames.Sort();

                // The summary starts with a localized label and adds at most two names. With five
                // other members it reads label, A, B, +3; with two it reads label, A, B with no
                // counter.
                var memberInfo = memberNames.Count - 2 > 0 ? ", +" + (memberNames.Count - 2) : "";
                var memberText = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Search_Group_Member_You");
                for (int i = 0; i < memberNames.Count; i++) {
                    if (i >= 2)
                        break;
                    memberText += ", " + memberNames[i];
                }
                if (!string.IsNullOrEmpty(memberInfo)) {
                    memberText += memberInfo;
                }
                ((AddressBookContactItemView) addressBookUserItemView).SetGroupInfo(businessChat.Name, memberText);
            }

            // The status dot reflects the message sender, looked up by IRI, since no user is
            // stored for this row.
            UpdateUserOnlineAndLocation(businessChat.Note.Sender.Iri);
        }

        /// <summary>
        /// Fills a group or session chat row: the name with keyword marks, the member count in
        /// parentheses, and a subtitle chosen from matching members, the full member list or the
        /// last note. The status indicator is turned off.
        /// </summary>
        public void SetGroup(IBusinessChat businessChat, string searchKeyword, bool downloadIconImmediately = false) {
            if (businessChat == null) {
                Debug.LogError("[AddressBookContactItemController][SetGroup] businessChat is null.");
                return;
            }

            this.businessChat = businessChat;

            ((AddressBookContactItemView) addressBookUserItemView).EnableOnlineStatus(false);
            ((AddressBookContactItemView) addressBookUserItemView).EnableName();
            ((AddressBookContactItemView) addressBookUserItemView).SetDisplayName(HighlightKeyword(businessChat.Name, searchKeyword));
            ((AddressBookContactItemView) addressBookUserItemView).SetGroupSize(string.Format(string.Format("({0})", businessChat.Member.Data.Count)));

            // memberNames holds every member except those named like the current user.
            // matchMemberNames holds the ones whose name contains the keyword, ignoring case.
            List<string> memberNames = new List<string>();
            List<string> matchMemberNames = new List<string>();
            foreach (var itme in businessChat.Member.Data) {
                if (!itme.Name.Equals(VRMeetingDataManager.instance.UsersData.Me.Profile.Name)){
                    memberNames.Add(itme.Name);
                    if (itme.Name.IndexOf(searchKeyword, 0, StringComparison.OrdinalIgnoreCase) != -1) {
                        matchMemberNames.Add(itme.Name);
                    }
                }
            }

            // Session chats show a session icon in place of avatars. Other chats add every
            // member's head icon URL, including the current user's.
            if (businessChat.Type.Equals(ChatType.Session_Chat)) {
                ((AddressBookContactItemView) addressBookUserItemView).ShowSessionIcon();
            } else {
                foreach (var itme in businessChat.Member.Data) {
                    bussinessChatHeadIconUrls.Add(itme.HeadIconDataUrl);
                }

                if (downloadIconImmediately) {
                    ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadUrls(bussinessChatHeadIconUrls);
                } else {
                    ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadsToDefault(bussinessChatHeadIconUrls);
                }
            }

            // Subtitle priority: first the sorted matching member names, then the full member list
            // when the chat has no note IRI, otherwise the last note's content.
            if (matchMemberNames.Count > 0) {
                string pattern = string.Empty;
                matchMemberNames.Sort();
                for (int i = 0; i < matchMemberNames.Count; i++) {
                    pattern += matchMemberNames[i] + ", ";
                }
                // Drops the trailing ", " separator, so ["Ann", "Bob"] becomes "Ann, Bob" before
                // the keyword is marked.
                pattern = pattern.Substring(0, pattern.Length - 2);
                ((AddressBookContactItemView) addressBookUserItemView).SetEmail(HighlightKeyword(pattern, searchKeyword));
            } else if (string.IsNullOrEmpty(businessChat.Note.Iri)) {
                // Builds the localized label followed by every other member's name in sorted
                // order, with no limit on the count.
                var memberText = LanguageManager.Instance.GetTextValue("STRING_AddressBook2_Search_Group_Member_You");
                memberNames.Sort();
                for (int i = 0; i < memberNames.Count; i++) {
                    memberText += ", " + memberNames[i];
                }
                ((AddressBookContactItemView) addressBookUserItemView).SetEmail(memberText);
            } else {
                ((AddressBookContactItemView) addressBookUserItemView).SetEmail(businessChat.Note.Content);
            }
        }

        /// <summary>
        /// Converts Unix milliseconds to a DateTime, in local time when local is true and in UTC
        /// otherwise.
        /// </summary>
        public DateTime UnixMillisecondsToDateTime(long timestamp, bool local = false) {
            var dt = DateTimeOffset.FromUnixTimeMilliseconds(timestamp);

            if (local) {
                return dt.LocalDateTime;
            } else {
                return dt.UtcDateTime;
            }
        }

        /// <summary>
        /// for business chat, maybe delay a while to display avatar
        /// </summary>
        public void DisplayChatHeadIcons() {
            if (businessChat.Type.Equals(ChatType.Session_Chat))
                return;

            if (isDefaultChatHeadIcons) {
                isDefaultChatHeadIcons = false;
                ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadUrls(bussinessChatHeadIconUrls);
            }
        }

        /// <summary>
        /// Reverts a non-session chat row to default avatars, only if real icons are currently
        /// shown.
        /// </summary>
        public void DisplayDefaultChatHeadIcons() {
            if (businessChat.Type.Equals(ChatType.Session_Chat))
                return;

            if (!isDefaultChatHeadIcons) {
                isDefaultChatHeadIcons = true;
                ((AddressBookContactItemView) addressBookUserItemView).SetAvatarHeadsToDefault(bussinessChatHeadIconUrls);
            }
        }

        public void ShowSelectedBackground(bool show) {
            ((AddressBookContactItemView) addressBookUserItemView).ShowSelectedBackground(show);
        }

        public void UpdateUserData(IBusinessUser businessUser) {
        }

        /// <summary>
        /// Read when a chat row is selected and passed through to chatSelectedCallback.
        /// </summary>
        public bool NeedHighlight { get { return needHighlight; } set { needHighlight = value; } }

        /// <summary>
        /// Records when the press started, for OnUserPressed to measure against.
        /// </summary>
        public void OnPressDown() {
            downClickTime = Time.time;
        }

        /// <summary>
        /// Every release runs the click check; a release 0.2 seconds or more after the press does
        /// nothing.
        /// </summary>
        public void OnPressUp() {
            upClickTime = Time.time;
            OnUserPressed();
        }

        /// <summary>
        /// Selection prefers the stored user; a chat is only selected when no user is stored.
        /// </summary>
        private void OnUserPressed() {
            if (Time.time - downClickTime < clickDeltaTime) {
                if (businessUser != null) {
                    Debug.Log($"[AddressBookContactItemController][OnUserPressed] Select {SyncStringUtils.GetHideString(businessUser.Name, 3)}");
                    selectedCallback?.Invoke(businessUser);
                } else if (businessChat != null) {
                    Debug.Log($"[AddressBookContactItemController][OnUserPressed] Select {SyncStringUtils.GetHideString(businessChat.Name, 3)}");
                    chatSelectedCallback?.Invoke(businessChat, needHighlight);
                }
            }
        }

        /// <summary>
        /// Shows the status indicator, which SetGroup hides, and sets it to plain online or
        /// offline.
        /// </summary>
        public void SetOnlineStatus(bool online) {
            ((AddressBookContactItemView) addressBookUserItemView).EnableOnlineStatus(true);
            if (online) {
                ((AddressBookContactItemView) addressBookUserItemView).SetStatusOnline();
            } else {
                ((AddressBookContactItemView) addressBookUserItemView).SetStatusOffline();
            }
        }

        /// <summary>
        /// Hover handling works only for rows with a user while the contact-list tab is active.
        /// Entering the row cancels any pending hide, shows the profile dialog and raises
        /// hoverInCallback.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnUserItem = true;
                CancelInvoke("HideUserProfileDialog");
                ShowUserProfileDialog();
                hoverInCallback?.Invoke(businessUser);
            }
        }

        /// <summary>
        /// Leaving the row schedules the hide after 0.2 seconds, so moving onto the dialog or its
        /// button can cancel it before it runs.
        /// </summary>
        public void OnLastHandHoverExit(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnUserItem = false;
                Invoke("HideUserProfileDialog", 0.2f);
            }
        }

        /// <summary>
        /// Entering the dialog keeps it open by cancelling the pending hide. It does not call
        /// ShowUserProfileDialog, so the dialog must already be visible.
        /// </summary>
        public void OnFirstHandHoverEnterDialog(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnDialog = true;
                CancelInvoke("HideUserProfileDialog");
                hoverInCallback?.Invoke(businessUser);
            }
        }

        /// <summary>
        /// Leaving the dialog schedules the same delayed hide as leaving the row.
        /// </summary>
        public void OnLastHandHoverExitDialog(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnDialog = false;
                Invoke("HideUserProfileDialog", 0.2f);
            }
        }

        /// <summary>
        /// Entering the dialog's button cancels the pending hide, just like entering the dialog.
        /// </summary>
        public void OnFirstHandHoverEnterButton(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnButton = true;
                CancelInvoke("HideUserProfileDialog");
                hoverInCallback?.Invoke(businessUser);
            }
        }

        /// <summary>
        /// Leaving the button also schedules the delayed hide; whether it actually hides depends on
        /// the other two flags at that moment.
        /// </summary>
        public void OnLastHandHoverExitButton(Hand hand, CommonComponent.InputInfo info) {
            if (businessUser != null && PDSPanelAddressBookController.CurrentActiveTab == PDSPanelAddressBookController.ActiveTab.ContactList) {
                isHoverOnButton = false;
                Invoke("HideUserProfileDialog", 0.2f);
            }
        }

        /// <summary>
        /// Shows the dialog for the stored user if any of the three hover flags is set.
        /// </summary>
        private void ShowUserProfileDialog() {
            if (isHoverOnUserItem || isHoverOnDialog || isHoverOnButton) {
                addressBookUserItemView.ShowRsrMsgHeadIconUserProfileDialog(businessUser);
            }
        }

        /// <summary>
        /// Runs from the delayed Invoke and hides the dialog only if no hover flag was set again
        /// during the 0.2-second delay.
        /// </summary>
        private void HideUserProfileDialog() {
            if (!isHoverOnUserItem && !isHoverOnDialog && !isHoverOnButton) {
                addressBookUserItemView.HideRsrMsgHeadIconUserProfileDialog();
            }
        }
    }
}
