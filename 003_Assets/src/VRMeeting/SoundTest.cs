/*
 * A keyboard-driven harness for trying out the meeting audio. On start it asks the loader to load
 * three audio groups. Every frame it polls keys to stop all audio, to play clips from the group
 * chosen by sourceType, or to force the culture code to en-US and notify the loader of a
 * localization change. The same letter means different sounds in different modes: A plays a hover
 * sound in UISFX mode but a teleport sound in InMeetingSFX mode.
 */
using CommonComponent;
using BRARIBEX.UnityPlugin.StageManagerVRUI;
using BRARIBEX.UnityPlugin.VRModuleManagement;
using SmartLocalization;
using System;
using UIComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;

namespace VRMeeting
{
    public class SoundTest : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector; it picks which key table CheckToPlayAudio polls each frame. A
        /// value the switch does not match leaves every play key with no effect.
        /// </summary>
        [SerializeField] private AudioSourceType sourceType;
        /// <summary>
        /// Passed to the in-meeting sounds that take a GameObject (join, leave, monitor and draw);
        /// the other modes never read it.
        /// </summary>
        [SerializeField] private GameObject target;

        void Start()
        {
            // The three load requests go out one after another with empty callbacks, and nothing
            // here waits for them, so keys are polled from the first Update on.
            VRMeetingAudioLoader.instance.LoadWholeAppAudio(() => {
                // success load audio callback
            });
            VRMeetingAudioLoader.instance.LoadInMeetingAudio(() => {
                // success load audio callback
            });
            VRMeetingAudioLoader.instance.LoadIntroAudio(() => {
                // success load audio callback
            });
        }

        void Update()
        {
            // Stop runs before play, so pressing Z and a play key in the same frame stops
            // everything and then starts the new clip.
            CheckToStopAllAudio();
            CheckToPlayAudio();
            CheckToReload();
        }

