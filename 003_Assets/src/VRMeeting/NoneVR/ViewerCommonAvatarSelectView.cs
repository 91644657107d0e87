using TMPro;
using UnityEngine;
using SmartLocalization;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonAvatarSelectView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private string titleTextKey = "";
        [SerializeField] private TextMeshProUGUI[] labelTexts = new TextMeshProUGUI[0];
        [SerializeField] private string[] labelTextKeys = new string[0];

        public void ChangeLanguage()
        {
            if (titleText != null && !string.IsNullOrEmpty(titleTextKey))
            {
                titleText.text = LanguageManager.Instance.GetTextValue(titleTextKey);
            }

            // Texts and keys are paired by index, and the shorter array bounds the loop, so extra
            // entries in either array are ignored. A null text or an empty key leaves that label's
            // current text.
            int count = Mathf.Min(labelTexts.Length, labelTextKeys.Length);
            for (int i = 0; i < count; i++)
            {
                if (labelTexts[i] != null && !string.IsNullOrEmpty(labelTextKeys[i]))
                {
                    labelTexts[i].text = LanguageManager.Instance.GetTextValue(labelTextKeys[i]);
                }
            }
        }
    }
}
