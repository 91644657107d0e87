/*
 * Drives the user profile panel for one IBusinessUser. SetUser fills UserProfileView from the user
 * object, then sends an online-status request and a user-info request for that user's Iri. When
 * the info reply yields a user id, a coroutine polls private-talk availability every 0.2 seconds
 * to turn the call button on or off. While the component is enabled it also listens for
 * online-status change events and applies only those that match the shown user's Iri.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FriendGraph;
using FriendGraph.Business;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph.Business;
using VRMeeting.PrivateTalk;
using VRMeeting.Users;
using VRMeeting.Altatro.BusinessCommunity;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class UserProfileController : MonoBehaviour
    {
        /// <summary>
        /// User profile view
        /// </summary>
        [SerializeField]
        private UserProfileView userProfileView;

        /// <summary>
        /// Start chat callback
        /// </summary>
        public Action<IBusinessUser> startChatCallback;

        /// <summary>
        /// Private talk user id
        /// </summary>
        private string userId;

        /// <summary>
        /// Check private talk coroutine
        /// </summary>
        private Coroutine checkPrivateTalkCoroutine;

        /// <summary>
        /// Business user
        /// </summary>
        private IBusinessUser businessUser;

        private void OnEnable()
        {
            // The call button starts disabled every time the panel is enabled; only the polling
            // coroutine turns it back on.
            this.userProfileView.SetCallBtnEnable(false);

            // Paired with StopListeningEvent in OnDisable, so each enable/disable cycle registers
            // and removes the handler once.
            EventBus.StartListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);
        }

        private void OnDisable()
        {
            // Stops availability polling while the panel is hidden; clearing the field marks it as
            // not running for SetUser.
            if (checkPrivateTalkCoroutine != null)
            {
                StopCoroutine(checkPrivateTalkCoroutine);
                checkPrivateTalkCoroutine = null;
            }

            EventBus.StopListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);
        }

        private void OnBusinessFriendGraphOtherUserOnlineStatusChanged(BusinessFriendGraphOtherUserOnlineStatusChanged businessFriendGraphOtherUserOnlineStatusChanged)
        {
            // With no user set, or for another user's Iri, the event is ignored. A UserStatus
            // value is passed to the view as the matching OnlineStatus value; any other value only
            // logs and leaves the shown status unchanged.
            if (businessUser != null && businessFriendGraphOtherUserOnlineStatusChanged.userIri== businessUser.Iri)
            {
                switch (businessFriendGraphOtherUserOnlineStatusChanged.onlineStatusType)
                {
                    case UserStatus.Online:
                        userProfileView.SetOnlineStatus(OnlineStatus.Online);
                        break;
                    case UserStatus.Offline:
                        userProfileView.SetOnlineStatus(OnlineStatus.Offline);
                        break;
                    case UserStatus.BeRightBack:
                        userProfileView.SetOnlineStatus(OnlineStatus.BeRightBack);
                        break;
                    case UserStatus.Busy:
                        userProfileView.SetOnlineStatus(OnlineStatus.Busy);
                        break;
                    case UserStatus.DoNotDisturb:
                        userProfileView.SetOnlineStatus(OnlineStatus.DoNotDisturb);
                        break;
                    default:
                        Debug.LogError($"[UserProfileController][OnBusinessFriendGraphOtherUserOnlineStatusChanged] onlineStatusType is not supported: {businessFriendGraphOtherUserOnlineStatusChanged.onlineStatusType}");
                        break;
                }
            }
        }
        
        /// <summary>
        /// Shows the profile of the user and asks for its online status and picture.
        /// </summary>
        public void SetUser(IBusinessUser user)
        {
            // Assigned before the null check, so after a null user the status-change handler
            // ignores all events.
            businessUser = user;
            if (user == null)
            {
                Debug.LogError("[UserProfileController][SetUser] user is null");
                return;
            }
            // Only one polling coroutine may run; stopping the previous user's keeps it from
            // driving the call button until the new info reply starts a fresh one.
            if (checkPrivateTalkCoroutine != null)
            {
                StopCoroutine(checkPrivateTalkCoroutine);
                checkPrivateTalkCoroutine = null;
            }

            // The view is filled at once from the user object with the call button off; the two
            // replies below may later replace the status and head icon.
            userProfileView.SetText(user.Name, user.Title, user.Email);
            userProfileView.SetHeadIcon(user.HeadIconDataUrl);
            userProfileView.SetOnlineStatus(user.OnlineStatus);
            userProfileView.SetCallBtnEnable(false);

            // Both requests take a one-element array holding only the Iri, so each reply's first
            // entry belongs to this user. The status request also sends "vfb" and the current time
            // in Unix milliseconds.
            IUser[] users = new IUser[] { new FriendGraph.Model.UserInfo() { Iri = user.Iri } };
            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(users, "vfb", DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                OnGetUsersOnlineStatusCompleted, OnGetUsersOnlineStatusFailed);
            VRMeetingVFBCommunityManager.instance.GetUsersInfoListWithAvatarIconUrl(users, "vfb", OnGetUsersInfoCompleted, OnGetUsersInfoFailed);
        }

        /// <summary>
        /// 使用者profile畫面選則傳訊按鈕
        /// </summary>
        public void OnSendMessagePressed()
        {
            Debug.Log("[UserProfileController][SendMessagePress]");
            // The new-chat event is raised only when the chat list is reported as the active chat
            // page; otherwise the press only logs.
            if (PDSPanelAddressBookController.isChatPage(PDSPanelAddressBookController.ActiveChatPage.ChatList))
            {
                EventBus.TriggerEvent(new BusinessFriendGraphNewChat(businessUser));
            }
        }   


        /// <summary>
        /// 使用者profile畫面選則呼叫按鈕
        /// </summary>
        public void OnCallPressed()
        {
            Debug.Log("[UserProfileController][CallPress]");
            CommonComponent.EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
        }

        /// <summary>
        /// Coroutine check private talk state
        /// </summary>
        private IEnumerator CoroutineCheckPrivateTalkState()
        {
            while (true) 
            {
                // The wait comes first, so the button is first updated 0.2 seconds after polling
                // starts. The loop never ends on its own; SetUser or OnDisable stops it.
                yield return new WaitForSeconds(0.2f);

                bool isEnable = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(userId);
                userProfileView.SetCallBtnEnable(isEnable);
            }
        } 

        /// <summary>
        /// Callback of the online status request failed
        /// </summary>
        /// <param name="session">Session</param>
        /// <param name="requestTime">Request time</param>
        /// <param name="errorResponse">Error response</param>
        private void OnGetUsersOnlineStatusFailed(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse)
        {
            Debug.LogError("[UserProfileController][SetUser] GetUsersOnlineLocationsAndStatuses error: " + errorResponse.Msg);
            // A failed request shows the user as offline instead of keeping the status taken from
            // the user object.
            userProfileView.SetOnlineStatus("offline");
        }

        /// <summary>
        /// Callback of the online status request completed
        /// </summary>
        /// <param name="session">Session</param>
        /// <param name="requestTime">Request time</param>
        /// <param name="response">Response</param>
        private void OnGetUsersOnlineStatusCompleted(BusinessFriendGraphSession session, long requestTime, IDatas<IUserOnLineInfoStatus> response)
        {
            // Reads the first entry, the single user asked for in SetUser.
            userProfileView.SetOnlineStatus(response.Data[0].OnlineStatus);
        }

        /// <summary>
        /// Callback of the users info request failed
        /// </summary>
        /// <param name="errorResponse">Error response</param>
        internal static void OnGetUsersInfoFailed(ErrorResponse errorResponse)
        {
            Debug.LogError("[UserProfileController][SetUser] GetUsersInfoListWithAvatarIconUrl error: " + errorResponse.Msg);
        }

        /// <summary>
        /// Callback of the users info request completed
        /// </summary>
        /// <param name="userProfiles">User profiles</param>
        private void OnGetUsersInfoCompleted(List<FriendGraph.Model.UserProfile> userProfiles)
        {
            // The profile's head icon replaces the one from the user object. The private-talk id
            // is the profile's UserId when present, else an account looked up from the Iri.
            // Without an id no polling starts, so the call button stays disabled.
            if (userProfiles != null && userProfiles.Count > 0)
            {
                Debug.Log($"[UserProfileController][SetUser] GetUsersInfoListWithAvatarIconUrl count: {userProfiles.Count}");
                userProfileView.SetHeadIcon(userProfiles[0].HeadIconDataUrl);

                userId = !string.IsNullOrEmpty(userProfiles[0].UserId)
                    ? userProfiles[0].UserId
                    : VRMeetingVFBCommunityManager.instance.GetBRARIBEXAccountByIri(userProfiles[0].Iri);

                if (string.IsNullOrEmpty(userId))
                {
                    Debug.LogError("[UserProfileController][SetUser] userId is null or empty");
                    return;
                }

                checkPrivateTalkCoroutine = StartCoroutine(CoroutineCheckPrivateTalkState());
                return;
            }

            // A null or empty list also ends here and leaves the call button disabled.
            Debug.LogError("[UserProfileController][SetUser] GetUsersInfoListWithAvatarIconUrl count is 0");
        }
    }
}
