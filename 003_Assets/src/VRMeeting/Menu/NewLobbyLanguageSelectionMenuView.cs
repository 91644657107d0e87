/*
 * Fills the language menu's title and subtitle from the localization manager and refreshes a
 * scroll bar helper once the menu has been shown.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using VRMeeting.NewLobby;

namespace VRMeeting.Menu
{
    public class NewLobbyLanguageSelectionMenuView : MenuView
    {
        [SerializeField] private TMP_Text titleText = null;
        [SerializeField] private TMP_Text subTitleText = null;
        [SerializeField] private SingleContentRectScrollBarHelper scrollBarHelper = null;

        /// <summary>
        /// Strings are looked up at call time, so calling this again after the active language
        /// changes rewrites both labels.
        /// </summary>
        public void ChangeLanguage()
        {
            this.titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LanguageSelectionMenu_Title");
            this.subTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LanguageSelectionMenu_SubTitle");
        }

        protected override IEnumerator ShowMenuCoroutine(Action openCompleteCallback)
        {
            // The scroll bar refresh runs only after the base show coroutine has run to its end.
            yield return base.ShowMenuCoroutine(openCompleteCallback);
            scrollBarHelper.RefreshScrollBar();
        }
    }
}