        private void CheckToReload()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Writes the language code onto the currently loaded culture object itself instead
                // of loading another culture, then notifies the loader with a null argument.
                LanguageManager.Instance.CurrentlyLoadedCulture.languageCode = "en-US";
                VRMeetingAudioLoader.instance.OnChangeLocalization(null);
            }
        }

        /// <summary>
        /// Only one table is polled per frame, so switching modes at runtime means changing
        /// sourceType on the component.
        /// </summary>
        private void CheckToPlayAudio()
        {
            switch (sourceType)
            {
                case AudioSourceType.UISFX:
                    TestUISfx();
                    break;
                case AudioSourceType.InMeetingSFX:
                    TestInMeetingSfx();
                    break;
                case AudioSourceType.IntroSFX:
                    TestIntroSfx();
                    break;
                case AudioSourceType.IntroVO:
                    TestIntroVo();
                    break;
            }
        }

        private void CheckToStopAllAudio()
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                AudioManager.instance.StopAllAudio();
            }
        }

        #region INPUT KEY TO MANUAL AUDIO
        /// <summary>
        /// GetKeyDown is true only on the frame the key goes down, so holding a key plays the sound
        /// once, not every frame.
        /// </summary>
        private void CheckKeyToPlayAudio(KeyCode code, Action PlayAudioFunc)
        {
            if (Input.GetKeyDown(code))
            {
                PlayAudioFunc?.Invoke();
            }
        }

        /// <summary>
        /// Binds A to J and M to R; K and L do nothing in this mode.
        /// </summary>
        private void TestUISfx()
        {
            CheckKeyToPlayAudio(KeyCode.A, () => { VRMeetingSfxAudioPlayer.PlayHoverSound(); });
            CheckKeyToPlayAudio(KeyCode.B, () => { VRMeetingSfxAudioPlayer.PlayNonselectableSound(); });
            CheckKeyToPlayAudio(KeyCode.C, () => { VRMeetingSfxAudioPlayer.PlayTypingSound(); });
            CheckKeyToPlayAudio(KeyCode.D, () => { VRMeetingSfxAudioPlayer.PlayCameraSound(); });
            CheckKeyToPlayAudio(KeyCode.E, () => { VRMeetingSfxAudioPlayer.PlayCameraBSound(); });
            CheckKeyToPlayAudio(KeyCode.F, () => { VRMeetingSfxAudioPlayer.PlayEmojiSound(); });
            CheckKeyToPlayAudio(KeyCode.G, () => { VRMeetingSfxAudioPlayer.PlayMenuOpenSound(); });
            CheckKeyToPlayAudio(KeyCode.H, () => { VRMeetingSfxAudioPlayer.PlaySubMenuOpenSound(); });
            CheckKeyToPlayAudio(KeyCode.I, () => { VRMeetingSfxAudioPlayer.PlayMenuCloseSound(); });
            CheckKeyToPlayAudio(KeyCode.J, () => { VRMeetingSfxAudioPlayer.PlaySubMenuCloseSound(); });
            CheckKeyToPlayAudio(KeyCode.M, () => { VRMeetingSfxAudioPlayer.PlayAdjustVolumeSound(); });
            CheckKeyToPlayAudio(KeyCode.N, () => { VRMeetingSfxAudioPlayer.PlayConfirmationSound(); });
            CheckKeyToPlayAudio(KeyCode.O, () => { VRMeetingSfxAudioPlayer.PlayClickSound(); });
            CheckKeyToPlayAudio(KeyCode.P, () => { VRMeetingSfxAudioPlayer.PlayStartSound(); });
            CheckKeyToPlayAudio(KeyCode.Q, () => { VRMeetingSfxAudioPlayer.PlayStopSound(); });
            CheckKeyToPlayAudio(KeyCode.R, () => { VRMeetingSfxAudioPlayer.PlayFFRWSound(); });
            
        }

        private void TestInMeetingSfx()
        {
            CheckKeyToPlayAudio(KeyCode.A, () => { VRMeetingSfxAudioPlayer.PlayTeleportSound(); });
            CheckKeyToPlayAudio(KeyCode.B, () => { VRMeetingSfxAudioPlayer.PlayTeleportFastSound(); });
            CheckKeyToPlayAudio(KeyCode.C, () => { VRMeetingSfxAudioPlayer.PlayPlayerJoinSound(target); });
            CheckKeyToPlayAudio(KeyCode.D, () => { VRMeetingSfxAudioPlayer.PlayPlayerLeaveSound(target); });
            CheckKeyToPlayAudio(KeyCode.E, () => { VRMeetingSfxAudioPlayer.PlayMonitorUnfoldSound(target); });
            CheckKeyToPlayAudio(KeyCode.G, () => { VRMeetingSfxAudioPlayer.PlayMonitorCloseSound(target); });
            CheckKeyToPlayAudio(KeyCode.H, () => { VRMeetingSfxAudioPlayer.PlayActiveDrawSound(target); });
            CheckKeyToPlayAudio(KeyCode.I, () => { VRMeetingSfxAudioPlayer.StopActiveDrawSound(target); });
            CheckKeyToPlayAudio(KeyCode.J, () => { VRMeetingSfxAudioPlayer.PlayWelcomeSound(); });
            CheckKeyToPlayAudio(KeyCode.K, () => { VRMeetingSfxAudioPlayer.PlayCompletionSound(); });
            CheckKeyToPlayAudio(KeyCode.L, () => { VRMeetingSfxAudioPlayer.PlayLightToDarkSound(); });
            CheckKeyToPlayAudio(KeyCode.M, () => { VRMeetingSfxAudioPlayer.PlayDarkToLightSound(); });
        }

        /// <summary>
        /// The intro effects group has a single binding, on A.
        /// </summary>
        private void TestIntroSfx()
        {
            CheckKeyToPlayAudio(KeyCode.A, () => { VRMeetingSfxAudioPlayer.PlayIntroSound(); });
        }

        /// <summary>
        /// Voice-over clips come from the VO player rather than the SFX player used by the other
        /// modes.
        /// </summary>
        private void TestIntroVo()
        {
            CheckKeyToPlayAudio(KeyCode.A, () => { VRMeetingVoAudioPlayer.PlayWelcomeFtuVo(); });
            CheckKeyToPlayAudio(KeyCode.B, () => { VRMeetingVoAudioPlayer.PlayWelcomeStuVo(); });
        }
        #endregion
    }
}
