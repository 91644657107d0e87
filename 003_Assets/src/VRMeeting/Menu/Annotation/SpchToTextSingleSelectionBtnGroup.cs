using System;
using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Menu.Annotation
{
    /// <summary>
    /// The speech to text language buttons: one of them is shown as selected.
    /// </summary>
    public class SpchToTextSingleSelectionBtnGroup : MonoBehaviour
    {
        [Serializable]
        public class LanguageButton
        {
            public LanguageCode languageCode;
            public GameObject selectedObj;
            public GameObject unselectedObj;
        }

        [SerializeField]
        private LanguageButton[] buttons = new LanguageButton[0];

        /// <summary>
        /// Only SelectButton changes which objects are shown, so the buttons do not reflect this
        /// starting value until it is called.
        /// </summary>
        private LanguageCode selectedLanguageCode = LanguageCode.UNIVERSAL;

        public LanguageCode SelectedLanguageCode
        {
            get { return selectedLanguageCode; }
        }

        public void SelectButton(LanguageCode inLanguageCode)
        {
            // The code is stored even when no button has it, and every button then shows its
            // unselected object.
            selectedLanguageCode = inLanguageCode;
            foreach (LanguageButton button in buttons)
            {
                // Null entries and unset objects are skipped, so a partly filled inspector array
                // does not throw.
                if (null == button)
                {
                    continue;
                }
                bool isSelected = button.languageCode == inLanguageCode;
                if (null != button.selectedObj)
                {
                    button.selectedObj.SetActive(isSelected);
                }
                if (null != button.unselectedObj)
                {
                    button.unselectedObj.SetActive(!isSelected);
                }
            }
        }
    }
}
