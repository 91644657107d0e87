/*
 * Keeps the in-memory roster for a meeting: the local user in me and every other participant in a
 * dictionary keyed by user id. Other code adds and removes participants, then updates single
 * fields through setters that look the user up and change it in place. Each setter reports success
 * as a bool and logs on failure. Relationships come from the address book: the long AddUser
 * resolves them on entry, and a friend-list event refreshes them for everyone in the roster. Each
 * SetMy setter returns false until AddUser has been called with the Myself relationship.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.FriendGraph;
using VRMeeting.AddressBook;

namespace VRMeeting.Users
{
    public class UsersDataHandler : MonoBehaviour
    {
        /// <summary>
        /// Keyed by Profile.Id. The long AddUser sends a Myself user to me instead, so the local
        /// user normally is absent here and the SetOnlineUser setters cannot reach it.
        /// </summary>
        protected Dictionary<string, User> onlineUsers = new Dictionary<string, User>();

        /// <summary>
        /// Stays null until AddUser is called with UserRelationship.Myself. A later call of that
        /// kind replaces it without any duplicate check.
        /// </summary>
        protected User me;

        public User Me
        {
            get
            {
                return me;
            }
        }

        /// <summary>
        /// Builds a new array on each get, so changing the array does not touch the dictionary. Its
        /// elements are the same User objects that are stored, so edits made to them show up in the
        /// roster. An empty roster gives an empty array.
        /// </summary>
        public User[] AllOnlineUsers
        {
            get
            {
                User[] users = new User[this.onlineUsers.Count];
                this.onlineUsers.Values.CopyTo(users, 0);
                return users;
            }
        }

        /// <summary>
        /// Filters on the stored Relationship only, without asking the address book, so it is only
        /// as current as the last AddUser or friend-list event. The intermediate dictionary just
        /// collects the matches before they are copied into a new array.
        /// </summary>
        public User[] AllOnlineFriends
        {
            get
            {
                Dictionary<string, User> friends = this.onlineUsers.Where(kv => kv.Value.Relationship == UserRelationship.Friend).ToDictionary(kv => kv.Key, kv => kv.Value);
                User[] users = new User[friends.Count];
                friends.Values.CopyTo(users, 0);
                return users;
            }
        }

        /// <summary>
        /// Counts roster entries only; a local user added as Myself is kept in me and is not
        /// included.
        /// </summary>
        public int GetOnlineUsersCount()
        {
            return this.onlineUsers.Count;
        }

        /// <summary>
        /// OnEnable and OnDisable tie the subscription to the component's enabled state, so
        /// disabling and re-enabling the component does not leave a second handler registered.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<FriendGraphFriendListChanged>(OnFriendListChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<FriendGraphFriendListChanged>(OnFriendListChanged);
        }
        
        /// <summary>
        /// Asks the address book again for every user in the roster and moves each one to Friend or
        /// Unknown. Only the Relationship property of the stored objects changes, not the
        /// dictionary itself, so assigning inside the foreach does not break the enumeration. A
        /// listed friend with any value other than Friend becomes Friend; anyone else with any
        /// value other than Unknown becomes Unknown.
        /// </summary>
        private void OnFriendListChanged(FriendGraphFriendListChanged theEvent)
        {
            foreach(var kv in onlineUsers)
            {
                string userId = kv.Key;
                User user = kv.Value;

                bool isFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriendByAccount(userId);

                if(isFriend && user.Relationship != UserRelationship.Friend)
                {
                    Debug.Log($"[UserDataHandler::OnFriendListChanged] userId: {userId}, Unknown -> Friend");
                    user.Relationship = UserRelationship.Friend;
                }
                
                if(!isFriend && user.Relationship != UserRelationship.Unknown)
                {
                    Debug.Log($"[UserDataHandler::OnFriendListChanged] userId: {userId}, Friend -> Unknown");
                    user.Relationship = UserRelationship.Unknown;
                }
            }
        }

        /// <summary>
        /// Builds a User from the given fields and files it either as me or in the roster. It
        /// returns false only when a non-local id is already registered; the existing entry is then
        /// kept and the new object is dropped.
        /// </summary>
        public bool AddUser(
            string id
            , string name
            , string orgId
            , UserStatus status
            , UserRelationship relationship
            , VRHeadSetDevice headSetDevice = VRHeadSetDevice.NotDefined
            , UserDeviceTrackingMethod controllerTrackingMethod = UserDeviceTrackingMethod.Unknown
            , VRAvatar.AvatarPoseState avatarPoseState = VRAvatar.AvatarPoseState.Unknown
            , UserAvatarInfo avatarInfo = null
            , float standPoseHmdHeight = 0.0f
            , float sitPoseHmdHeight = 0.0f
            , float armLength = 0.0f
            , bool isRecording = false
            , bool isHost = false
            , bool isBRBMode = false
            , ESyncPaidType userPaidType = ESyncPaidType.Unkown
            , bool allowPermissionRequest = true
            , bool isPlaying360Video = false
            , bool isRoomOwner = false
            , bool isGuest = false
            , bool isExternalGuest = false
            , string communityUserData = ""
            , int captionLanguage = 0
            , bool isCaptionOrMeetingAvailable = false
            , bool isCaptionStarted = false
            , bool hasSetAgreeCollectUserData = false
            , int isAgreeCollectUserData = 0
            )
        {
            // Supplies a default avatar description (index 0, white, empty strings, Unknown
            // tracking, lip sync and IK types) so the constructor never receives a null
            // avatarInfo.
            if (avatarInfo == null)
            {
                avatarInfo = new UserAvatarInfo(0, Color.white, string.Empty, string.Empty, VRAvatar.EyeTrackingType.Unknown, VRAvatar.LipSyncType.Unknown, VRAvatar.IKType.Unknown);
            }

            User user = new User(new UserProfile(id, name), status, relationship, headSetDevice, controllerTrackingMethod, avatarPoseState, avatarInfo, standPoseHmdHeight, sitPoseHmdHeight, armLength, isRecording, isHost, isBRBMode, userPaidType, allowPermissionRequest, isPlaying360Video, isRoomOwner, isGuest, isExternalGuest, communityUserData, captionLanguage, isCaptionOrMeetingAvailable, isCaptionStarted, hasSetAgreeCollectUserData, isAgreeCollectUserData);
            // OrgId is assigned after construction because the UserProfile is built from id and
            // name only.
            user.Profile.OrgId = orgId;

            // The caller's relationship counts only when it is Myself; any other value is replaced
            // by the address book lookup. For example, a call with Friend for an id the address
            // book does not list as a friend stores Unknown, and a call with Unknown for a listed
            // friend stores Friend.
            if (relationship != UserRelationship.Myself)
            {
                bool isMyFriend = VRMeetingAddressBookDataManager.instance.IsUserMyFriendByAccount(id);

                if (isMyFriend)
                {
                    relationship = UserRelationship.Friend;
                }
                else
                {
                    relationship = UserRelationship.Unknown;
                }

                user.Relationship = relationship;
            }

            // The relationship was rewritten above, so this test sees Myself only when the caller
            // passed Myself.
            if (relationship == UserRelationship.Myself)
            {
                // Replaces any previous local user. The local user does not enter the roster, so
                // roster lookups, counts and lists leave it out.
                this.me = user;
                Debug.Log("[UsersDataHandler::AddUser] Add user (me)= Id: " + id + ", HeadSetDevice: " + headSetDevice + ", Relationship: " + relationship + ", controllerTrackingMethod: " + controllerTrackingMethod + ", avatarPoseState: " + avatarPoseState + ", standPoseHmdHeight: " + standPoseHmdHeight + ", sitPoseHmdHeight: " + sitPoseHmdHeight + ", ControllerTracking(" + controllerTrackingMethod + ")");
            }
            else
            {
                // Duplicate ids are refused rather than overwritten, so a second add for the same
                // id keeps the first User object.
                if (!this.onlineUsers.ContainsKey(id))
                {
                    this.onlineUsers.Add(id, user);
                    Debug.Log("[UsersDataHandler::AddUser] Add user (others)= Id: " + id + ", HeadSetDevice: " + headSetDevice + ", Relationship: " + relationship + ", controllerTrackingMethod: " + controllerTrackingMethod + ", avatarPoseState: " + avatarPoseState + ", standPoseHmdHeight: " + standPoseHmdHeight + ", sitPoseHmdHeight: " + sitPoseHmdHeight + ", ControllerTracking(" + controllerTrackingMethod + ")");
                }
                else
                {
                    Debug.LogError("[UsersDataHandler] The user with the id is already registered: Id(" + id + ")");
                    return false;
                }
            }

            return true;
        }

        // Registers a user who joined the room (not me) when it isn't registered yet.
        public bool AddUser(User user)
        {
            // Unlike the long overload, this one neither asks the address book nor handles Myself:
            // the User is stored exactly as given, whatever its Relationship. A null user, a null
            // profile or an empty id is refused here, so a null key never reaches the dictionary.
            if (user == null || user.Profile == null || string.IsNullOrEmpty(user.Profile.Id))
            {
                Debug.LogError("[UsersDataHandler::AddUser] The user or its id is null");
                return false;
            }

            string id = user.Profile.Id;
            if (this.onlineUsers.ContainsKey(id))
            {
                Debug.LogError("[UsersDataHandler] The user with the id is already registered: Id(" + id + ")");
                return false;
            }

            this.onlineUsers.Add(id, user);
            Debug.Log("[UsersDataHandler::AddUser] Add user (others)= Id: " + id);
            return true;
        }

        /// <summary>
        /// A null id throws from Dictionary.ContainsKey instead of returning false; the ContainsKey
        /// method below is the check that accepts null. An id that is not registered logs an error
        /// and returns false.
        /// </summary>
        public bool RemoveUser(string id)
        {
            if (this.onlineUsers.ContainsKey(id))
            {
                this.onlineUsers.Remove(id);
                return true;
            }
            Debug.LogError("[UsersDataHandler::RemoveUser] Try to remove the user whose id is not registered: Id(" + id + ")");
            return false;
        }

        /// <summary>
        /// Empties the roster only. Me is kept, so the SetMy setters go on working after a clear.
        /// </summary>
        public void ClearAllOnlineUsers()
        {
            this.onlineUsers.Clear();
        }

        /// <summary>
        /// The SetMy setters share one pattern: they return false while me is null and otherwise
        /// change the local User in place, with no event raised except in SetMyStatus.
        /// </summary>
        public bool SetMyName(string newName)
        {
            if (this.me == null)
            {
                return false;
            }
            this.me.Profile.Name = newName;

            return true;
        }

        public bool SetOnlineUserName(string userId, string newName)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.Profile.Name = newName;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserName] The user with the id is null, set name failed: Id(" + userId + ")");
                return false;
            }
        }

        /// <summary>
        /// The order matters here: the status is stored on me before the event is raised, so
        /// listeners that read Me see the new value. The result of the PlayerPrefs call is ignored
        /// and does not affect the return value.
        /// </summary>
        public bool SetMyStatus(UserStatus newStatus)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.Status = newStatus;

            SetMyStatusToPlayerPrefs(this.me.Status);

            EventBus.TriggerEvent<LocalUserStatusChangedEvent>(new LocalUserStatusChangedEvent(this.me.Status));

            return true;
        }

        public bool SetMyStatusToPlayerPrefs(UserStatus status)
        {
            return false;
        }

        public UserStatus GetMyStatusFromPlayerPrefs()
        {
            return UserStatus.Online;
        }

        /// <summary>
        /// The SetOnlineUser setters share one pattern. Each looks the id up in the roster and
        /// changes the User in place, returning true, or logs an error and returns false when the
        /// id is absent. A local user added through the long AddUser is not in the roster, so these
        /// setters do not reach me.
        /// </summary>
        public bool SetOnlineUserStatus(string userId, UserStatus newStatus)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.Status = newStatus;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserStatus] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }
        }

        public bool SetOnlineUserRelationship(string userId, UserRelationship newRelationship)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.Relationship = newRelationship;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserRelationship] The user with the id is null, set relationship failed: Id(" + userId + ")");
                return false;
            }
        }

        /// <summary>
        /// Checks for null before the dictionary lookup, so a null id gives false instead of an
        /// exception.
        /// </summary>
        public bool ContainsKey(string userId)
        {
            return userId != null && this.onlineUsers.ContainsKey(userId);
        }

        /// <summary>
        /// Returns null for an id that is not registered; a null id throws from the dictionary. The
        /// lookup runs twice, ContainsKey and then TryGetValue, with the same result as TryGetValue
        /// alone.
        /// </summary>
        public User GetOnlineUser(string userId)
        {
            if (this.onlineUsers.ContainsKey(userId))
            {
                User user;
                this.onlineUsers.TryGetValue(userId, out user);
                return user;
            }
            return null;
        }

        public bool SetMyAvatarPoseState(VRAvatar.AvatarPoseState newState)
        {
            if (this.me == null)
            {
                return false;
            }
            this.me.UserAvatarPoseState = newState;

            return true;
        }

        public bool SetMyIsRecording(bool inIsRecording)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.IsRecording = inIsRecording;
            return true;
        }

        public bool SetMyIsHost(bool inIsHost)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.IsHost = inIsHost;
            return true;
        }

        public bool SetMyIsBRBMode(bool isBRBMode)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.IsBRBMode = isBRBMode;
            return true;
        }

        public bool SetMySitPoseHmdHeight(float sitPoseHmdHeight)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.SitPoseHmdHeight = sitPoseHmdHeight;
            return true;
        }

        // Set My IKType
        public bool SetMyIkType(VRAvatar.IKType ikType)
        {
            if (this.me == null)
            {
                return false;
            }

            // Writes through AvatarInfo, so it relies on me holding an avatar description. The
            // long AddUser never passes a null one to the User constructor.
            this.me.AvatarInfo.IkType = ikType;
            return true;
        }

        // Set My Eye Tracking Type
        public bool SetMyEyeTrackingType(VRAvatar.EyeTrackingType eyeTrackingType)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.AvatarInfo.EyeTrackingType = eyeTrackingType;
            return true;
        }
        
        // Set My Lip Sync Type
        public bool SetMyLipSyncType(VRAvatar.LipSyncType lipSyncType)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.AvatarInfo.LipSyncType = lipSyncType;
            return true;
        }

        public bool SetMyAllowPermissionRequest(bool inAllow)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.AllowPermissionRequest = inAllow;
            return true;
        }

        /// <summary>
        /// The 360 video and 360 image flags are kept mutually exclusive. Turning one on clears the
        /// other, while turning one off leaves the other as it was. Example: video on, then image
        /// on, leaves video false and image true.
        /// </summary>
        public bool SetMyIsPlaying360Video(bool isPlaying)
        {
            if(this.me == null)
            {
                return false;
            }

            this.me.IsPlaying360Video = isPlaying;
            if(this.me.IsPlaying360Video) { this.me.IsPlaying360Image = false; }

            Debug.Log($"[UsersDataHandler::SetMyIsPlaying360Video] me.IsPlaying360Video:{me.IsPlaying360Video}, me.IsPlaying360Image:{me.IsPlaying360Image}");
            return true;
        }
        /// <summary>
        /// Mirror of SetMyIsPlaying360Video: a true value clears the video flag, and a false value
        /// leaves it unchanged.
        /// </summary>
        public bool SetMyIsPlaying360Image(bool isPlaying)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.IsPlaying360Image = isPlaying;
            if(this.me.IsPlaying360Image) { this.me.IsPlaying360Video = false; }
            
            Debug.Log($"[UsersDataHandler::SetMyIsPlaying360Image] me.IsPlaying360Image:{me.IsPlaying360Image}, me.IsPlaying360Video:{me.IsPlaying360Video}");
            return true;
        }

        // Set My Room Owner 
        public bool SetIsRoomOwner(bool isRoomOwner)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.IsRoomOwner = isRoomOwner;
            return true;
        }

        // Set My Community User Data
        public bool SetMycommunityUserData(string communityData)
        {
            if (this.me == null)
            {
                return false;
            }

            this.me.CommunityUserData = communityData;
            return true;
        }

        /// <summary>
        /// The user id and org id are logged through SyncStringUtils.GetHideString with 3 rather
        /// than as stored.
        /// </summary>
        public bool SetOnlineUserOrgId(string userId, string orgId)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserOrgId] The user with the id is null, set status failed: Id(" + SyncStringUtils.GetHideString(userId, 3) + ")");
                return false;
            }

            user.Profile.OrgId = orgId;
            Debug.Log("[UsersDataHandler::SetOnlineUserOrgId] Set user : " + SyncStringUtils.GetHideString(userId, 3) + ", orgId : " + SyncStringUtils.GetHideString(orgId, 3));
            return true;
        }

        public bool SetOnlineUserAvatarPoseState(string userId, VRAvatar.AvatarPoseState newState)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.UserAvatarPoseState = newState;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserAvatarPoseState] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }
        }

        /// <summary>
        /// This setter and several later ones also log on success, naming the user id and the new
        /// value.
        /// </summary>
        public bool SetOnlineUserIsRecording(string inUserId, bool inIsRecording)
        {
            User user = GetOnlineUser(inUserId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsRecording] The user with the id is null, set status failed: Id(" + inUserId + ")");
                return false;
            }

            user.IsRecording = inIsRecording;
            Debug.Log("[UsersDataHandler::SetOnlineUserIsRecording] Set user : " + inUserId + ", recording :" + inIsRecording);
            return true;
        }

        public bool SetOnlineUserIsHost(string inUserId, bool inIsHost)
        {
            User user = GetOnlineUser(inUserId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsHost] The user with the id is null, set status failed: Id(" + inUserId + ")");
                return false;
            }

            user.IsHost = inIsHost;
            Debug.Log("[UsersDataHandler::SetOnlineUserIsHost] Set user : " + inUserId + ", inIsHost :" + inIsHost);
            return true;
        }

        public bool SetOnlineUserIsBRBMode(string userId, bool isBRBMode)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsBRBMode] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.IsBRBMode = isBRBMode;
            Debug.Log("[UsersDataHandler::SetOnlineUserIsBRBMode] Set user : " + userId + ", isBRBMode :" + isBRBMode);
            return true;
        }

        public bool SetOnlineUserIsPlaying360Video(string userId, bool isPlaying360Video)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsPlaying360Video] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.IsPlaying360Video = isPlaying360Video;
            // Same exclusivity as for the local user: only a true value clears the image flag.
            if (user.IsPlaying360Video) { user.IsPlaying360Image = false; }
            Debug.Log("[UsersDataHandler::SetOnlineUserIsPlaying360Video] Set user : " + userId + ", IsPlaying360Video :" + isPlaying360Video);
            return true;
        }
        public bool SetOnlineUserIsPlaying360Image(string userId, bool isPlaying360Image)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsPlaying360Image] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.IsPlaying360Image = isPlaying360Image;
            // Only a true value clears the video flag; false leaves it as it was.
            if (user.IsPlaying360Image) { user.IsPlaying360Video = false; }
            Debug.Log("[UsersDataHandler::SetOnlineUserIsPlaying360Image] Set user : " + userId + ", IsPlaying360Video :" + isPlaying360Image);
            return true;
        }

        public bool SetOnlineUserSitPoseHmdHeight(string userId, float sitPoseHmdHeight)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.SitPoseHmdHeight = sitPoseHmdHeight;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserSitPoseHmdHeight] The user with the id is null, set sit pose HMD height failed: Id(" + userId + ")");
                return false;
            }
        }

        //Set Online UserIkType
        public bool SetOnlineUserIkType(string userId, VRAvatar.IKType ikType)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.AvatarInfo.IkType = ikType;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIkType] The user with the id is null, set ik type failed: Id(" + userId + ")");
                return false;
            }
        }

        // Set Online UserEyeTrackingType
        public bool SetOnlineUserEyeTrackingType(string userId, VRAvatar.EyeTrackingType eyeTrackingType)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.AvatarInfo.EyeTrackingType = eyeTrackingType;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserEyeTrackingType] The user with the id is null, set eye tracking type failed: Id(" + userId + ")");
                return false;
            }
        }

        // Set Online User LipSyncType
        public bool SetOnlineUserLipSyncType(string userId, VRAvatar.LipSyncType lipSyncType)
        {
            User user = GetOnlineUser(userId);
            if (user != null)
            {
                user.AvatarInfo.LipSyncType = lipSyncType;
                return true;
            }
            else
            {
                Debug.LogError("[UsersDataHandler] The user with the id is null, set lip sync type failed: Id(" + userId + ")");
                return false;
            }
        }

        public bool SetOnlineUserAllowPermissionRequest(string inUserId, bool inAllow)
        {
            User user = GetOnlineUser(inUserId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler][SetOnlineUserAllowPermissionRequest] The user with the id is null, set status failed: Id(" + inUserId + ")");
                return false;
            }

            user.AllowPermissionRequest = inAllow;
            Debug.Log("[UsersDataHandler][SetOnlineUserAllowPermissionRequest] Set user : " + inUserId + ", allow :" + inAllow);
            return true;
        }

        public bool SetOnlineUserIsGuest(string userId, bool isGuest)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsGuest] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.IsGuest = isGuest;
            Debug.Log("[UsersDataHandler::SetOnlineUserIsGuest] Set user : " + userId + ", isGuest :" + isGuest);
            return true;
        }

        public bool SetOnlineUserIsExternalGuest(string userId, bool isExternalGuest)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsExternalGuest] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.IsExternalGuest = isExternalGuest;
            Debug.Log("[UsersDataHandler::SetOnlineUserIsExternalGuest] Set user : " + userId + ", isExternalGuest :" + isExternalGuest);
            return true;
        }

        public bool SetOnlineUserCommunityData(string userId, string communityData)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserCommunityData] The user with the id is null, set status failed: Id(" + userId + ")");
                return false;
            }

            user.CommunityUserData = communityData;
            Debug.Log("[UsersDataHandler::SetOnlineUserCommunityData] Set user : " + userId);
            return true;
        }

        /// <summary>
        /// The caption language is stored as the raw int given, with no range check.
        /// </summary>
        public bool SetOnlineUserCaptionLanguage(string userId, int captionLanguage)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserCaptionLanguage] The user with the id is null, set status failed: Id(" + SyncStringUtils.GetHideString(userId, 3) + ")");
                return false;
            }

            user.CaptionLanguage = captionLanguage;
            Debug.Log($"[UsersDataHandler::SetOnlineUserCaptionLanguage] Set user : {SyncStringUtils.GetHideString(userId, 3)}, captionLanguage : {captionLanguage}");
            return true;
        }

        public bool SetOnlineUserIsCaptionOrMeetingAvailable(string userId, bool isCaptionOrMeetingAvailable)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsCaptionOrMeetingAvailable] The user with the id is null, set status failed: Id(" + SyncStringUtils.GetHideString(userId, 3) + ")");
                return false;
            }

            user.IsCaptionOrMeetingAvailable = isCaptionOrMeetingAvailable;
            Debug.Log($"[UsersDataHandler::SetOnlineUserIsCaptionOrMeetingAvailable] Set user : {SyncStringUtils.GetHideString(userId, 3)}, isCaptionOrMeetingAvailable : {isCaptionOrMeetingAvailable}");
            return true;
        }

        public bool SetOnlineUserIsCaptionStarted(string userId, bool isCaptionStarted)
        {
            User user = GetOnlineUser(userId);
            if (user == null)
            {
                Debug.LogError("[UsersDataHandler::SetOnlineUserIsCaptionStarted] The user with the id is null, set status failed: Id(" + SyncStringUtils.GetHideString(userId, 3) + ")");
                return false;
            }

            user.IsCaptionStarted = isCaptionStarted;
            Debug.Log($"[UsersDataHandler::SetOnlineUserIsCaptionStarted] Set user : {SyncStringUtils.GetHideString(userId, 3)}, isCaptionStarted : {isCaptionStarted}");
            return true;
        }

        /// <summary>
        /// Unity also calls a public Reset on a MonoBehaviour in the editor when the component is
        /// added or reset from the Inspector, so this runs there as well. Only the roster is
        /// cleared; me stays set.
        /// </summary>
        public void Reset()
        {
            Debug.Log("[UsersDataHandler][Reset] Reset UsersDataHandler.");
            ClearAllOnlineUsers();
        }
    }
}
