/*
 * Shows a hint inside the file browser and handles its two actions. Clicking the text requests a
 * web page window just in front of the parent window and then closes the hint. Closing stores a
 * flag in the personal saved data, saves it to the server and hides the hint once the save reports
 * back. The text is chosen on enable and again on each language change.
 */
using System;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelFileBrowserHintController : MonoBehaviour
    {
        [SerializeField]
        private Transform parentWinTrans;

        [SerializeField]
        private TextMeshProUGUI hintText;

        /// <summary>
        /// The text is set before listening, so the hint is correct as soon as it appears.
        /// </summary>
        private void OnEnable()
        {
            SetupL10n();

            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public void Show(bool inShow)
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserHintController][Show] show : " + inShow.ToString());

            // Only toggles the GameObject when the requested state differs from the current one.
            if(inShow != gameObject.activeSelf)
            {
                gameObject.SetActive(inShow);
            }
        }

        public void OnHintTextClick()
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserHintController][OnHintTextClick]");

            // 1. create webpage window
            Vector3 pos = parentWinTrans.position + parentWinTrans.forward * (-0.1f);
            Quaternion rotation = parentWinTrans.rotation;

            // The window is placed 0.1 units against the parent window's forward direction, with
            // the parent's rotation.
            CommonComponent.EventBus.TriggerEvent(new PDSCreateWebPageWindowAtFixedPointEvent(
                CommonComponent.Hand.RIGHT,
                positionWindow: pos,
                rotationWindow: rotation
            ));

            // 2. close the hint
            OnCloseHintBtnClick();
        }

        public void OnCloseHintBtnClick()
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserHintController][OnCloseHintBtnClick]");

            // The flag is set locally first and then the whole personal data is sent; hiding waits
            // for the save callback.
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.ClosedUploadFileHint = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(OnSavePersonalDataComplete);
        }

        private void OnSavePersonalDataComplete(bool inOk)
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserHintController][OnSavePersonalDataComplete] inOk : "+ inOk.ToString());

            // Hides the hint whatever inOk reports.
            Show(false);
        }

        private void SetupL10n()
        {
            var hintKey = "";

            // A personal file room takes precedence over the China build check, and the key itself
            // is shown when the lookup returns null or empty.
            if(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                hintKey = "STRING_FileBrowser_LoFi_FileManagement_Hint";
            }
            else if(Version.IsChinaSku)
            {
                hintKey = "STRING_FileBrowser_Vfb_FileManagement_Hint_CN";
            }
            else
            {
                hintKey = "STRING_FileBrowser_Vfb_FileManagement_Hint";
            }

            string textValue = LanguageManager.Instance.GetTextValue(hintKey);
            hintText.text = (string.IsNullOrEmpty(textValue)) ? hintKey : textValue;
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                UnityEngine.Debug.Log("[PDSPanelFileBrowserHintController][OnPDSSettingsChangedEvent] Language changed to lang : " + ( (string)inEvent.newSettingValue ));
                SetupL10n();
            }
        }
    }
}
