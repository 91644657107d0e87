/*
 * Shows a release note with a localized confirm button label. SetNoteMessage writes the given text
 * as it is. Once the base show sequence has finished, the scroll bar helper is refreshed against
 * the text already set.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using SmartLocalization;
using VRMeeting.NewLobby;


namespace VRMeeting.Menu
{
    public class ReleaseNoteView : MenuView
    {
        [SerializeField]
        private TextMeshProUGUI noteText = default;
        [SerializeField]
        private TextMeshProUGUI confirmButtonText = default;
        [SerializeField]
        private SingleContentRectScrollBarHelper scrollBarHelper = default;

        public void ChangeLanguage()
        {
            confirmButtonText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Confirm");
        }

        public void SetNoteMessage(string message)
        {
            noteText.text = message;
        }

        protected override IEnumerator ShowMenuCoroutine(System.Action openCompleteCallback)
        {
            yield return base.ShowMenuCoroutine(openCompleteCallback);
            // Runs only after the base coroutine has finished, so the refresh sees the menu in its
            // opened state.
            scrollBarHelper.RefreshScrollBar();
        }
    }
}
