using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Menu
{
    // Put on a language button of a speech-to-text menu: the language the button selects.
    public class SpchToTextLangSelectionBtnHelper : MonoBehaviour
    {
        /// <summary>
        /// Defaults to en_US unless set in the Inspector. It is read and set through
        /// BtnLanguageCode.
        /// </summary>
        [SerializeField] private LanguageCode btnLanguageCode = LanguageCode.en_US;

        public LanguageCode BtnLanguageCode
        {
            get { return btnLanguageCode; }
            set { btnLanguageCode = value; }
        }
    }
}
