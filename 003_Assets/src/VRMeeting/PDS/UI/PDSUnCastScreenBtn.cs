/*
 * Ends a content window's cast to one big screen. SetScreenIndex and SetParentContentWindow supply
 * the screen and the window. A click or ForceUnCastToScreen first releases co-owners if the
 * published window data lists any, then records telemetry and asks the window to uncast. Both
 * paths then turn the submenu button back into its cast form and close the submenu through the
 * controller. The two paths differ only in the last argument passed to UnCastToScreen.
 */
using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI
{
	public class PDSUnCastScreenBtn : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI[] screenIndexTexts;
		[SerializeField]
		private PDSSelectCastScreenSubMenuController subMenuController;
		/// <summary>
		/// Not serialized, so it stays null until SetParentContentWindow runs; while null, both
		/// uncast paths only log an error.
		/// </summary>
		private PDSContentWindowBaseController parentContentWindow;
		private InteractButton interactBtn;

		private int screenIndex;
		public int ScreenIndex { get { return screenIndex; } }

		public void SetScreenIndex(int inScreenIndex)
        {
			screenIndex = inScreenIndex;
			if (null != screenIndexTexts)
            {
				for (int i = 0; i < screenIndexTexts.Length; i++)
                {
					if (null != screenIndexTexts[i])
                    {
						// The label is one-based: screen index 0 shows "1" on every assigned text.
						screenIndexTexts[i].text = (screenIndex + 1).ToString();
					}
				}
            }
        }

        public void SetParentContentWindow(PDSContentWindowBaseController inParentContentWindow)
        {
            parentContentWindow = inParentContentWindow;
        }

        public void OnUnCastToScreenBtnClick()
        {
            Debug.Log("[PDSUnCastScreenBtn][OnUnCastToScreenBtnClick] screenIndex : " + screenIndex.ToString());

            if (null != parentContentWindow)
            {
                // Check co owner state
                if (null != parentContentWindow.MyPublishedContentWindowData && !string.IsNullOrEmpty(parentContentWindow.MyPublishedContentWindowData.coOwnerIds) &&
                    null != parentContentWindow.StatusBar && null != parentContentWindow.StatusBar.CoOwnerIcon)
                {
                    Debug.Log("[PDSUnCastScreenBtn][OnUnCastToScreenBtnClick] has co-owner, release the co-owner control");
                    // Has Co-owner, release all co-owner first
                    // Since I am the current control ower, release all co-owner
                    parentContentWindow.StatusBar.CoOwnerIcon.OnRemoveCoOwnerBtnClick();
                }

                parentContentWindow.TelemetryUnCastToScreen();
                // A click always passes true as the last argument, while ForceUnCastToScreen
                // passes its caller's flag, which defaults to false.
                parentContentWindow.UnCastToScreen(screenIndex, null, null, false, true);
            }
            else
            {
                Debug.LogError("[PDSUnCastScreenBtn][OnUnCastToScreenBtnClick] parentContentWindow is null!");
            }

            // Runs even when parentContentWindow is null, so the menu button and submenu are reset
            // whether or not an uncast was requested.
            subMenuController.ShowCastBtn(screenIndex);
            subMenuController.SwitchToOpenCastToScreenSubMenuBtn();
        }

        public void ForceUnCastToScreen(bool inNeedToMoveToHmd = false)
        {
            Debug.Log("[PDSUnCastScreenBtn][ForceUnCastToScreen] inNeedToMoveToHmd : " + inNeedToMoveToHmd.ToString());
            if (null != parentContentWindow)
            {
                // Check co owner state
                if (null != parentContentWindow.MyPublishedContentWindowData && !string.IsNullOrEmpty(parentContentWindow.MyPublishedContentWindowData.coOwnerIds) &&
                    null != parentContentWindow.StatusBar && null != parentContentWindow.StatusBar.CoOwnerIcon)
                {
                    Debug.Log("[PDSUnCastScreenBtn][ForceUnCastToScreen] has co-owner, release the co-owner control");
                    // Has Co-owner, release all co-owner first
                    // Since I am the current control ower, release all co-owner
                    parentContentWindow.StatusBar.CoOwnerIcon.OnRemoveCoOwnerBtnClick();
                }
                parentContentWindow.TelemetryUnCastToScreen();
                parentContentWindow.UnCastToScreen(screenIndex, null, null, false, inNeedToMoveToHmd);
            }
            else
            {
                Debug.LogError("[PDSUnCastScreenBtn][ForceUnCastToScreen] parentContentWindow is null!");
            }

            subMenuController.ShowCastBtn(screenIndex);
            subMenuController.SwitchToOpenCastToScreenSubMenuBtn();
        }

        public void SetBtnEnable(bool inEnable)
        {
            // The InteractButton is looked up on the first call and cached. If the object has no
            // such component, the call does nothing.
            if (null == interactBtn)
            {
                interactBtn = this.gameObject.GetComponent<InteractButton>();
            }
            if (null != interactBtn)
            {
                interactBtn.SetBtnEnable(inEnable);
            }
        }


    }
}
