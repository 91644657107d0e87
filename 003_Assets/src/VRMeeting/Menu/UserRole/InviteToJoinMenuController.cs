/*
 * Presents an incoming invitation to join a room and reports the user's answer through callbacks.
 * An abstract base stores the requester and the target room's id, token, password and capacity.
 * The concrete controller places the menu in front of the player's head and keeps its text in the
 * current language. On accept or deny it closes the menu and then invokes the matching callback.
 * If outgoing invitations are still pending, the first accept click switches the view to a
 * cancel-invitations style. The next click cancels and removes those invitations before accepting.
 */
using UnityEngine;
using VRMeeting.Users;
using CommonComponent;
using VRMeeting.AgoraRtm;
using VRMeeting.UI;

namespace VRMeeting.Menu.UserRole
{
    /// <summary>
    /// The base ShowMenu overloads only store ids and names. InviteToJoinMenuController overrides
    /// them to fill in the view and display it.
    /// </summary>
    public abstract class IInviteToJoinMenuController : MenuController
    {
		/// <summary>
		/// Arguments, in order: requester id, room id, room token, room password, requester name,
		/// max capacity, current capacity. This matches the call in OnAcceptButtonClicked.
		/// </summary>
		public System.Action<string, string, string, string, string, int, int> acceptCallback;
		/// <summary>
		/// Receives the requester id and a reason. This file passes only DenyResponse.Refused.
		/// </summary>
		public System.Action<string, DenyResponse> denyCallback;

        protected string userId;
        protected string userName;
        protected User requestUser;

        // Target room
        protected string targetRoomId;
        protected string targetRoomToken;
        protected string targetRoomPw;
        protected int targetRoomMaxCapacity;
        protected int targetRoomCurrentCapacity;

        public virtual void ShowMenu(string userId, string userName)
        {
            this.userId = userId;
        }

        public virtual void ShowMenu(User user)
        {
            // A null user is logged, and the previous userId is kept.
            if (user != null)
                userId = user.Profile.Id;
            else
                Debug.LogError("[IInviteToJoinMenuController::ShowMenu] user is null.");
        }

        /// <summary>
        /// The base version ignores the avatar and invitation arguments.
        /// </summary>
        public virtual void ShowMenu(string userId, string userName, int avatarIndex, long avatarId, int multipleInvitation = 0)
        {
            this.userId = userId;
            this.userName = userName;
        }

        public string GetRequesterId()
        {
            return userId;
        }

        public string GetRequesterName()
        {
            return userName;
        }

        public User GetRequesterUser()
        {
            return requestUser;
        }

        public virtual void SetTargetRoomData(string targetRoomId, string targetRoomToken, string targetRoomPw)
        {
            this.targetRoomId = targetRoomId;
            this.targetRoomToken = targetRoomToken;
            this.targetRoomPw = targetRoomPw;
        }

        /// <summary>
        /// The base version only stores the values. The subclass also turns the accept button on or
        /// off.
        /// </summary>
        public virtual void SetTargetRoomCapacity(int targetRoomMaxCapacity, int targetRoomCurrentCapacity)
        {
            this.targetRoomMaxCapacity = targetRoomMaxCapacity;
            this.targetRoomCurrentCapacity = targetRoomCurrentCapacity;
        }

        public string GetTargetRoomId()
        {
            return targetRoomId;
        }

        public string GetTargetRoomToken()
        {
            return targetRoomToken;
        }

        public string GetTargetRoomPassword()
        {
            return targetRoomPw;
        }

        public int GetTargetRoomMaxCapacity()
        {
            return targetRoomMaxCapacity;
        }

        public int GetTargetRoomCurrentCapacity()
        {
            return targetRoomCurrentCapacity;
        }
    }

    public class InviteToJoinMenuController : IInviteToJoinMenuController
    {
        private InviteToJoinMenuView menuView;

