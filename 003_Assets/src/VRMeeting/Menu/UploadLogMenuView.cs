using CommonComponent.LogManager;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Log upload menu with two independent groups: the send phase and the voice-log recording
    /// phase. Each group shows only one of its roots at a time. Every serialized reference may be
    /// left empty, so each use checks for null.
    /// </summary>
    public class UploadLogMenuView : MenuView
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI infoText = null;
        [SerializeField] private TextMeshProUGUI resultText = null;
        [SerializeField] private TextMeshProUGUI errorMsgText = null;
        [SerializeField] private TextMeshProUGUI voiceLogLengthText = null;

        [SerializeField] private GameObject beforeSentRoot = null;
        [SerializeField] private GameObject sendingRoot = null;
        [SerializeField] private GameObject afterSentRoot = null;

        [SerializeField] private GameObject beforeRecordingRoot = null;
        [SerializeField] private GameObject duringRecordingRoot = null;
        [SerializeField] private GameObject afterRecordingRoot = null;

        [SerializeField] private AudioSource voiceLogAudioSource = null;

        private const string TitleKey = "STRING_UploadLog_Title";
        private const string InfoKey = "STRING_UploadLog_Info";
        private const string SentKey = "STRING_UploadLog_Sent";
        private const string FailedKey = "STRING_UploadLog_Failed";

        private string fixedText = "";
        private string userName = "";
        private string roomName = "";

        public void ChangeLanguage()
        {
            if (titleText != null)
                titleText.text = LanguageManager.Instance.GetTextValue(TitleKey);
            // The info text is localized too, so it is rebuilt from the stored names whenever the
            // language changes.
            UpdateInfoText();
        }

        public void DisplayBeforeSent(string fixedTextParaData, string userNameParaData, string roomNameParaData)
        {
            // Null arguments are stored as empty strings so UpdateInfoText always has text to show
            // when it runs again after a language change.
            fixedText = fixedTextParaData ?? "";
            userName = userNameParaData ?? "";
            roomName = roomNameParaData ?? "";
            UpdateInfoText();
            SetSendPhase(beforeSentRoot);
        }

        public void DisplaySending()
        {
            SetSendPhase(sendingRoot);
        }

        public void DisplayAfterSent(int ticketNumber)
        {
            if (resultText != null)
                resultText.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue(SentKey), ticketNumber);
            HideErrorMsg();
            SetSendPhase(afterSentRoot);
        }

        public void DisplaySendFailed(LogManager.UploadLogErrorCode errorCode)
        {
            if (errorMsgText != null)
            {
                // The error code is shown as its integer value after the localized text, for
                // example "<failed text> (3)".
                errorMsgText.text = string.Format("{0} ({1})", LanguageManager.Instance.GetTextValue(FailedKey), (int)errorCode);
                SetActive(errorMsgText.gameObject, true);
            }
            // A failure returns to the before-sent root. The error text stays visible until
            // HideErrorMsg runs, which a later DisplayAfterSent does.
            SetSendPhase(beforeSentRoot);
        }

        public void HideErrorMsg()
        {
            if (errorMsgText != null)
                SetActive(errorMsgText.gameObject, false);
        }

        public void DisplayBeforeRecordingVoiceLogUi()
        {
            SetRecordPhase(beforeRecordingRoot);
        }

        public void DisplayDuringRecordingVoiceLogUi()
        {
            SetRecordPhase(duringRecordingRoot);
        }

        public void DisplayAfterRecordingVoiceLogUi(float clipLength)
        {
            // Minutes, then seconds padded to two digits, both rounded down. For example, 125.7 s
            // gives 2 and 5, shown as "2:05".
            if (voiceLogLengthText != null)
                voiceLogLengthText.text = string.Format("{0:0}:{1:00}", Mathf.Floor(clipLength / 60f), Mathf.Floor(clipLength % 60f));
            SetRecordPhase(afterRecordingRoot);
        }

        public void StartPlayingVoiceLogAudioClip(AudioClip clip)
        {
            // A missing source or clip does nothing.
            if (voiceLogAudioSource == null || clip == null)
                return;
            voiceLogAudioSource.clip = clip;
            voiceLogAudioSource.Play();
        }

        public void StopPlayingVoiceLogAudioClip()
        {
            if (voiceLogAudioSource != null && voiceLogAudioSource.isPlaying)
                voiceLogAudioSource.Stop();
        }

        public void DeleteVoiceLogAudioClip()
        {
            // Playback is stopped before the clip is taken off the source.
            StopPlayingVoiceLogAudioClip();
            if (voiceLogAudioSource != null)
                voiceLogAudioSource.clip = null;
            if (voiceLogLengthText != null)
                voiceLogLengthText.text = "";
        }

        private void UpdateInfoText()
        {
            if (infoText != null)
                infoText.text = string.Format(LanguageManager.Instance.GetTextValue(InfoKey) + "\n{0}\n{1}\n{2}", fixedText, userName, roomName);
        }

        /// <summary>
        /// Only the root equal to shown is active. Passing null hides all three.
        /// </summary>
        private void SetSendPhase(GameObject shown)
        {
            SetActive(beforeSentRoot, beforeSentRoot == shown);
            SetActive(sendingRoot, sendingRoot == shown);
            SetActive(afterSentRoot, afterSentRoot == shown);
        }

        private void SetRecordPhase(GameObject shown)
        {
            SetActive(beforeRecordingRoot, beforeRecordingRoot == shown);
            SetActive(duringRecordingRoot, duringRecordingRoot == shown);
            SetActive(afterRecordingRoot, afterRecordingRoot == shown);
        }

        private void SetActive(GameObject obj, bool value)
        {
            // Null objects are skipped, and SetActive is called only when the state actually
            // changes.
            if (obj != null && obj.activeSelf != value)
                obj.SetActive(value);
        }
    }
}
