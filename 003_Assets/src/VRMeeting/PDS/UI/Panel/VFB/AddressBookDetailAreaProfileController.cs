/*
 * Drives the profile half of an address-book detail area: SetUser stores the chosen business user,
 * resets the view, and asks the community manager for a profile, whose snapshot image and online
 * status and location then fill the view through asynchronous callbacks. Every callback compares
 * the user it was started for with the shared currentUser field, so answers that arrive after
 * another user was picked are dropped. OnEnable and OnDisable add and remove the same set of RTM
 * invite callbacks and EventBus listeners. Online status reaches the view in two forms: a
 * UserStatus value from friend-graph events, and a status string from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using CommonComponent;
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.AgoraRtm;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Events.FriendGraph.Business;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.NetworkConnectivityMonitor;
using VRMeeting.Rooms;
using VRMeeting.Tutorial.Event;
using VRMeeting.Users;
using VRMeeting.Altatro.BusinessCommunity;
using UserStatus = VRMeeting.Users.UserStatus;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookDetailAreaProfileController : MonoBehaviour
    {
        [SerializeField] AddressBookDetailAreaView addressBookDetailAreaView;

        /// <summary>
        /// Called by OnBackButtonPress with the user on show; it stays null until a caller assigns
        /// it, and ClearCallbacks sets it back to null.
        /// </summary>
        public Action<IBusinessUser> backCallback = null;

        IEnumerator generateFriendFriendsListCoroutine = null;

        List<AddressBookContactItemController> friendFriendsGameObjectList = new List<AddressBookContactItemController>();

        /// <summary>
        /// Set only by SetUser; the profile, download and status callbacks read it to tell whether
        /// their answer still belongs to the user on screen.
        /// </summary>
        IBusinessUser currentUser = null;

        /// <summary>
        /// Matches by PreferredUsername alone, not by Iri, and needs currentUser to be set before
        /// it is called.
        /// </summary>
        private bool IsTargetUser(IBusinessUser user)
        {
            if (this.currentUser.PreferredUsername != user.PreferredUsername)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The subscriptions below are mirrored one for one in OnDisable, so a disabled panel gets
        /// no RTM or EventBus callbacks; the same method groups must be passed to both sides for
        /// removal to match.
        /// </summary>
        public void OnEnable()
        {
            // Refreshes the view's text each time the panel is shown, so a language change made
            // while it was hidden takes effect.
            ChangeProfileViewLanguage();

            SyncRTMUserManager.instance.RegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess,
                        OnJoinChannelFail, null, null, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);

            EventBus.StartListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);

            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);

            EventBus.StartListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StartListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);
        }

        private void OnDisable()
        {
            SyncRTMUserManager.instance.UnRegisterInviteCallback(OnPropertyChangedCalback, OnJoinChannelSuccess,
                        OnJoinChannelFail, null, null, OnConnectionConnected, OnConnectionDisconnected, OnOwnerLeftChannel);

            EventBus.StopListeningEvent<SettingPanelOpenCloseEvent>(OnSettingPanelOpenCloseEvent);

            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoom);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStop);

            EventBus.StopListeningEvent<FriendGraphFriendListUpdateItem>(OnFriendGraphFriendListUpdateItem);
            EventBus.StopListeningEvent<BusinessFriendGraphOtherUserOnlineStatusChanged>(OnBusinessFriendGraphOtherUserOnlineStatusChanged);
        }

        #region VFB Event

        /// <summary>
        /// Only acts while the Chat tab is active and only when the event's userIri equals the Iri
        /// of the user on show; events for other users are ignored.
        /// </summary>
        private void OnBusinessFriendGraphOtherUserOnlineStatusChanged(BusinessFriendGraphOtherUserOnlineStatusChanged arg1)
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) && arg1 != null)
            {
                if(currentUser != null && currentUser.Iri != null && arg1.userIri == currentUser.Iri)
                {
                    this.UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
                    this.UpdateUserProfileButtons(arg1.onlineStatusType, arg1.Locations);
                };
            }
        }

        /// <summary>
        /// Maps the enum form of a status onto the view; any value not listed logs a warning and
        /// shows the unknown state. Unlike the string overload below, it leaves the location text
        /// as it is.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType)
        {
            switch (onlineStatusType)
            {
                case UserStatus.Online:
                    addressBookDetailAreaView.SetProfileStatusOnline();
                    break;
                case UserStatus.Busy:
                    addressBookDetailAreaView.SetProfileStatusBusy();
                    break;
                case UserStatus.Offline:
                    addressBookDetailAreaView.SetProfileStatusOffline();
                    break;
                case UserStatus.BeRightBack:
                    addressBookDetailAreaView.SetProfileStatusBeRightBack();
                    break;
                case UserStatus.DoNotDisturb:
                    addressBookDetailAreaView.SetProfileStatusDoNotDistrub();
                    break;
                default:
                    Debug.LogWarning($"[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                    addressBookDetailAreaView.SetProfileStatusUnknown();
                    break;
            }
        }

        private void UpdateUserProfileButtons(UserStatus onlineStatusType, IUserLocation[] Locations)
        {
        }

        #endregion

        /// <summary>
        /// Passes an RTM channel callback on to other listeners as a
        /// BusinessFriendInviteCallbackEvent carrying the user on show and the callback's name.
        /// </summary>
        private void NotifyInviteCB(string callbackName)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][NotifyInviteCB] {callbackName}");
            EventBus.TriggerEvent(new BusinessFriendInviteCallbackEvent(currentUser, callbackName));
        }

        public void ChangeProfileViewLanguage()
        {
            addressBookDetailAreaView.ChangeProfileViewLanguage();
        }

        public void EnableEmptyProfileUI(PDSPanelAddressBookController.ActiveTab tab)
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(tab);
        }

        /// <summary>
        /// The view is reset to a blank profile with the loading animation before the request is
        /// sent, so the previous user's name, image and avatar never stay visible while the new
        /// profile loads.
        /// </summary>
        public void SetUser(PDSPanelAddressBookController.ActiveTab tab, IBusinessUser user)
        {
            currentUser = user;

            addressBookDetailAreaView.DisableDefaultAvatarImage();
            addressBookDetailAreaView.EnableAvatarLoadingAnim();
            addressBookDetailAreaView.SetProfileUser("", "", "", null);
            addressBookDetailAreaView.SetTargetUser(currentUser);

            // The answer arrives later; GetUserProfile's callbacks check currentUser again, since
            // SetUser may have been called for someone else by then.
            GetUserProfile(tab, currentUser);
        }

        /// <summary>
        /// Only the back callback is cleared; the event and RTM subscriptions stay tied to OnEnable
        /// and OnDisable.
        /// </summary>
        public void ClearCallbacks()
        {
            backCallback = null;
        }

        /// <summary>
        /// True only when session and room data exist, the signed-in account created the current
        /// room, and that room is a personal office.
        /// </summary>
        bool AmIAtSelfHome()
        {
            bool result = false;

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator) && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
                result = true;

            Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at self home: {result}");
            return result;
        }

        /// <summary>
        /// The creator test is a substring match: the room's creator string only has to occur
        /// somewhere inside user.Iri, together with the room being a personal office.
        /// </summary>
        bool AmIAtFriendHome(IBusinessUser user)
        {
            bool result = false;

            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && user.Iri.Contains(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                result = true;

            Debug.Log($"[AddressBookDetailAreaProfileController][AmIAtSelfHome] Am I at friend home: {result}");
            return result;
        }

        /// <summary>
        /// Walks every online user, reads each one's CommunityUserData JSON as an IBusinessUser and
        /// stops at the first whose PreferredUsername equals the given user's.
        /// </summary>
        bool AreIAndFriendAtSameRoom(IBusinessUser user)
        {
            bool result = false;

            if (VRMeetingDataManager.instance.UsersData != null)
            {
                User[] allOnlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;

                if (allOnlineUsers != null && allOnlineUsers.Length > 0)
                {
                    foreach (User onlineUser in allOnlineUsers)
                    {
                        // A parse failure for one entry is logged with a masked name and the loop
                        // carries on with the next user, so one bad record cannot stop the search.
                        try
                        {
                            var me = Newtonsoft.Json.JsonConvert.DeserializeObject<IBusinessUser>(onlineUser.CommunityUserData);

                            if (me.PreferredUsername == user.PreferredUsername)
                            {
                                result = true;
                                break;
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError($"[AddressBookDetailAreaProfileController][AreIAndFriendAtSameRoom] Failed to deserialize CommunityUserData of {SyncStringUtils.GetHideString(onlineUser.Profile.Name, 1)}. Message: {e.Message}.");
                        }
                    }
                }
            }

            Debug.Log($"[AddressBookDetailAreaProfileController][AreIAndFriendAtSameRoom] I and friend are at same room: {result}");
            return result;
        }

        /// <summary>
        /// The local player is counted as one extra user beside AllOnlineUsers. With a limit of 4
        /// and two others online, 3 &lt; 4 gives false; with three others, 4 is not below 4, so the
        /// room counts as full.
        /// </summary>
        bool IsCurrentRoomFull()
        {
            // If room data is missing the limit stays 0, and since the count is at least 1, the
            // method then reports the room as full.
            int maxNumberCanJoin = 0;
            int currentOnlineAndMe = 1;

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
            {
                maxNumberCanJoin = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.maxNumberCanJoin;
            }

            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                currentOnlineAndMe = VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1;
            }

            if (currentOnlineAndMe < maxNumberCanJoin)
                return false;

            return true;
        }

        /// <summary>
        /// Refreshes the status of whoever is on show now; nothing is requested when no user has
        /// been set.
        /// </summary>
        void RefreshFriendOnlineStatusAndLocation()
        {
            this.RefreshFriendOnlineStatusAndLocation(this.currentUser);
        }

        void RefreshFriendOnlineStatusAndLocation(IUser user)
        {
            if (user == null)
                return;

            // Asks for one user, so a valid answer has Total == 1 and the single entry in Data is
            // cast to UserOnLineInfoStatus. The current time in Unix milliseconds goes along as
            // the request time.
            VRMeetingVFBCommunityManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] {  user }, "vfb", DateTimeOffset.Now.ToUnixTimeMilliseconds(), (session, requestTime, response) =>
            {
                if (response != null && response.Total == 1)
                {
                    UserOnLineInfoStatus info = (UserOnLineInfoStatus)response.Data[0];

                    UpdateCurrentOnlineStautsAndLocationUI(info.OnlineStatus, info.OnlineLocation);
                }
                else
                {
                    Debug.LogError($"[AddressBookDetailAreaProfileController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                    // Passing empty strings shows the unknown status, since "" is not null and
                    // matches no known status, and clears the location, since "" is not "offline"
                    // and OnlineLocation is "" as well.
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
            }, (session, requestTime, errorResponse) =>
            {
                Debug.LogError($"[AddressBookDetailAreaProfileController][RefreshFriendOnlineAndLocation][OnFailed] {errorResponse.Msg}");
                UpdateCurrentOnlineStautsAndLocationUI("", "");
            });
        }

        /// <summary>
        /// String statuses are compared exactly and case-sensitively, so "Online" falls into the
        /// unknown branch. A null status is treated as offline.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    addressBookDetailAreaView.SetProfileStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    addressBookDetailAreaView.SetProfileStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    addressBookDetailAreaView.SetProfileStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    addressBookDetailAreaView.SetProfileStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    addressBookDetailAreaView.SetProfileStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    addressBookDetailAreaView.SetProfileStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning($"[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == {OnlineStatus}");
                    addressBookDetailAreaView.SetProfileStatusUnknown();
                }

                // An offline user's location is always blanked, whatever the server sent; every
                // other status, the unknown one included, shows OnlineLocation as given.
                if (OnlineStatus.Equals("offline"))
                {
                    addressBookDetailAreaView.SetProfileLocationInfo("");
                }
                else
                {
                    addressBookDetailAreaView.SetProfileLocationInfo(OnlineLocation);
                }
            }
            else
            {
                Debug.LogWarning("[AddressBookDetailAreaProfileController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
                addressBookDetailAreaView.SetProfileStatusOffline();
                addressBookDetailAreaView.SetProfileLocationInfo("");
            }
        }

        /// <summary>
        /// Splits on '|' and returns the third part only when there are exactly three parts:
        /// "a|b|c" gives "c", while "a|b" or "a|b|c|d" give "". Null or empty input gives "".
        /// </summary>
        string GetFriendAccountIdByLocationInfo(string location)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] {location}");
            if (string.IsNullOrEmpty(location))
            {
                return "";
            }
            string ret = "";
            string[] array = location.Split('|');
            if (array.Length == 3)
            {
                ret = array[2];
            }
            Debug.Log($"[AddressBookDetailAreaProfileController][GetFriendAccountIdByLocationInfo] {ret}");
            return ret;
        }

        public void EnableBackButton(bool value)
        {
            if (value)
            {
                addressBookDetailAreaView.EnableProfileBackButton();
            }
            else
            {
                addressBookDetailAreaView.DisableProfileBackButton();
            }
        }

        /// <summary>
        /// The empty profile UI stays up until the request ends, and the tab is passed through so
        /// each later call to the view shows the layout for the same tab.
        /// </summary>
        void GetUserProfile(PDSPanelAddressBookController.ActiveTab tab, IBusinessUser user)
        {
            addressBookDetailAreaView.EnableEmptyProfileUI(tab);

            VRMeetingVFBCommunityManager.instance.GetUserProfile(user, DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                (session, requestTime, response) =>
                {
                    Debug.Log($"[AddressBookDetailAreaProfileController][OnGetUserProfileCompleted]");
      
                    Debug.Log($"[AddressBookDetailAreaProfileController][GetUserProfile][OnGetUserProfileSuccess] {SyncStringUtils.GetHideString(user.PreferredUsername, 3)}");

                    // Two guards together: the answer must be for the user that was requested, and
                    // that user must still be the one on show. Otherwise the whole answer is
                    // dropped, including the status refresh further down.
                    if (user.Iri == response.Iri && currentUser != null && currentUser.Iri == user.Iri)
                    {
                        // Without a snapshot URL the profile still shows name, title and email
                        // with no image, and the loading animation is left as it is on this path.
                        if (string.IsNullOrEmpty(response.SnapshotDataUrl))
                        {
                            Debug.LogError($"[AddressBookDetailAreaProfileController][GetUserProfile][OnGetUserProfileSuccess] No snapshot url for {SyncStringUtils.GetHideString(user.PreferredUsername, 3)}.");

                            addressBookDetailAreaView.SetProfileUser(currentUser.Name, currentUser.Title, currentUser.Email, null);
                            addressBookDetailAreaView.EnableUserProfileUI(tab);
                        }
                        else
                        {
                            // A texture already held by the download manager is used at once; only
                            // when GetTexture returns null is a download started, at the Width_512
                            // size.
                            Texture2D texture = VRMeetingImageDownloadManager.instance.GetTexture(response.SnapshotDataUrl);
                            if (texture == null)
                            {
                                VRMeetingImageDownloadManager.instance.DownloadImage(response.SnapshotDataUrl, VRMeetingImageDownloadManager.ResizeLevel.Width_512, (url, texture2D) =>
                                {
                                    Debug.Log($"[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotSuccess] User {SyncStringUtils.GetHideString(response.PreferredUsername, 3)}");

                                    // The download may finish after another user was selected, so
                                    // the Iri is checked again before the sprite is built from the
                                    // whole texture with its pivot at Vector2.zero.
                                    if (currentUser.Iri == response.Iri)
                                    {
                                        addressBookDetailAreaView.DisableAvatarLoadingAnim();
                                        addressBookDetailAreaView.SetProfileUser(currentUser.Name, currentUser.Title, currentUser.Email, Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), Vector2.zero));
                                        addressBookDetailAreaView.EnableUserProfileUI(tab);
                                    }
                                    else
                                    {
                                        Debug.Log($"[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotSuccess] Do nothing due to another user selected.");
                                    }
                                },
                                url =>
                                {
                                    // A failed download stops the loading animation and goes back
                                    // to the empty profile UI for the tab.
                                    Debug.LogError($"[AddressBookDetailAreaProfileController][GetUserProfile][OnDownloadFullBodyAvatarSnapshotFailed] User {SyncStringUtils.GetHideString(response.PreferredUsername, 3)}");
                                    addressBookDetailAreaView.DisableAvatarLoadingAnim();
                                    addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                                });
                            }
                            else
                            {
                                addressBookDetailAreaView.DisableAvatarLoadingAnim();
                                addressBookDetailAreaView.SetProfileUser(currentUser.Name, currentUser.Title, currentUser.Email, Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero));
                                addressBookDetailAreaView.EnableUserProfileUI(tab);
                            }
                        }

                        // Status and location are requested once the profile is accepted,
                        // whichever image path was taken; the image and the status can arrive in
                        // either order.
                        RefreshFriendOnlineStatusAndLocation(user);
                    }
                },
                (session, requestTime, errorResponse) =>
                {
                    Debug.Log($"[AddressBookDetailAreaProfileController][OnGetUserProfileFailed]");

                    // On a failed request the view changes only if this user is still on show, so
                    // a late error cannot blank a newer profile.
                    if (currentUser.Iri == user.Iri)
                    {
                        addressBookDetailAreaView.EnableEmptyProfileUI(tab);
                    }
                });
        }

        /// <summary>
        /// The view switches to the Chat tab's chat UI first, then the optional back callback gets
        /// the user that was on show.
        /// </summary>
        public void OnBackButtonPress()
        {
            addressBookDetailAreaView.EnableChatViewUI(PDSPanelAddressBookController.ActiveTab.Chat);
            backCallback?.Invoke(currentUser);
        }

        void OnPropertyChangedCalback(System.Object sender, PropertyChangedEventArgs evt)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][OnPropertyChangedCalback] {evt.PropertyName}");
        }

        /// <summary>
        /// The two join-channel results are the only RTM callbacks that go beyond logging here;
        /// both pass their own name to NotifyInviteCB.
        /// </summary>
        void OnJoinChannelSuccess(System.Object sender, System.EventArgs args)
        {
            Debug.LogError($"[AddressBookDetailAreaProfileController][OnJoinChannelSuccess]");

            NotifyInviteCB("OnJoinChannelSuccess");
        }

        void OnJoinChannelFail(System.Object sender, System.EventArgs args)
        {
            Debug.LogError($"[AddressBookDetailAreaProfileController][OnJoinChannelFail]");
            
            NotifyInviteCB("OnJoinChannelFail");
        }

        void OnConnectionConnected(System.Object sender, System.EventArgs args)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][OnConnectionConnected]");
        }

        void OnConnectionDisconnected(System.Object sender, System.EventArgs args)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][OnConnectionDisconnected]");
        }

        void OnOwnerLeftChannel(System.Object sender, System.String args)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][OnOwnerLeftChannel]");
        }


        void OnConnectionStateChangedHandler(System.Object sender, SyncRTMCore.ConnectionStateChangedEventArgs args)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController][OnConnectionStateChangedHandler]");
        }

        void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnOtherPlayerLeftRoom]");
        }

        void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnOtherPlayerJoinedRoom]");
        }

        void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnPlayerJoinedRoom]");
        }

        void OnPlayerReJoinedRoom(PlayerReJoinedRoomEvent theEvent)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnPlayerReJoinedRoom]");
        }


        /// <summary>
        /// The event's userId is only logged; the refresh is always for the user on show, not for
        /// the user in the event.
        /// </summary>
        void OnPrivateTalkStop(PrivateTalkStopEvent theEvent)
        {
            Debug.Log($"[AddressBookDetailAreaProfileController::OnPrivateTalkStop]  userId={theEvent?.userId}");
            RefreshFriendOnlineStatusAndLocation();
        }

        void OnSettingPanelOpenCloseEvent(SettingPanelOpenCloseEvent theEvent)
        {
            Debug.Log("[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent]");
            if (addressBookDetailAreaView == null)
            {
                Debug.Log($"[AddressBookDetailAreaProfileController::OnSettingPanelOpenCloseEvent] addressBookDetailAreaView is null.");
                return;
            }
        }

        void OnFriendGraphFriendListUpdateItem(FriendGraphFriendListUpdateItem arg1)
        {
            if (PDSPanelAddressBookController.isTab(PDSPanelAddressBookController.ActiveTab.Chat) && arg1 != null)
            {
                if (arg1.nickName != null)
                {
                    TargetUI target = arg1.targetUI;
                }
            }
        }
    }
}
