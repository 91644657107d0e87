/*
 * Shows another user's request to join, filling the view with the requester's name or full user
 * info. Each ShowMenu overload sets userId and requestUser and activates this GameObject. Accept
 * and deny hand an action to the inherited Close that invokes the matching inherited callback with
 * userId. Deny also raises a DenySomeoneToMyOfficeEvent with requestUser before Close is called.
 * The view's language is refreshed on enable and whenever a PDSSettingsChangedEvent reports the
 * Language setting.
 */
using UnityEngine;
using VRMeeting.AgoraRtm;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.UserRole;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Users;

namespace VRMeeting.NoneVR
{
    public class ViewerRequestToJoinMenuController : IRequestToJoinMenuController
    {
        private ViewerRequestToJoinMenuView menuView;

		protected override void SetMenuView(Menu.MenuView view)
        {
            menuView = view as ViewerRequestToJoinMenuView;
        }


        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// menuView is used without a null check, so SetMenuView must assign a matching view before
        /// the object is first enabled.
        /// </summary>
        private void OnEnable()
        {
            menuView.ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
        }

		private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageChanged);
        }

        /// <summary>
        /// PDSSettingsChangedEvent is raised for every setting, and only the Language item triggers
        /// a refresh.
        /// </summary>
        private void OnLanguageChanged(PDSSettingsChangedEvent settingsChangedEvent)
        {
            if (settingsChangedEvent.settingItemId == SettingsItemId.Language)
            {
                menuView.ChangeLanguage();
            }
        }
        
        /// <summary>
        /// requestUser gets a default UserAvatarInfo here, so the deny event carries only the id
        /// and name.
        /// </summary>
        public override void ShowMenu(string userId, string userName)
        {
            Debug.Log($"[ViewerRequestToJoinMenuController][ShowMenu] Show request for {SyncStringUtils.GetHideString(userId, 3)} {SyncStringUtils.GetHideString(userName, 3)}");
            this.userId = userId;
            requestUser = new User(new UserProfile(userId, userName), new UserAvatarInfo());

            menuView.SetUserName(userName);
            SetGameObjectActive(gameObject, true);
        }

        /// <summary>
        /// Takes userId from user.Profile.Id and passes the whole User to the view.
        /// </summary>
        public override void ShowMenu(User user)
        {
            Debug.Log($"[ViewerRequestToJoinMenuController][ShowMenu] Show request for {SyncStringUtils.GetHideString(userId, 3)} {SyncStringUtils.GetHideString(user.Profile.Id, 3)}");
            requestUser = user;
            userId = user.Profile.Id;

            menuView.SetUserInfo(user);
            SetGameObjectActive(gameObject, true);
        }

		/// <summary>
		/// Here the view is filled before requestUser is built, and avatarId is stored as text: for
		/// example, 42 becomes "42".
		/// </summary>
		public override void ShowMenu(string userId, string userName, int avatarIndex, long avatarId, string friendsDisplayName = "")
        {
            Debug.Log($"[ViewerRequestToJoinMenuController][ShowMenu] Show request for {SyncStringUtils.GetHideString(userId, 3)} {SyncStringUtils.GetHideString(userName, 3)}, avatar index/id {avatarIndex}/{avatarId}.");

            this.userId = userId;
            menuView.SetUserInfo(userId, userName, avatarIndex, avatarId);
            SetGameObjectActive(gameObject, true);

			UserAvatarInfo avatarInfo = new UserAvatarInfo();
			avatarInfo.AvatarIndex = avatarIndex;
			avatarInfo.AvatarId = avatarId.ToString();

			requestUser = new User(new UserProfile(userId, userName), avatarInfo);
        }

        public void OnAcceptButtonClicked()
        {
            Debug.Log("[ViewerRequestToJoinMenuController][OnAcceptButtonClicked]");
            // The callback receives the userId set by the latest ShowMenu call.
            Close(() => 
            { 
                acceptCallback?.Invoke(userId); 
            });
        }

        public void OnDenyButtonClicked()
        {
            Debug.Log("[ViewerRequestToJoinMenuController][OnDenyButtonClicked]");
            // The event is raised before Close is called, while requestUser still holds the
            // requester from the latest ShowMenu.
            CommonComponent.EventBus.TriggerEvent(new DenySomeoneToMyOfficeEvent(requestUser));
            Close(() => 
            { 
                denyCallback?.Invoke(userId, DenyResponse.Refused); 
            });
        }
        
        /// <summary>
        /// Skips a null object and only calls SetActive when the active state actually changes.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
		{
			if (obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}
	}
}
