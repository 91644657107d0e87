using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// One "cast to big screen N" button of the cast sub menu; its twin is PDSUnCastScreenBtn.
    /// </summary>
	public class PDSCastScreenBtn : MonoBehaviour
	{
		/// <summary>
		/// Both texts show the same number; entries left empty in the inspector are skipped.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI[] screenIndexTexts;
		[SerializeField]
		private PDSSelectCastScreenSubMenuController subMenuController;
		private PDSContentWindowBaseController parentContentWindow;
		private InteractButton interactBtn;

		private int screenIndex;
		public int ScreenIndex { get { return screenIndex; } }

		/// <summary>
		/// Screen indices are 0-based, but the label is 1-based: index 0 shows "1", index 2 shows
		/// "3".
		/// </summary>
		public void SetScreenIndex(int inScreenIndex)
        {
			screenIndex = inScreenIndex;
			if (null != screenIndexTexts)
            {
				for (int i = 0; i < screenIndexTexts.Length; i++)
                {
					if (null != screenIndexTexts[i])
                    {
						screenIndexTexts[i].text = (screenIndex + 1).ToString();
					}
				}
            }
        }

        public void SetParentContentWindow(PDSContentWindowBaseController inParentContentWindow)
        {
            parentContentWindow = inParentContentWindow;
        }

        public void OnCastToScreenBtnClick()
        {
            Debug.Log("[PDSCastScreenBtn][OnCastToScreenBtnClick] screenIndex : " + screenIndex.ToString());

            if (null == parentContentWindow)
            {
                Debug.LogError("[PDSCastScreenBtn][OnCastToScreenBtnClick] parentContentWindow is null!");
                return;
            }

            // The uncast button for this screen appears only when the cast succeeds.
            if (parentContentWindow.CastToScreen(screenIndex, null, null))
            {
                subMenuController.ShowUnCastBtn(screenIndex);
            }
            // The cast sub menu always collapses back to its open button, whether or not the cast
            // succeeded.
            subMenuController.SwitchToOpenCastToScreenSubMenuBtn();
        }

        public void SetBtnEnable(bool inEnable)
        {
            if (null == interactBtn)
            {
                // Looked up once and cached; with no InteractButton on this object the call does
                // nothing.
                interactBtn = this.gameObject.GetComponent<InteractButton>();
            }
            if (null != interactBtn)
            {
                interactBtn.SetBtnEnable(inEnable);
            }
        }
	}
}
