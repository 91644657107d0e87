/*
 * Controls the screen overlay tutorial menu: it refreshes the view's appearance on every enable
 * and closes the menu when its close button is clicked.
 */
using UnityEngine;

namespace VRMeeting.Menu
{
	public class ScreenOverlayTutorialMenuController : MenuController
	{
		private ScreenOverlayTutorialMenuView screenOverlayTutorialMenuView;

		void OnEnable()
		{
			screenOverlayTutorialMenuView.ChangeAppearance();
		}
		
		protected override void SetMenuView(MenuView view)
		{
			screenOverlayTutorialMenuView = (view as ScreenOverlayTutorialMenuView);
		}
		
		protected override void CreateMenuModel()
		{

		}

		public void OnCloseButtonClicked()
		{
			Close();
		}
	}
}