        /// <summary>
        /// Added to the head height when placing the menu. The default of -1 puts it one unit below
        /// head height.
        /// </summary>
        [SerializeField]
        private float heightOffset = -1f;
        /// <summary>
        /// When true, Update keeps moving the menu in front of the player, and MoveInFrontOfPlayer
        /// disables the camera rig tracker.
        /// </summary>
        [SerializeField]
        private bool alwaysMoveInFrontOfPlayer = true;

        /// <summary>
        /// Distance from the head used both by Update and by MoveInFrontOfPlayer.
        /// </summary>
        private const float distance = 0.6f;

        [SerializeField]
        private CameraRigTracker cameraRigTracker = null;

        void Update()
        {
            if (alwaysMoveInFrontOfPlayer)
            {
                // Runs every frame while the menu is enabled.
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, distance);
			}
        }

		private void OnEnable()
		{
			// Language changes made while the menu is disabled are missed, so ChangeLanguage is
			// also called once on every enable.
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageChanged);
			CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent(gameObject.name));
			menuView.ChangeLanguage();
		}

		private void OnDisable()
		{
			CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLanguageChanged);
			CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent(gameObject.name));
		}

		protected override void SetMenuView(MenuView view)
        {
            // Uses `as`, so a view of any other type leaves menuView null.
            menuView = view as InviteToJoinMenuView;
        }

		protected override void CreateMenuModel()
        {
        }

		private void OnLanguageChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
		{
			// Only a change to the Language setting refreshes the text.
			if (theEvent.settingItemId == SettingsItemId.Language)
			{
				menuView.ChangeLanguage();
			}
		}

		public override void ShowMenu(string userId, string userName)
        {
            Debug.Log("[InviteToJoinMenuController][ShowMenu] Show request for " + SyncStringUtils.GetHideString(userId, 3) + " " + SyncStringUtils.GetHideString(userName, 3));
            this.userId = userId;
            this.userName = userName;
            // The requester is built with a blank avatar info, because this overload has no avatar
            // data.
            requestUser = new User(new UserProfile(userId, userName), new UserAvatarInfo());
            menuView.SetUserName(userName);

            MoveInFrontOfPlayer(distance, heightOffset);

            gameObject.SetActive(true);
        }

        public override void ShowMenu(User user)
        {
            // Stores the given User itself as the requester, then copies its id and name.
            requestUser = user;
            Debug.Log("[InviteToJoinMenuController][ShowMenu] Show request for " + SyncStringUtils.GetHideString(userId, 3) + " " + SyncStringUtils.GetHideString(user.Profile.Id, 3));
            userId = user.Profile.Id;
            userName = user.Profile.Name;
            menuView.SetUserInfo(user);

            MoveInFrontOfPlayer(distance, heightOffset);

            gameObject.SetActive(true);
        }

        public override void ShowMenu(string userId, string userName, int avatarIndex, long avatarId, int multipleInvitation = 0)
        {
            Debug.Log(string.Format("[InviteToJoinMenuController][ShowMenu] Show request for {0} {1}, avatar index/id {2}/{3}, multipleInvitation {4}",
                                                     SyncStringUtils.GetHideString(userId, 3),
                                                     SyncStringUtils.GetHideString(userName, 3),
                                                     avatarIndex,
                                                     avatarId,
                                                     multipleInvitation));
            this.userId = userId;
            this.userName = userName;
            menuView.SetUserInfo(userId, userName, avatarIndex, avatarId, multipleInvitation);
            MoveInFrontOfPlayer(distance, heightOffset);

            gameObject.SetActive(true);

            // The requester is built after the menu is activated. Its avatar id is kept as a
            // string.
            UserAvatarInfo avatarInfo = new UserAvatarInfo();
            avatarInfo.AvatarIndex = avatarIndex;
            avatarInfo.AvatarId = avatarId.ToString();
            requestUser = new User(new UserProfile(userId, userName), avatarInfo);
        }

        public override void SetTargetRoomCapacity(int targetRoomMaxCapacity, int targetRoomCurrentCapacity)
		{
			this.targetRoomMaxCapacity = targetRoomMaxCapacity;
			this.targetRoomCurrentCapacity = targetRoomCurrentCapacity;
            // Example: 3 of 4 enables accept, 4 of 4 disables it, and a max capacity of 0 always
            // disables it.
            menuView.EnableAcceptButton(this.targetRoomCurrentCapacity < this.targetRoomMaxCapacity);
		}

        private void MoveInFrontOfPlayer(float distance, float heightOffset)
        {
            // The forward direction is flattened onto the horizontal plane, so the menu sits level
            // with the gaze, not tilted.
            Vector3 lookingForward = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            lookingForward.y = 0.0f; // ignore y
            lookingForward.Normalize();

            Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            headPosition.y += heightOffset;
            // Example: head at (0,1.6,0) facing +z, heightOffset -1 and distance 0.6 give a
            // position of (0,0.6,0.6).
            Vector3 forwardPosition = headPosition + lookingForward * distance;
            this.transform.position = forwardPosition;

            // you want the menu to face you but with no spin
            Vector3 forwardLookAt = forwardPosition + lookingForward;
            // Looks at a point one unit further along the same flat forward direction. The menu's
            // forward stays horizontal, with no roll.
            this.transform.LookAt(forwardLookAt);
            
            // With continuous following, the tracker is switched off because Update does the
            // repositioning. Otherwise the tracker is given the new world position.
            if (alwaysMoveInFrontOfPlayer)
                cameraRigTracker.enabled = false;
            else
                cameraRigTracker.SetWorldPosition(forwardPosition);
        }

        /// <summary>
        /// Returns true if any invitation from the RTM multiple-invite handler is still in the
        /// inviting state. Returns false when the handler is null.
        /// </summary>
        private bool checkPendingInvitations()
        {
            bool isInvitingOtherUser = false;
            var multipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
            if (multipleInviteHandler != null)
            {
                var datas = multipleInviteHandler.GetInvitationDatas();
                foreach (var data in datas)
                {
                    Debug.Log(string.Format("[InviteToJoinMenuController][checkPendingInvitations] {0}", data.invitationState));
                    if (data.invitationState == InvitationData.InvitationState.inviting)
                    {
                        isInvitingOtherUser = true;
                        break;
                    }
                }
            }
            else
            {
                Debug.LogError("[InviteToJoinMenuController][checkPendingInvitations] RTM MultipleInviteHandler is null");
                isInvitingOtherUser = false;
            }
            return isInvitingOtherUser;
        }
        public void OnAcceptButtonClicked()
        {
            // The first click with pending invitations only changes the view's style and returns.
            // Once the style has changed, a second click goes on to close the menu.
            if (checkPendingInvitations() && !menuView.IsChangeStyleToCancelInvitations)
            {
                menuView.changeStyleToCancelInvitations();
                return;
            }

            Close(() => {
                // Checked again inside the close callback, because invitations may change between
                // the click and the end of closing. Pending invites are cancelled and removed
                // before acceptCallback runs.
                if (checkPendingInvitations())
                {
                    var multipleInviteHandler = SyncRTMUserManager.instance.InitMultipleInviteHandler();
                    if (multipleInviteHandler != null)
                    {
                        multipleInviteHandler.CancelAllInvite();
                        multipleInviteHandler.RemoveAllInvitation();
                    }
                    else
                    {
                        Debug.LogError("[InviteToJoinMenuController][OnAcceptButtonClicked] RTM MultipleInviteHandler is null");
                    }
                }
                acceptCallback?.Invoke(userId, targetRoomId, targetRoomToken, targetRoomPw, userName, targetRoomMaxCapacity, targetRoomCurrentCapacity);
            });
        }

        public void OnDenyButtonClicked()
        {
            // The deny event is published before the menu starts closing. denyCallback runs only
            // after Close finishes.
            EventBus.TriggerEvent(new DenySomeoneToMyOfficeEvent(requestUser));
            Close(() => {
                denyCallback?.Invoke(userId, DenyResponse.Refused);
            });
        }
    }
}
