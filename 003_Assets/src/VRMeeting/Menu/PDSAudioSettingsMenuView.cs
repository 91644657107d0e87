/*
 * Drives the audio settings page: its localized labels, which device-specific rows are visible,
 * the visuals of the mute, AGC and noise-cancelling toggles, and the on-screen state of a
 * record-then-play-back voice test. The voice test moves through three display states, each set by
 * an outside call. DisplayDuringTestingVoiceQuality starts a one-second recording clock.
 * DisplayDuringPlayingVoiceQuality stops that clock, plays the given clip and starts a
 * tenth-of-a-second playback clock. DisplayBeforeTestingVoiceQuality returns the view to idle and
 * cancels both clocks. The two clocks run through InvokeRepeating and share the
 * recordingOrPlayingTime counter, and the playback clock calls the idle method itself once the
 * audio source stops playing.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    public class PDSAudioSettingsMenuView : MenuView
    {
        private const string audioDevicesLocalizationKey = "STRING_SettingsMenu_Audio_AudioDevices";
        private const string testVoiceQualityLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality";
        private const string testVoiceQualityDetailLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality_Detail";
        private const string startLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality_Button_Start";
        private const string stopLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality_Button_Stop";
        private const string recordingLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality_Status_Recording";
        private const string playingLocalizationKey = "STRING_SettingsMenu_Audio_TestVoiceQuality_Status_Playing";
        private const string environmentLocalizationKey = "STRING_SettingsMenu_Audio_Environment";
        private const string soundEffectLocalizationKey = "STRING_SettingsMenu_Audio_SoundEffect";
        private const string soundEffectDetailLocalizationKey = "STRING_SettingsMenu_Audio_SoundEffect_Detail";

        private const string selectMicLocalizationKey = "STRING_Viewer_Settings_Select_Microphone";
        private const string agcLocalizationKey = "STRING_Viewer_Settings_Microphone_AGC";
        private const string noiseCancellingLocalizationKey = "STRING_SettingsMenu_Audio_NoiseCanceling";
        private const string noiseCancellingDetailLocalizationKey = "STRING_SettingsMenu_Audio_NoiseCanceling_Detail";
        [SerializeField] private TextMeshProUGUI audioDevicesText;
        [SerializeField] private TextMeshProUGUI selectMicText;
        [SerializeField] private TextMeshProUGUI agcText;
        [SerializeField] private TextMeshProUGUI testVoiceQualityText;
        [SerializeField] private TextMeshProUGUI testVoiceQualityDetailText;
        [SerializeField] private TextMeshProUGUI startText;
        [SerializeField] private TextMeshProUGUI disableButtonStartText;
        [SerializeField] private TextMeshProUGUI recordingText;
        [SerializeField] private TextMeshProUGUI recordOrPlayTimeText;
        [SerializeField] private TextMeshProUGUI environmentText;
        [SerializeField] private TextMeshProUGUI soundEffectText;
        [SerializeField] private TextMeshProUGUI soundEffectDetailText;
        [SerializeField] private TextMeshProUGUI noiseCancellingText;
        [SerializeField] private TextMeshProUGUI noiseCancellingDetailText;
        [SerializeField] private GameObject animationRootObj;
        [SerializeField] private GameObject animationStartObj;
        [SerializeField] private GameObject animationStopObj;
        /// <summary>
        /// Plays back the recorded clip; its isPlaying flag is what ends the playback clock.
        /// </summary>
        [SerializeField] private AudioSource afterRecordingVoiceAudioSource;

        [SerializeField] private GameObject enabledStartStopButton;
        [SerializeField] private GameObject disabledStartStopButton;
        [SerializeField] private GameObject muteStatusButton;
        [SerializeField] private GameObject unmuteStatusButton;
        [SerializeField] private GameObject agc;
        [SerializeField] private GameObject agcPressed;
        [SerializeField] private GameObject noiseCancellingButton;
        [SerializeField] private GameObject noiseCancellingButtonPressed;
        [SerializeField] private Scrollbar scrollBar;
        [SerializeField] private GameObject[] deviceGeneralSettingsVR;
        [SerializeField] private GameObject[] deviceGeneralSettingsViewer;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVE;
        [SerializeField] private GameObject[] deviceSpecificSettingsHorus;
        [SerializeField] private GameObject[] deviceSpecificSettingsIndex;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro;
        [SerializeField] private GameObject[] deviceSpecificSettingsVIVEPro2;
        [SerializeField] private GameObject[] deviceSpecificSettingsSUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsHUE;
        [SerializeField] private GameObject[] deviceSpecificSettingsEyra;
        [SerializeField] private GameObject[] deviceSpecificSettingsPurePC;
        [SerializeField] private GameObject[] deviceSpecificSettingsPureMacOS;
        /// <summary>
        /// Seconds between recording-clock ticks. Each tick also adds this amount to
        /// recordingOrPlayingTime, so the shown time advances by this fixed step rather than by
        /// measured time.
        /// </summary>
        private float voiceRecordingTimeTextUpdateInterval = 1f;
        /// <summary>
        /// Playback clock step. At 0.1 seconds the text is redrawn ten times a second, though
        /// SecondsToMinutes shows only whole seconds.
        /// </summary>
        private float voicePlayingTimeTextUpdateInterval = 0.1f;
        /// <summary>
        /// Counter shared by both clocks; each start method sets it to 0 before its InvokeRepeating
        /// begins.
        /// </summary>
        private float recordingOrPlayingTime;
        private float voiceAudioClipLength;

        /// <summary>
        /// Every label uses the same lookup: when the key yields null or empty text the label keeps
        /// what it has, otherwise it takes the localized value. Both startText and
        /// disableButtonStartText receive the start label, so running this during a test puts the
        /// start wording on the main button. Unassigned labels are skipped after the lookup.
        /// </summary>
        public void ChangeLanguage()
        {
            var combinedText = LanguageManager.Instance.GetTextValue(testVoiceQualityLocalizationKey);
            if (testVoiceQualityText != null)
            {
                testVoiceQualityText.text = string.IsNullOrEmpty(combinedText) ? testVoiceQualityText.text : combinedText;
            }
            combinedText = LanguageManager.Instance.GetTextValue(testVoiceQualityDetailLocalizationKey);
            if (testVoiceQualityDetailText != null)
            {
                testVoiceQualityDetailText.text = string.IsNullOrEmpty(combinedText)
                    ? testVoiceQualityDetailText.text
                    : combinedText;
            }
            combinedText = LanguageManager.Instance.GetTextValue(startLocalizationKey);
            if (startText != null)
            {
                startText.text = string.IsNullOrEmpty(combinedText) ? startText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(recordingLocalizationKey);
            if (recordingText != null)
            {
                recordingText.text = string.IsNullOrEmpty(combinedText) ? recordingText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(startLocalizationKey);
            if (disableButtonStartText != null)
            {
                disableButtonStartText.text = string.IsNullOrEmpty(combinedText)
                    ? disableButtonStartText.text
                    : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(audioDevicesLocalizationKey);
            if (audioDevicesText != null)
            {
                audioDevicesText.text = string.IsNullOrEmpty(combinedText) ? audioDevicesText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(environmentLocalizationKey);
            if (environmentText != null)
            {
                environmentText.text = string.IsNullOrEmpty(combinedText) ? environmentText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(soundEffectLocalizationKey);
            if (soundEffectText != null)
            {
                soundEffectText.text = string.IsNullOrEmpty(combinedText) ? soundEffectText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(soundEffectDetailLocalizationKey);
            if (soundEffectDetailText != null)
            {
                soundEffectDetailText.text = string.IsNullOrEmpty(combinedText) ? soundEffectDetailText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(selectMicLocalizationKey);
            if (selectMicText != null)
            {
                selectMicText.text = string.IsNullOrEmpty(combinedText) ? selectMicText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(agcLocalizationKey);
            if (agcText != null)
            {
                agcText.text = string.IsNullOrEmpty(combinedText) ? agcText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(noiseCancellingLocalizationKey);
            if (noiseCancellingText != null)
            {
                noiseCancellingText.text = string.IsNullOrEmpty(combinedText) ? noiseCancellingText.text : combinedText;
            }

            combinedText = LanguageManager.Instance.GetTextValue(noiseCancellingDetailLocalizationKey);
            if (noiseCancellingDetailText != null)
            {
                noiseCancellingDetailText.text = string.IsNullOrEmpty(combinedText)
                    ? noiseCancellingDetailText.text
                    : combinedText;
            }
        }

        /// <summary>
        /// Shows either the viewer objects or the VR objects, chosen by
        /// VRSystem.instance.IsNonVRMode at the time of the call. The other list is left as it is,
        /// and nothing is hidden.
        /// </summary>
        public void EnableDeviceGeneralSettings()
        {
            Debug.Log(string.Format("[PDSAudioSettingsMenuView][EnableDeviceGeneralSettings] IsNonVRMode: {0}",
                VRSystem.instance.IsNonVRMode));
            if (VRSystem.instance.IsNonVRMode)
            {
                if (deviceGeneralSettingsViewer != null)
                {
                    for (int index = 0; index < deviceGeneralSettingsViewer.Length; ++index)
                    {
                        deviceGeneralSettingsViewer[index].SetActive(true);
                    }
                }

                return;
            }

            //VR
            if (deviceGeneralSettingsVR == null) return;
            for (int index = 0; index < deviceGeneralSettingsVR.Length; ++index)
            {
                deviceGeneralSettingsVR[index].SetActive(true);
            }
        }

        /// <summary>
        /// Activates the objects for the given headset, with Sunrise and Sunrise15 sharing one
        /// array. A value without a case returns at once, so the scrollbar reset below runs only
        /// for a listed headset, even when that headset's array is null. Array elements are
        /// dereferenced without a check and must be assigned.
        /// </summary>
        public void EnableDeviceSpecificSettings(VRHeadSetDevice headsetDevice)
        {
            switch (headsetDevice)
            {
                case VRHeadSetDevice.Vive:
                    if (deviceSpecificSettingsVIVE != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsVIVE.Length; ++index)
                        {
                            deviceSpecificSettingsVIVE[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.VivePro:
                    if (deviceSpecificSettingsVIVEPro != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsVIVEPro.Length; ++index)
                        {
                            deviceSpecificSettingsVIVEPro[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Horus:
                    if (deviceSpecificSettingsHorus != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsHorus.Length; ++index)
                        {
                            deviceSpecificSettingsHorus[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.VivePro2:
                    if (deviceSpecificSettingsVIVEPro2 != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsVIVEPro2.Length; ++index)
                        {
                            deviceSpecificSettingsVIVEPro2[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                    if (deviceSpecificSettingsSUE != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsSUE.Length; ++index)
                        {
                            deviceSpecificSettingsSUE[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Hubble:
                    if (deviceSpecificSettingsHUE != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsHUE.Length; ++index)
                        {
                            deviceSpecificSettingsHUE[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Eyra:
                    if (deviceSpecificSettingsEyra != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsEyra.Length; ++index)
                        {
                            deviceSpecificSettingsEyra[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.Index:
                    if (deviceSpecificSettingsIndex != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsIndex.Length; ++index)
                        {
                            deviceSpecificSettingsIndex[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.PurePc:
                    if (deviceSpecificSettingsPurePC != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsPurePC.Length; ++index)
                        {
                            deviceSpecificSettingsPurePC[index].SetActive(true);
                        }
                    }

                    break;
                case VRHeadSetDevice.PureMacOS:
                    if (deviceSpecificSettingsPureMacOS != null)
                    {
                        for (int index = 0; index < deviceSpecificSettingsPureMacOS.Length; ++index)
                        {
                            deviceSpecificSettingsPureMacOS[index].SetActive(true);
                        }
                    }

                    break;
                default:
                    return;
            }

            // Newly shown rows change the scroll content, so the scrollbar is set only after they
            // are in place.
            StartCoroutine(ResetScrollBarValue());
        }

        /// <summary>
        /// Coroutine that waits until the end of the current frame, after the objects activated
        /// above have been processed, and then sets the scrollbar to 1, one end of its 0 to 1
        /// range. An unassigned scrollbar is skipped.
        /// </summary>
        private System.Collections.IEnumerator ResetScrollBarValue()
        {
            yield return new WaitForEndOfFrame();
            if (scrollBar != null)
            {
                scrollBar.value = 1.0f;
            }
        }

        /// <summary>
        /// Enters the recording state: the main button shows the stop label, the status shows the
        /// recording label, the start animation plays its "Take 001" state on any layer, and the
        /// stop animation is hidden. Unlike ChangeLanguage, a missing translation here shows the
        /// key string itself. This method does not cancel an earlier clock, so
        /// DisplayBeforeTestingVoiceQuality or DisplayDuringPlayingVoiceQuality must run between
        /// two calls to it.
        /// </summary>
        public void DisplayDuringTestingVoiceQuality()
        {
            var combinedText = LanguageManager.Instance.GetTextValue(stopLocalizationKey);
            if (startText != null)
            {
                startText.text = string.IsNullOrEmpty(combinedText) ? stopLocalizationKey : combinedText;
            }

            if (recordingText != null)
            {
                combinedText = LanguageManager.Instance.GetTextValue(recordingLocalizationKey);
                recordingText.text = string.IsNullOrEmpty(combinedText) ? recordingLocalizationKey : combinedText;
            }

            if (animationStartObj != null)
            {
                animationStartObj.SetActive(true);
                // animationStartObj must carry an Animator, because the GetComponent result is
                // used without a null check.
                Animator anim = animationStartObj.GetComponent<Animator>();
                anim.speed = 1f;
                anim.Play("Take 001", -1);
            }

            if (animationStopObj != null)
            {
                animationStopObj.SetActive(false);
            }

            if (animationRootObj != null)
            {
                animationRootObj.SetActive(true);
            }

            // With a zero delay, the first tick shows 00:00 at once; UpdateVoiceRecordingTimeText
            // shows how the count advances.
            recordingOrPlayingTime = 0f;
            // InvokeRepeating finds the method by its name string, so renaming
            // UpdateVoiceRecordingTimeText stops the clock without a compile error.
            InvokeRepeating("UpdateVoiceRecordingTimeText", 0f, voiceRecordingTimeTextUpdateInterval);
        }

        /// <summary>
        /// Idle state. Restores the start label, or its key if there is no translation, clears the
        /// status and time text, stops any playback, re-enables the start/stop button and hides the
        /// animations. It cancels both clocks, so it can be called from either test state, and it
        /// is also how playback ends on its own.
        /// </summary>
        public void DisplayBeforeTestingVoiceQuality()
        {
            var combinedText = LanguageManager.Instance.GetTextValue(startLocalizationKey);
            if (startText != null)
            {
                startText.text = string.IsNullOrEmpty(combinedText) ? startLocalizationKey : combinedText;
            }
            if (recordingText != null)
            {
                recordingText.text = "";
            }

            if (animationStartObj != null)
            {
                animationStartObj.SetActive(false);
            }

            if (animationStopObj != null)
            {
                animationStopObj.SetActive(false);
            }

            // afterRecordingVoiceAudioSource and recordOrPlayTimeText are used here without null
            // checks and must be assigned in the inspector.
            if (afterRecordingVoiceAudioSource.isPlaying)
            {
                afterRecordingVoiceAudioSource.Stop();
            }

            recordOrPlayTimeText.text = "";
            SetStartStopButtonEnable(true);

            if (animationRootObj != null)
            {
                animationRootObj.SetActive(false);
            }

            CancelInvoke("UpdateVoiceRecordingTimeText");
            CancelInvoke("UpdateVoiceCurrentPlayingTimeText");
        }

        /// <summary>
        /// Switches from recording to playback. The recording clock is cancelled first so the two
        /// clocks never tick at once; then the status shows the playing label, the start/stop
        /// button is swapped for its disabled version, and the clip is assigned and played with
        /// PlayOneShot. With a null clip nothing plays, so the first playback tick finds the source
        /// idle and returns the view to the idle state.
        /// </summary>
        public void DisplayDuringPlayingVoiceQuality(AudioClip audioClip)
        {
            CancelInvoke("UpdateVoiceRecordingTimeText");
            var combinedText = LanguageManager.Instance.GetTextValue(startLocalizationKey);
            if (startText != null)
            {
                startText.text = string.IsNullOrEmpty(combinedText) ? startLocalizationKey : combinedText;
            }
            if (recordingText != null)
            {
                combinedText = LanguageManager.Instance.GetTextValue(playingLocalizationKey);
                recordingText.text = string.IsNullOrEmpty(combinedText) ? playingLocalizationKey : combinedText;
            }

            if (animationStartObj != null)
            {
                animationStartObj.SetActive(true);
                Animator anim = animationStartObj.GetComponent<Animator>();
                anim.speed = 1f;
                anim.Play("Take 001", -1);
            }

            if (animationStopObj != null)
            {
                animationStopObj.SetActive(false);
            }

            SetStartStopButtonEnable(false);

            if (animationRootObj != null)
            {
                animationRootObj.SetActive(true);
            }

            afterRecordingVoiceAudioSource.clip = audioClip;
            if (audioClip != null)
            {
                afterRecordingVoiceAudioSource.PlayOneShot(audioClip);
            }

            // Playback time counts from zero again and does not carry over the recorded length.
            // This name-based InvokeRepeating has the same renaming rule as the recording clock.
            recordingOrPlayingTime = 0f;
            InvokeRepeating("UpdateVoiceCurrentPlayingTimeText", 0f, voicePlayingTimeTextUpdateInterval);
        }

        /// <summary>
        /// Keeps the two button variants mutually exclusive: true shows the enabled one and hides
        /// the disabled one, and false does the reverse.
        /// </summary>
        private void SetStartStopButtonEnable(bool enable)
        {
            if (enabledStartStopButton != null)
            {
                enabledStartStopButton.SetActive(enable);
            }
            if (disabledStartStopButton != null)
            {
                disabledStartStopButton.SetActive(!enable);
            }
        }

        /// <summary>
        /// Shows the counter and then advances it. With 1-second steps the ticks show 00:00, 00:01,
        /// 00:02 and so on, so each tick matches the seconds since the clock began.
        /// </summary>
        private void UpdateVoiceRecordingTimeText()
        {
            DisplayDuringRecordingVoiceTimeText(recordingOrPlayingTime);
            recordingOrPlayingTime += voiceRecordingTimeTextUpdateInterval;
        }

        /// <summary>
        /// Public, so a caller can also push a measured recording time. A value of zero or below
        /// shows 00:00.
        /// </summary>
        public void DisplayDuringRecordingVoiceTimeText(float currentRecordingTime)
        {
            if (recordOrPlayTimeText != null)
            {
                if (currentRecordingTime > 0)
                {
                    recordOrPlayTimeText.text = SecondsToMinutes(currentRecordingTime);
                }
                else
                {
                    recordOrPlayTimeText.text = "00:00";
                }
            }
        }

        /// <summary>
        /// Polls the audio source on every tick. While it is playing, the counter is shown and
        /// advanced by 0.1; once playback has stopped, the view goes back to the idle state, which
        /// also cancels this repeating call.
        /// </summary>
        private void UpdateVoiceCurrentPlayingTimeText()
        {
            if (afterRecordingVoiceAudioSource.isPlaying)
            {
                DisplayPlayingingVoiceTimeText(recordingOrPlayingTime);
                recordingOrPlayingTime += voicePlayingTimeTextUpdateInterval;
            }
            else
            {
                DisplayBeforeTestingVoiceQuality();
            }
        }

        /// <summary>
        /// The parameter here is the elapsed playback time from the counter, not a clip length.
        /// After 2.5 s of ticks the counter is about 2.5, and the text reads 00:02.
        /// </summary>
        private void DisplayPlayingingVoiceTimeText(float audioClipLength)
        {
            if (audioClipLength > 0)
            {
                recordOrPlayTimeText.text = SecondsToMinutes(audioClipLength);
            }
            else
            {
                recordOrPlayTimeText.text = "00:00";
            }
        }

        /// <summary>
        /// Formats a number of seconds as two-digit minutes and seconds, dropping fractions. For
        /// 75.4, minutes are Floor(1.26) = 1 and seconds are Floor(15.4) = 15, giving "01:15".
        /// Minutes are not folded into hours, so 3700 gives "61:40".
        /// </summary>
        private string SecondsToMinutes(float seconds)
        {
            string minutes = Mathf.Floor((seconds / 60)).ToString("00");
            string remainedSeconds = Mathf.Floor(seconds % 60).ToString("00");
            return $"{minutes}:{remainedSeconds}";
        }

        /// <summary>
        /// Shows exactly one of the mute and unmute indicators, depending on isMute.
        /// </summary>
        public void DisplayMuteStatusButton(bool isMute)
        {
            if (muteStatusButton != null)
            {
                muteStatusButton.SetActive(isMute);
            }
            if (unmuteStatusButton != null)
            {
                unmuteStatusButton.SetActive(!isMute);
            }
        }

        /// <summary>
        /// The plain AGC object shows when the setting is off and the pressed one shows when it is
        /// on; the noise-cancelling toggle below uses the same pairing.
        /// </summary>
        public void ToggleAGC(bool on)
        {
            if (agc != null)
            {
                agc.SetActive(!on);
            }

            if (agcPressed != null)
            {
                agcPressed.SetActive(on);
            }
        }

        public void ToggleNoiseCancelling(bool on)
        {
            if (noiseCancellingButton != null)
            {
                noiseCancellingButton.SetActive(!on);
            }

            if (noiseCancellingButtonPressed != null)
            {
                noiseCancellingButtonPressed.SetActive(on);
            }
        }
    }
}
