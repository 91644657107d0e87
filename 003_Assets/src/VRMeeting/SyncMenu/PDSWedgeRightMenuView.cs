/*
 * Holds the right wedge's TextMeshPro hint label, whose text the controller sets on each language
 * refresh.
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
    public class PDSWedgeRightMenuView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI hintText;

        public void SetText(string text)
        {
            hintText.text = text;
        }
    }
}
