/*
 * Sends instant invitations to several address-book members at once and manages the pending
 * invitations that result. inviteMultipleFriends fetches fresh online statuses, writes them onto
 * the members, then hands off to checkInvitedMultipleFriendsStatus. That method narrows the list
 * in three stages: not in my room, on the friend list, then online. When a stage leaves nobody it
 * shows a dialog and reports false. Otherwise it builds one request per remaining member for the
 * RTM multiple-invite handler. Every public entry point fetches that handler from
 * SyncRTMUserManager on each call, and logs and gives up when it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using Newtonsoft.Json;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;
using VRMeeting.Users;
using VRMeeting.PDS.UI.Panel.VFB;
using UserRelationship = FriendGraph.Model.UserRelationship;

namespace VRMeeting.PDS.UI.Panel
{
    public class AddressBookMultipleInviteController : MonoBehaviour
    {
        /// <summary>
        /// Opens every confirmation dialog shown here; each dialog's OK button is routed to
        /// OnDlgOkPress, which closes it again.
        /// </summary>
        [SerializeField] private AddressBookDialogManager addressBookDialogManager = null;
        /// <summary>
        /// Used only by the notification's view button, to switch the address book to its pending
        /// requests tab.
        /// </summary>
        [SerializeField] private PDSPanelAddressBookController pDSPanelAddressBookController = null;

        /// <summary>
        /// Asynchronous: it returns before any invitation goes out. completedCallback receives true
        /// only when invitations were handed to the RTM handler, and false on a lookup failure or
        /// when filtering leaves nobody.
        /// </summary>
        public void inviteMultipleFriends(List<IUserRelationship> groupMemberList, bool fromGroup, Action<bool> completedCallback)
        {
            Debug.Log($"[AddressBookMultipleInviteController][inviteMultipleFriends] {groupMemberList.Count}, {fromGroup}");

            // Copies the members into an IUser array for the status lookup; the order of this
            // array is what later maps each status back onto its member.
            IUser[] allFriend = new IUser[groupMemberList.Count];
            for (int i = 0; i < groupMemberList.Count; i++)
            {
                allFriend[i] = groupMemberList.ElementAt(i);
            }

            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(
                allFriend,
                "vvh",
                DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                delegate (List<UserOnLineLocationInfo> infos, long reqTime)
                {
                    // Statuses are written back by position, so this relies on infos holding at
                    // least one entry per member, in the same order as groupMemberList. The
                    // members are updated in place, so the caller's objects carry the new status
                    // afterwards.
                    for (int i = 0; i < groupMemberList.Count; i++)
                    {
                        groupMemberList.ElementAt(i).OnlineStatus = infos.ElementAt(i).OnlineStatus;
                    }

                    // Runs only after the statuses are fresh, since checkMemberIsOnline reads
                    // OnlineStatus from these same objects.
                    checkInvitedMultipleFriendsStatus(groupMemberList, fromGroup, completedCallback);
                },
                delegate (FriendGraphSession session, long reqTime, ErrorResponse errorResponse)
                {
                    Debug.LogError("[AddressBookMultipleInviteController][inviteMultipleFriends][OnFailed] " + errorResponse.Msg);
                    // No dialog is shown when the status lookup fails; the caller learns of it
                    // only through the callback.
                    completedCallback?.Invoke(false);
                });
        }

        /// <summary>
        /// Can also be called directly, but then checkMemberIsOnline works on whatever OnlineStatus
        /// the members already carry. Each filter narrows the previous stage's output. With 5
        /// members, where 1 shares my room, 1 is not a friend and 1 is offline, 2 invitations go
        /// out and the partial-failure warning is considered.
        /// </summary>
        public void checkInvitedMultipleFriendsStatus(List<IUserRelationship> groupMemberList, bool fromGroup, Action<bool> completedCallback)
        {
            Debug.Log($"[AddressBookMultipleInviteController][checkInvitedMultipleFriendsStatus] {groupMemberList.Count}");
            // An empty input reports false without showing any dialog.
            if (groupMemberList.Count == 0)
            {
                Debug.Log("[AddressBookMultipleInviteController][checkInvitedMultipleFriendsStatus] group list is zero.");
                completedCallback?.Invoke(false);
                return;
            }

            // The room check runs first, so the everyone-is-here dialog takes precedence over the
            // friend and online dialogs.
            List<IUserRelationship> list = checkMemberNotWithMe(groupMemberList);
            if (list.Count == 0)
            {
                // "Unable to send invitation. You and everyone in your group are in the same room."
                showEveryOneWithMeDlg();
                completedCallback?.Invoke(false);
                return;
            }

            // The not-friend stage and the offline stage share one failure dialog.
            list = checkMemberIsFriend(list);
            if (list.Count == 0)
            {
                //"Unable to send invitation. You and your friend are not friends, or they are offline."
                showNoFriendsOrOnlineDlg();
                completedCallback?.Invoke(false);
                return;
            }

            list = checkMemberIsOnline(list);
            if (list.Count == 0)
            {
                //"Unable to send invitation. You and your friend are not friends, or they are offline."
                showNoFriendsOrOnlineDlg();
                completedCallback?.Invoke(false);
                return;
            }

            // Compares against the original input, so a member dropped by any of the three filters
            // counts. With 4 members and 3 survivors the difference is 1. The warning itself only
            // appears while the first-time flag checked in showFirstTimeInvitationSomeFailedDlg is
            // still set.
            if (groupMemberList.Count - list.Count >= 1)
            {
                //[Multiple invitation] part of the failure.
                showFirstTimeInvitationSomeFailedDlg();
            }

            List<InvitationRequestData> requestDataList = new List<InvitationRequestData>();

            foreach (var user in list)
            {
                InvitationRequestData requestData = new InvitationRequestData();
                // The invitee is addressed by the account mapped from the member's Iri. The
                // content records whether the invitation came from a group or from a single
                // friend.
                requestData.inviteeAccount = VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri);
                requestData.invitationContent = VRMeetingAddressBookDataManager.instance.GetInstantInviteData(user.Iri, user.PreferredUsername, fromGroup ? VRMeetingAddressBookDataManager.IsWhoInvitingMeTrigger.inviteGroup : VRMeetingAddressBookDataManager.IsWhoInvitingMeTrigger.friend);

                requestDataList.Add(requestData);
            }

            // The handler is fetched only after the dialogs above. A missing handler is therefore
            // reported by a log and a false callback rather than by a dialog.
            var inviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();

            if (inviteHandler != null)
            {
                inviteHandler.InviteUsers(requestDataList);

                // The toast count is the number of requests handed over, not the original member
                // count.
                showNotification(list.Count);

                completedCallback?.Invoke(true);
            }
            else
            {
                Debug.LogError("[AddressBookMultipleInviteController][checkInvitedMultipleFriendsStatus] RTM handler is null");
                completedCallback?.Invoke(false);
            }
        }

        /// <summary>
        /// Cancels every pending invitation on the handler, then removes them from its list.
        /// Nothing is done beyond a log when the handler is null.
        /// </summary>
        public void CancelAllInvite()
        {
            Debug.Log("[AddressBookMultipleInviteController][CancelAllInvite]");

            var inviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (inviteHandler != null)
            {
                inviteHandler.CancelAllInvite();

                inviteHandler.RemoveAllInvitation();
            }
            else
            {
                Debug.LogError("[AddressBookMultipleInviteController][CancelAllInvite] RTM handler is null");
            }
        }

        /// <summary>
        /// Cancels and removes invitations one member at a time, mapping each Iri to its invitee
        /// account the same way the sending side does.
        /// </summary>
        public void CancelInvite(List<IUserRelationship> groupMemberList)
        {
            Debug.Log($"[AddressBookMultipleInviteController][CancelInvite] {groupMemberList.Count}");
            if (groupMemberList.Count == 0)
            {
                Debug.Log("[AddressBookMultipleInviteController][CancelInvite] group list is zero.");
                return;
            }

            var inviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (inviteHandler == null)
            {
                Debug.LogError("[AddressBookMultipleInviteController][CancelInvite] RTM handler is null");
                return;
            }

            foreach (var user in groupMemberList)
            {
                inviteHandler.CancelInvite(VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri));

                inviteHandler.RemoveInvitation(VRMeetingAddressBookDataManager.instance.GetBRARIBEXAccountByIri(user.Iri));
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the handler is missing;
        /// checkUserPendingInvitationState tests for that.
        /// </summary>
        public List<InvitationData> getPendingInvitationData()
        {
            var inviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (inviteHandler == null)
            {
                Debug.LogError("[AddressBookMultipleInviteController][getPendingInvitationData] RTM handler is null");
                return null;
            }

            return inviteHandler.GetInvitationDatas();
        }

        /// <summary>
        /// True only when the first invitation whose invitee maps back to the user's Iri is still
        /// in the inviting state. A match in any other state ends the search with false, even if a
        /// later entry also matches. Usernames are passed through SyncStringUtils.GetHideString
        /// before logging.
        /// </summary>
        public bool checkUserPendingInvitationState(IUserRelationship user)
        {
            Debug.Log("[AddressBookMultipleInviteController][checkUserPendingInvitationState] " + SyncStringUtils.GetHideString(user.PreferredUsername, 3));

            var result = false;

            var invitationDatas = getPendingInvitationData();
            if (invitationDatas != null)
            {
                foreach (var invitationData in invitationDatas)
                {
                    if (user.Iri == VRMeetingAddressBookDataManager.instance.GetUserIriByBRARIBEXAccount(invitationData.inviteeAccount))
                    {
                        if (invitationData.invitationState != InvitationData.InvitationState.inviting)
                        {
                            break;
                        }

                        result = true;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            Debug.Log($"[AddressBookMultipleInviteController][checkUserPendingInvitationState] {result}, {SyncStringUtils.GetHideString(user.PreferredUsername, 3)}");

            return result;
        }


        /// <summary>
        /// Keeps the members for whom AreIAndFriendAtSameRoom is false, preserving input order.
        /// </summary>
        private List<IUserRelationship> checkMemberNotWithMe(List<IUserRelationship> groupMemberList)
        {
            Debug.Log("[AddressBookMultipleInviteController][checkMemberWithMe]");
            List<IUserRelationship> list = new List<IUserRelationship>();
            foreach (IUserRelationship groupMember in groupMemberList)
            {
                if (!AreIAndFriendAtSameRoom(groupMember))
                {
                    list.Add(groupMember);
                }
            }
            return list;
        }

        /// <summary>
        /// Matches by PreferredUsername against the community data of each user in the current
        /// room's online list. Returns false when there is no users data or the list is empty.
        /// </summary>
        private bool AreIAndFriendAtSameRoom(IUserRelationship user)
        {
            bool result = false;

            if (VRMeetingDataManager.instance.UsersData != null)
            {
                User[] onlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
                if (onlineUsers != null && onlineUsers.Length != 0)
                {
                    foreach (var onlineUser in onlineUsers)
                    {
                        try
                        {
                            // Each entry is parsed from its JSON CommunityUserData. An entry that
                            // fails to parse is logged and skipped, so one bad entry does not stop
                            // the search.
                            var communityUserInfo = JsonConvert.DeserializeObject<UserRelationship>(onlineUser.CommunityUserData);
                            if (communityUserInfo.PreferredUsername == user.PreferredUsername)
                            {
                                result = true;
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[AddressBookMultipleInviteController][AreIAndFriendAtSameRoom] Failed to deserialize CommunityUserData of " + SyncStringUtils.GetHideString(onlineUser.Profile.Name, 1) + ". Message: " + e.Message + ".");
                        }
                    }
                }
            }

            Debug.Log($"[AddressBookMultipleInviteController][AreIAndFriendAtSameRoom] I and friend are at same room: {result}");

            return result;
        }

        /// <summary>
        /// Keeps members whose Iri appears in the address book's FriendList. The inner loop does
        /// not break, so a member is added once per matching friend entry.
        /// </summary>
        private List<IUserRelationship> checkMemberIsFriend(List<IUserRelationship> groupMemberList)
        {
            Debug.Log("[AddressBookMultipleInviteController][checkMemberIsFriend]");
            List<IUserRelationship> list = new List<IUserRelationship>();
            foreach (var groupMember in groupMemberList)
            {
                foreach (var friend in VRMeetingAddressBookDataManager.instance.FriendList)
                {
                    if (groupMember.Iri == friend.Iri)
                    {
                        list.Add(groupMember);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Keeps only members whose OnlineStatus is exactly the string "online", compared
        /// case-sensitively. Every member's status is logged, whether it is kept or not.
        /// </summary>
        private List<IUserRelationship> checkMemberIsOnline(List<IUserRelationship> groupMemberList)
        {
            Debug.Log("[AddressBookMultipleInviteController][checkMemberIsOnline]");
            List<IUserRelationship> list = new List<IUserRelationship>();
            foreach (var groupMember in groupMemberList)
            {
                if (groupMember.OnlineStatus.Equals("online"))
                {
                    list.Add(groupMember);
                }
                Debug.Log("[AddressBookMultipleInviteController][checkMemberIsOnline] " + SyncStringUtils.GetHideString(groupMember.Name, 3) + ", " + groupMember.OnlineStatus);
            }
            return list;
        }


        /// <summary>
        /// Shared by the not-friend and offline stages; its content key covers everyone being
        /// either offline or not a friend.
        /// </summary>
        private void showNoFriendsOrOnlineDlg()
        {
            Debug.Log("[AddressBookMultipleInviteController][showNoFriendsOrOnlineDlg]");
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Invite_Fail_Sent_By_Offline_Not_Friend_Title_Dialog",
                "",
                "STRING_AddressBook_Invite_Fail_Sent_By_Everyone_Either_Offline_Not_Friend_Content_Dialog",
                "",
                "STRING_MessageMenu_Btn_OK",
                "",
                "",
                "",
                OnDlgOkPress);
        }

        /// <summary>
        /// Shown when every member is in my room. It uses the same title key as the other failure
        /// dialogs, with a different content key.
        /// </summary>
        private void showEveryOneWithMeDlg()
        {
            Debug.Log("[AddressBookMultipleInviteController][showEveryOneWithMeDlg]");
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Invite_Fail_Sent_By_Offline_Not_Friend_Title_Dialog",
                "",
                "STRING_AddressBook_Invite_Fail_Sent_By_Everyone_Is_Here_Content_Dialog",
                "",
                "STRING_MessageMenu_Btn_OK",
                "",
                "",
                "",
                OnDlgOkPress);
        }

        /// <summary>
        /// Single-user variant of the failure dialog, with the same title and a per-user content
        /// key.
        /// </summary>
        private void showUnableToSendOneUserMeDlg()
        {
            Debug.Log("[AddressBookMultipleInviteController][showUnableToSendOneUserMeDlg]");
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Invite_Fail_Sent_By_Offline_Not_Friend_Title_Dialog",
                "",
                "STRING_AddressBook_Invite_Fail_Sent_By_Offline_Not_Friend_Content_Dialog",
                "",
                "STRING_MessageMenu_Btn_OK",
                "",
                "",
                "",
                OnDlgOkPress);
        }

        /// <summary>
        /// The content here needs a count, so the localized text is formatted first and passed as
        /// the fourth argument, with the third left empty. The other dialogs pass a content key in
        /// the third argument instead. With numbers at 3, the string's format placeholder is filled
        /// with 3.
        /// </summary>
        private void showUnableToSendMoreUsersMeDlg(int numbers)
        {
            Debug.Log($"[AddressBookMultipleInviteController][showUnableToSendMoreUsersMeDlg] {numbers}");
            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Invite_Fail_Sent_By_Offline_Not_Friend_Title_Dialog",
                "",
                "",
                string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Fail_Sent_By_Num_Offline_Not_Friend_Content_Dialog"), numbers),
                "STRING_MessageMenu_Btn_OK",
                "",
                "",
                "",
                OnDlgOkPress);
        }

        /// <summary>
        /// One-time warning: the saved flag is cleared and pushed to the server before the dialog
        /// opens. Later partial failures then return early without a dialog.
        /// </summary>
        private void showFirstTimeInvitationSomeFailedDlg()
        {
            Debug.Log($"[AddressBookMultipleInviteController][showFirstTimeInvitationSomeFailedDlg] first time: {VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeSendFriendMultipleInvitationWithSomeFailed}");

            if (!VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeSendFriendMultipleInvitationWithSomeFailed)
            {
                return;
            }
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.FirstTimeSendFriendMultipleInvitationWithSomeFailed = false;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();

            addressBookDialogManager.OpenCommonConfirmOrcancelDialog(
                "STRING_AddressBook_Dialog_Send_Multiple_Invitations_First_Time_Warning_Title",
                "",
                "STRING_AddressBook_Dialog_Send_Multiple_Invitations_First_Time_Warning_Message",
                "",
                "STRING_MessageMenu_Btn_OK",
                "",
                "",
                "",
                OnDlgOkPress);
        }

        /// <summary>
        /// Every dialog opened here closes through this handler, so OK only dismisses the dialog
        /// and triggers nothing further.
        /// </summary>
        private void OnDlgOkPress()
        {
            Debug.Log("[AddressBookMultipleInviteController][OnDlgOkPress]");
            addressBookDialogManager.CloseDialog();
        }

        /// <summary>
        /// Picks the singular toast when exactly one invitation went out. Otherwise it formats the
        /// count into the plural text; 3 gives the plural string with 3 substituted.
        /// </summary>
        private void showNotification(int numbers)
        {
            string addressBookTip = "";
            string viewBtnText = "";
            if (numbers == 1)
            {
                addressBookTip = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Chat_Invite_1_Sent_Toast");
            }
            else
            {
                addressBookTip = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_Invite_Sent_Num_Invition_Toast"), numbers);
            }

            viewBtnText = LanguageManager.Instance.GetTextValue("STRING_AddressBook_Notification_View_Pending_Requests_Btn");

            // The notification's view button opens the pending requests tab; its close button only
            // logs.
            EventBus.TriggerEvent(new Altatro.VFB.Events.CreateOmniCommonButtonNotificationEvent(
                addressBookTip,
                viewBtnText,
                (inObj) =>
                {
                    Debug.Log("[AddressBookMultipleInviteController][OnClickViewPendingListBtn]");
                    pDSPanelAddressBookController.OnPendingRequestTabPress();
                },
                OnClickCloseBtn,
                null,
                TimeUtils.TimeUtility.GetCurTimeStamp() + 5 // keep 5 second
                ));

            void OnClickCloseBtn()
            {
                Debug.Log("[AddressBookMultipleInviteController][OnClickCloseBtn]");
            }
        }
    }
}
