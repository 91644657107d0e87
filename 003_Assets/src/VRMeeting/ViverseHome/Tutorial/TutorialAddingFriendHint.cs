using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.ViverseHome.Tutorial
{
    /// <summary>
    /// Hint shown the first time a friend request comes in: how to open the address book to add the friend.
    /// </summary>
    public class TutorialAddingFriendHint : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI contentText = null;
        [SerializeField] private TextMeshProUGUI okBtnText = null;
        [SerializeField] private string titleKey = string.Empty;
        [SerializeField] private string contentKey = string.Empty;
        [SerializeField] private string okBtnKey = string.Empty;

        /// <summary>
        /// Labels are set again on every enable, so a language switch made while the hint was
        /// hidden shows the next time it appears.
        /// </summary>
        private void OnEnable()
        {
            ChangeLanguage();
        }

        public void ChangeLanguage()
        {
            SetLocalizedText(titleText, titleKey);
            SetLocalizedText(contentText, contentKey);
            SetLocalizedText(okBtnText, okBtnKey);
        }

        // The hint is shown once: closing it marks the tip as seen.
        public void OnOKButtonPress()
        {
            var totalData = VRMeetingDataManager.instance.PersonalSavedData.TotalData;
            // Only the first close saves. The flag is cleared locally before the save, and the
            // save's result is only logged.
            if (totalData.FirstTimeShowAddingFriendTip)
            {
                totalData.FirstTimeShowAddingFriendTip = false;
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer((isSuccess) =>
                {
                    Debug.Log("[TutorialAddingFriendHint]:[OnOKButtonPress] save data: " + isSuccess);
                });
            }
            gameObject.SetActive(false);
        }

        private static void SetLocalizedText(TextMeshProUGUI text, string key)
        {
            // An unassigned label or an empty key leaves that label's text as it is.
            if (text == null || string.IsNullOrEmpty(key))
            {
                return;
            }
            string value = LanguageManager.Instance.GetTextValue(key);
            // A key with no text in the current language shows the key itself instead of an empty
            // label.
            text.text = string.IsNullOrEmpty(value) ? key : value;
        }
    }
}
