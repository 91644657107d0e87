/*
 * Menu view whose ChangeLanguage reloads the message text from the sync menu upsell localization
 * key.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Upsell
{
    public class PDSToolUpsellMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI messageText;

        public void ChangeLanguage()
        {
            messageText.text = LanguageManager.Instance.GetTextValue("STRING_SyncMenu_UpsellMessage");
        }
    }
}
