using System;
using System.Linq;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Menu;

namespace VRMeeting
{
    /// <summary>
    /// Asks the speaking and caption languages before the first caption of a room.
    /// </summary>
    public class CaptionSetLanguageDialogController : MonoBehaviour
    {
        private const float DistanceFromCamera = 1.0f;

        [SerializeField]
        private TMP_Dropdown speakingLanguageDropdown = null;
        [SerializeField]
        private TMP_Dropdown captionLanguageDropdown = null;
        [SerializeField]
        private Button confirmButton = null;
        [SerializeField]
        private Button closeButton = null;

        private void Awake()
        {
            // One option a language, in the order of the language codes that the values are read as.
            if (speakingLanguageDropdown != null)
            {
                // GetValues lists codes by value. Distinct drops aliases, so the options stay one
                // per value and the index matches the code.
                speakingLanguageDropdown.AddOptions(Enum.GetValues(typeof(SpeakingLanguageCode)).Cast<SpeakingLanguageCode>().Distinct()
                    .Select(code => CaptionUtils.ToSpeakingLanguageText(code)).ToList());
            }
            if (captionLanguageDropdown != null)
            {
                captionLanguageDropdown.AddOptions(Enum.GetValues(typeof(CaptionLanguageCode)).Cast<CaptionLanguageCode>()
                    .Select(code => CaptionUtils.LocaleMapping(code)).ToList());
            }
            if (confirmButton != null)
            {
                confirmButton.onClick.AddListener(OnConfirmBtnClick);
            }
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(Close);
            }
        }

        /// <summary>
        /// Removes the listeners that Awake added.
        /// </summary>
        private void OnDestroy()
        {
            if (confirmButton != null)
            {
                confirmButton.onClick.RemoveListener(OnConfirmBtnClick);
            }
            if (closeButton != null)
            {
                closeButton.onClick.RemoveListener(Close);
            }
        }

        /// <summary>
        /// Show the dialog in front of the user with the saved languages selected.
        /// </summary>
        public void MoveToTarget()
        {
            if (speakingLanguageDropdown != null)
            {
                // Without notify, so opening the dialog does not fire value-changed listeners. The
                // code is used as the option index.
                speakingLanguageDropdown.SetValueWithoutNotify((int)CaptionUtils.GetSpeakingLanguageCode());
            }
            if (captionLanguageDropdown != null)
            {
                captionLanguageDropdown.SetValueWithoutNotify((int)CaptionUtils.GetCaptionLanguageCode());
            }

            MenuUtil.MoveInFrontOfPlayer(transform, DistanceFromCamera);
            EventBus.TriggerEvent(new LiveCaptionSelectLanguageOpenedEvent(gameObject));
        }

        public void Close()
        {
            // Guard so the closed event fires only once, even if Close is called again.
            if (!gameObject.activeSelf)
            {
                return;
            }
            gameObject.SetActive(false);
            EventBus.TriggerEvent(new LiveCaptionSelectLanguageClosedEvent());
        }

        /// <summary>
        /// The selected index is cast straight to the enum, so index n must be the code with value
        /// n. A missing dropdown keeps the saved language.
        /// </summary>
        private void OnConfirmBtnClick()
        {
            SpeakingLanguageCode speakingLanguageCode = speakingLanguageDropdown != null
                ? (SpeakingLanguageCode)speakingLanguageDropdown.value
                : CaptionUtils.GetSpeakingLanguageCode();
            CaptionLanguageCode captionLanguageCode = captionLanguageDropdown != null
                ? (CaptionLanguageCode)captionLanguageDropdown.value
                : CaptionUtils.GetCaptionLanguageCode();

            // Close first, so the closed event goes out before the language event.
            Close();
            EventBus.TriggerEvent(new CaptionSelectLanguageEvent(speakingLanguageCode, captionLanguageCode));
        }
    }
}
