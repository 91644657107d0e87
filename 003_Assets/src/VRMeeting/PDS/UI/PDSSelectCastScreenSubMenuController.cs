/*
 * Drives the submenu that offers one button per big screen for casting a content window. Show
 * builds the buttons from the big-screen count and turns the button of the screen this window
 * already casts to into its uncast form. It then broadcasts that this window opened the menu and,
 * if the window casts nowhere, blocks the window while it asks the multiplayer manager which
 * screens are occupied. The reply event lowers the blocker and disables buttons of occupied
 * screens. When another window broadcasts that it opened its menu, an open menu here closes itself
 * through the status bar.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDSBigScreen;
using VRMeeting.Events;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDSBigScreen;

namespace VRMeeting.PDS.UI
{
	public class PDSSelectCastScreenSubMenuController : MonoBehaviour
	{
		[SerializeField]
		private PDSContentWindowBaseController parentContenWindow;
        [SerializeField]
        private PDSStatusBarBaseView statusBarView;
		[SerializeField]
		private PDSSelectCastScreenSubMenuView menuView;
		public PDSSelectCastScreenSubMenuView MenuView { get { return menuView; } }
		/// <summary>
		/// True from the moment Show raises the blocker until the screens reply or OnDisable lowers
		/// it again.
		/// </summary>
		private bool isWaitingScreens = false;

		#region Monobehaviour
		private void OnEnable()
		{
			// Listening starts only while enabled. Show activates the object before broadcasting,
			// so this menu also receives its own open event and ignores it by instance ID.
			EventBus.StartListeningEvent<PDSShowingCastToBigScreenMenuEvent>(OnPDSShowingCastToBigScreenMenuEvent);
			EventBus.StartListeningEvent<GetContentRoomPresenterDataScreensCompleteEvent>(OnGetContentRoomPresenterDataScreensCompleteEvent);
		}

		private void OnDisable()
		{
			EventBus.StopListeningEvent<PDSShowingCastToBigScreenMenuEvent>(OnPDSShowingCastToBigScreenMenuEvent);
			EventBus.StopListeningEvent<GetContentRoomPresenterDataScreensCompleteEvent>(OnGetContentRoomPresenterDataScreensCompleteEvent);
			// Once disabled, the pending reply no longer reaches this object, so the blocker is
			// lowered here instead; otherwise the window would stay blocked.
			if (isWaitingScreens && null != parentContenWindow)
			{
				isWaitingScreens = false;
				parentContenWindow.SetBlockerActive(false);
			}
		}
		#endregion

		public void Show()
		{
			if (null == menuView)
            {
				Debug.LogError("[PDSSelectCastScreenSubMenuController][Show] No menuView, please assign it");
				return;
            }
			if (null == parentContenWindow)
            {
				Debug.LogError("[PDSSelectCastScreenSubMenuController][Show] No parentContenWindow, please assign it");
				return;
            }
            // The returned count sets both how many buttons the view creates and how many screen
            // indices the loop below checks.
            int tempBigScreenNum = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
            Debug.Log("[PDSSelectCastScreenSubMenuController][Show] tempBigScreenNum : " + tempBigScreenNum.ToString());
            menuView.CreateCastScreenBtns(tempBigScreenNum, parentContenWindow);
            gameObject.SetActive(true);

			// Only the first screen found casting gets the uncast button; the break stops the
			// search there.
			for (int i = 0; i < tempBigScreenNum; i++)
            {
				if (parentContenWindow.IsCastingToBigScreen(i))
                {
					Debug.Log("[PDSSelectCastScreenSubMenuController][Show] window is casting to big screen : " + i.ToString());
					menuView.ShowUnCastBtn(i);
					break;
				}
            }

            // Trriger event to let other window to close big screen cast sub menu
            EventBus.TriggerEvent(new PDSShowingCastToBigScreenMenuEvent(parentContenWindow.gameObject.GetInstanceID()));
            // Paired with the close preview event that Hide sends for the same window object.
            EventBus.TriggerEvent(new OpenBigScreenIndexPreviewEvent(parentContenWindow.gameObject));

            // Occupancy is refreshed only when this window casts to no screen; otherwise the
            // button states set above are left as they are.
            if (false == parentContenWindow.IsCastingToAnyBigScreen())
			{
				if (null != parentContenWindow)
				{
					parentContenWindow.SetBlockerActive(true);
					isWaitingScreens = true;
				}
				// Rquest current occupied screens info
				Debug.Log("[PDSSelectCastScreenSubMenuController][Show] When open the big screen sub menu, get the information from server again");
				VRMeetingMultiplayerManager.instance.GetCurrentPresenterStateScreens();

			}
        }
		
		public void Hide()
        {
            // Unlike Show, this has no null check, so parentContenWindow must be assigned before
            // Hide is called.
            EventBus.TriggerEvent(new CloseBigScreenIndexPreviewEvent(parentContenWindow.gameObject));
            gameObject.SetActive(false);
        }
		
		public void ShowUnCastBtn(int inScreenIndex)
        {
			menuView.ShowUnCastBtn(inScreenIndex);
        }

		public void ShowCastBtn(int inScreenIndex)
        {
			menuView.ShowCastBtn(inScreenIndex);
        }
        #region Cast to screen func

        /// <summary>
        /// Closes the menu through the status bar's close handler, the same path used when another
        /// window opens its menu.
        /// </summary>
        public void SwitchToOpenCastToScreenSubMenuBtn()
        {
            statusBarView.OnCloseCastToBigScreenSubMenuClick();
        }

		public void SetCastToScreenBtnToNormal(int inScreenIndex)
        {
            Debug.Log("[PDSSelectCastScreenSubMenuController][SetCastToScreenBtnToNormal] inScreenIndex : " + inScreenIndex.ToString());
            menuView.SetCastToScreenBtnToNormal(inScreenIndex);
        }

        public void SetCastToScreenBtnEnable(int inScreenIndex, bool inEnable)
        {
            Debug.Log("[PDSSelectCastScreenSubMenuController][SetCastToScreenBtnEnable] inScreenIndex : " + inScreenIndex.ToString() + ", enable : " + inEnable.ToString());
            menuView.SetBtnEnable(inScreenIndex, inEnable);
        }

        public void ForceClickUnCastToScreenBtnAndNoMoveBack(int inIndex, bool inNeedToMoveToHmd = false)
        {
            Debug.Log("[PDSSelectCastScreenSubMenuController][ForceClickUnCastToScreenBtnAndNoMoveBack] inIndex : " + inIndex.ToString() + ", inNeedToMoveToHmd : " + inNeedToMoveToHmd.ToString());
            menuView.ForceClickUnCastToScreenBtn(inIndex, inNeedToMoveToHmd);
        }

        public void OnPDSShowingCastToBigScreenMenuEvent(PDSShowingCastToBigScreenMenuEvent inEvent)
        {
            Debug.Log("[PDSSelectCastScreenSubMenuController][OnPDSShowingCastToBigScreenMenuEvent] go : " + inEvent.gameObjId.ToString() + " self : " + parentContenWindow.gameObject.GetInstanceID().ToString());
            // Compares instance IDs: if this window's object has ID 500 and the event carries 500,
            // nothing happens, while any other ID closes this menu.
            if (inEvent.gameObjId != parentContenWindow.gameObject.GetInstanceID())
            {
                Debug.Log("[PDSSelectCastScreenSubMenuController][OnPDSShowingCastToBigScreenMenuEvent] Other window open the sub cast to screen menu, close self's sub menu");
                // Only an open menu is closed, so a menu that is already hidden does not trigger
                // the status bar's close handler.
                if (this.gameObject.activeSelf)
                {
                    statusBarView.OnCloseCastToBigScreenSubMenuClick();
                }
            }
        }

		public void OnGetContentRoomPresenterDataScreensCompleteEvent(GetContentRoomPresenterDataScreensCompleteEvent inEvent)
        {
            Debug.Log("[PDSSelectCastScreenSubMenuController][OnGetContentRoomPresenterDataScreensCompleteEvent][Enter]");
            isWaitingScreens = false;
            if (null != parentContenWindow)
            {
                parentContenWindow.SetBlockerActive(false);
            }
            if (null != inEvent && null != inEvent.data && null != inEvent.data.screens)
            {
                for (int i = 0; i < inEvent.data.screens.Length; i++)
                {
                    // A null or empty presenterId means the screen is free. For example,
                    // screenIndex 1 with a non-empty presenterId leads to SetBtnEnable(1, false).
                    bool screenOccupied = !string.IsNullOrEmpty(inEvent.data.screens[i].presenterId);
                    Debug.Log("[PDSSelectCastScreenSubMenuController][OnGetContentRoomPresenterDataScreensCompleteEvent] Screen : " + inEvent.data.screens[i].screenIndex.ToString() + " is occuppied : " + inEvent.data.screens[i].presenterId);
                    // The button is found by the screenIndex in the data, not by the loop position
                    // i.
                    menuView.SetBtnEnable(inEvent.data.screens[i].screenIndex, !screenOccupied);
                }
            }
            Debug.Log("[PDSSelectCastScreenSubMenuController][OnGetContentRoomPresenterDataScreensCompleteEvent][Leave]");
        }
#endregion
    }
}
