/*
 * Menu view with a message text field and two localization key constants; its controller calls
 * ChangeLanguage in Awake and on each language setting change.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Upsell
{
    public class PDSDesktopAioDisableMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI messageText;
        
        private const string sunriseAndQuestKey = "STRING_MessageMenu_Message_SunriseDesktop";
        private const string otherAioKey = "STRING_MessageMenu_Message_AIODesktop";
        
        public void ChangeLanguage()
        {
        }
    }
}
