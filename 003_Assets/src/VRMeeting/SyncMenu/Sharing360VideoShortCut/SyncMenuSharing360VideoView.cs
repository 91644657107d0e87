/*
 * Fills a title and a join button label with localized strings, with the title formatted from the
 * current 360 video owner name. The texts are set in Start, in OnEnable, and on each language
 * setting change that arrives while the view is enabled. SetTitleText lets a caller replace the
 * title directly.
 */
using System;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;

namespace VRMeeting.SyncMenu.Sharing360VideoShortCut
{
    public class SyncMenuSharing360VideoView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI joinBtnText;

        void Start()
        {
            this.SetupL10nHintTexts();
        }

        private void OnEnable()
        {
            this.SetupL10nHintTexts();

            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                if (SettingsItemId.Language == inEvent.settingItemId)
                {
                    this.SetupL10nHintTexts();
                }
            }
        }

        protected virtual void SetupL10nHintTexts()
        {
            if (null != this.title)
            {
                // Stays empty when the sphere manager instance is null, so the title is formatted
                // with an empty owner name.
                string nowOwnerName = "";
                if (null != JalveVik.Video360SphereManager.Instance)
                {
                    nowOwnerName = JalveVik.Video360SphereManager.Instance.OwnerName;
                }
                string titleWithArg = LanguageManager.Instance.GetTextValue("STRING_Hint_360VideoSharing");
                string title = "";
                // string.Format throws FormatException when the template refers to an index above
                // zero or has unbalanced braces, and the raw template is then shown. For example,
                // "{0} is sharing" gets the owner name inserted, while "{1} is sharing" falls back
                // to itself.
                try
                {
                    title = string.Format(titleWithArg, nowOwnerName);
                }
                catch (Exception)
                {
                    Debug.Log("SyncMenuSharing360VideoView::SetupL10nHintTexts format error");
                    title = titleWithArg;
                }

                this.title.text = title;
            }

            if (null != this.joinBtnText)
            {
                var joinBtnStr = LanguageManager.Instance.GetTextValue("STRING_Viewer_RoomLoginMenu_Btn_Join");
                this.joinBtnText.text = joinBtnStr;
            }
        }

        /// <summary>
        /// Unlike SetupL10nHintTexts, this does no null check on title. The next OnEnable or
        /// language change replaces the text again, and ForceMeshUpdate rebuilds the mesh at once.
        /// </summary>
        public void SetTitleText(string nowTitle)
        {
            this.title.text = nowTitle;
            this.title.ForceMeshUpdate();
        }
    }
}
