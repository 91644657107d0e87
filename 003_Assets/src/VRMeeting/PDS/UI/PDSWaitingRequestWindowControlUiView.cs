/*
 * Shows a waiting-for-acceptance message with a localized cancel label. On enable it subscribes to
 * settings-change events and fills both labels, and on disable it unsubscribes. A language change
 * received in between refills the labels with the current language's text.
 */
using SmartLocalization;
using VRMeeting.Events.PDS;
using TMPro;
using UnityEngine;
using CommonComponent;
using VRMeeting.Common;
using VRMeeting.PDS.UI.ContentWindow;
namespace VRMeeting.PDS.UI{
    public class PDSWaitingRequestWindowControlUiView : MonoBehaviour
    {

        #region private variables

        [SerializeField] private TextMeshPro descText;
        [SerializeField] private TextMeshPro cancelBtnText;

        #endregion


        #region MonoBehaviour Interface
        private void OnEnable()
        {

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            SetupL10nHintTexts();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }
        #endregion

        #region PDSSettingsChangedEvent

        #region EventCallbacks

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    SetupL10nHintTexts();
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Uses fixed localization keys. A label not assigned in the inspector is skipped instead
        /// of raising an error.
        /// </summary>
        private void SetupL10nHintTexts()
        {

            if (null != descText)
            {
                descText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WaitingForAcceptWindow_Msg");
            }
            if (null != cancelBtnText)
            {
                cancelBtnText.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Cancel");
            }
        }

        
    }
}
