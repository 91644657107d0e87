/*
 * Keyboard menu controller that has no model and does nothing on enable or disable; it only keeps
 * the view passed to SetMenuView, cast to InRoomKeyboardMenuView.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    public class InRoomKeyboardMenuController : MenuController
    {
        private InRoomKeyboardMenuView inRoomKeyboardMenuView;

        protected override void SetMenuView(MenuView view)
        {
            inRoomKeyboardMenuView = view as InRoomKeyboardMenuView;
        }

        protected override void CreateMenuModel()
        {
            //do nothing
        }

        private void OnEnable()
        {
            //do nothing
        }

        private void OnDisable()
        {
            //do nothing
        }

    }
}
