/*
 * Controls the viewer-mode private-talk panel for one remote user. ShowMenu records the user id
 * and fills the view from the online user list. SetStatus turns each PrivateTalkStatus into a
 * talking-animation state and a holding flag, then passes the status on to the view. The button
 * handlers forward the stored userId to the inherited callbacks. SetMinimumMode switches between a
 * general and a minimum layout, and the panel goes back to general whenever the view is assigned
 * or the component is disabled.
 */
using UnityEngine;
using VRMeeting.Menu.PrivateTalk;
using VRMeeting.Users;
using VRMeeting.PrivateTalk;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerPrivateTalkMenuController : IPrivateTalkMenuController
    {
        private ViewerPrivateTalkMenuView menuView;
        
		[SerializeField]private GameObject generalViewRoot;
        [SerializeField]private GameObject minimumViewRoot;
        
		/// <summary>
		/// True while the minimum layout is shown; changed only through SetMinimumMode.
		/// </summary>
		private bool inMinimumView = false;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Because the layout is reset here, a panel minimized when hidden reopens in the general
        /// layout.
        /// </summary>
        private void OnDisable()
        {
			SetMinimumMode(false);
		}

		protected override void SetMenuView(Menu.MenuView view)
        {
            menuView = view as ViewerPrivateTalkMenuView;
            SetMinimumMode(false);
        }

        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// If the user is not online, the view keeps its previous user info, but userId is still
        /// replaced and the animation is started.
        /// </summary>
        public override void ShowMenu(string userId)
        {
            this.userId = userId;

            User target = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            if (target != null)
            {
                menuView.SetUserInfo(target);
            }

            menuView.SetTalkingAnimationActive(true);
        }

        /// <summary>
        /// status is stored before the switch so the view receives the new value. Statuses not
        /// listed leave the animation and isHolding unchanged. Example: HoldPrivateTalk and
        /// BeingHeldPrivateTalk both set isHolding to true and stop the animation.
        /// </summary>
        public override void SetStatus(PrivateTalkStatus nextMenuStatus)
        {
            status = nextMenuStatus;

            switch (nextMenuStatus)
            {
                case PrivateTalkStatus.RejectedPrivateTalk:
                    menuView.SetTalkingAnimationActive(false);
                    break;
                case PrivateTalkStatus.StartPrivateTalk:
					isHolding = false;
                    menuView.SetTalkingAnimationActive(true);
                    break;
                case PrivateTalkStatus.HoldPrivateTalk:
                case PrivateTalkStatus.BeingHeldPrivateTalk:
					isHolding = true;
                    menuView.SetTalkingAnimationActive(false);
                    break;
                case PrivateTalkStatus.ChannelDisconnected:
                    menuView.SetTalkingAnimationActive(false);
                    break;
            }

            menuView.SetStatus(status);
        }

        public override void UpdateWaitingTime(int time)
        {
		}

        /// <summary>
        /// Looks the user up by userId each time it is called, so the snapshot follows the current
        /// online user entry.
        /// </summary>
        public override void RefreshUserSnapshot()
        {
            User target = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            menuView.LoadUserSnapshot(target);
        }
		
		public void OnConfirmButtonClicked()
		{
            Debug.Log("[ViewerPrivateTalkMenuController::OnConfirmButtonClicked] status:" + status + ", userId:" + userId);

			if (agreeTalkCallback != null)
            {
				agreeTalkCallback(userId);
            }
        }

        public void OnHoldButtonClicked()
		{
            Debug.Log("[ViewerPrivateTalkMenuController::OnHoldButtonClicked] status:" + status + ", userId:" + userId);
            // isHolding is set before the callback, so the callback receives true here;
            // OnResumeButtonClicked does the same with false.
            isHolding = true;
			if (holdTalkCallback != null)
            {
				holdTalkCallback(userId, isHolding);
            }
        }

        public void OnResumeButtonClicked()
        {
            Debug.Log("[ViewerPrivateTalkMenuController::OnResumeButtonClicked] status:" + status + ", userId:" + userId);
            isHolding = false;
			if (holdTalkCallback != null)
            {
				holdTalkCallback(userId, isHolding);
            }
        }

        public void OnCancelButtonClicked()
		{
            Debug.Log("[ViewerPrivateTalkMenuController::OnCancelButtonClicked] userId:" + userId);

			if (talkCancelCallback != null)
            {
				talkCancelCallback(userId);
            }
        }

        /// <summary>
        /// The toggle is ignored on the MobilePhone platform. Since SetMenuView and OnDisable reset
        /// the layout to general, the panel stays general there.
        /// </summary>
        public void OnMinimumButtonClick()
        {
            Debug.Log("[ViewerPrivateTalkMenuController::OnMinimumButtonClick] userId:" + userId);
            if (VRMeeting2DMenuManager.UiPlatform != ViewerModeUiPlatform.MobilePhone)
            {
	            SetMinimumMode(!inMinimumView);
            }
        }

        /// <summary>
        /// When both roots are assigned, exactly one is active afterwards; a missing root is
        /// skipped.
        /// </summary>
        private void SetMinimumMode(bool isMinimum)
        {
	        inMinimumView = isMinimum;
	        SetGameObjectActive(generalViewRoot, !inMinimumView);
	        SetGameObjectActive(minimumViewRoot, inMinimumView);
        }

        private void SetGameObjectActive(GameObject obj, bool value)
		{
			if (obj != null && obj.activeSelf != value)
			{
				obj.SetActive(value);
			}
		}
	}
}
