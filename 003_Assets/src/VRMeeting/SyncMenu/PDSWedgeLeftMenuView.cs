/*
 * Holds the left wedge's TextMeshPro hint label, whose text the controller replaces on every
 * language refresh.
 */
using UnityEngine;
using TMPro;
using VRMeeting.BackgroundMusic;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Util;
using VRMeeting.Voice;

namespace VRMeeting.SyncMenu
{
    public class PDSWedgeLeftMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI hintText;

        public void ChangeLanguage(string text)
        {
            hintText.text = text;
        }

    }
}
