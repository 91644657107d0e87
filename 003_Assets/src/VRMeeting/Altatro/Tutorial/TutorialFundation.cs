using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Tutorial.Event;

namespace VRMeeting.Altatro.Tutorial
{
    // Base of the survival guide devices: the guide's progress, shared with the rest of the app.
    public class TutorialFundation : MonoBehaviour
    {
        public enum ControllerType
        {
            UnKnow,
            HandTracking,
            Thumbstick,
            Trackpad,
            PAC
        }

        /// <summary>
        /// These flags are static, so every guide device and the rest of the app read and write one
        /// shared state.
        /// </summary>
        public static bool isWaitingSurvivalGuideStart = false;
        public static bool isSurvivalGuideStart = false;
        public static bool isSurvivalGuidePassed = false;
        public static bool isStartHandTrackingTutorial = false;
        public static bool isPlayerTeleportingReset = false;
        public static bool isPlayerInDressingRoom = false;
        public static float tutorualPanelHeight = 0f;
        // Set by the guide steps: no teleport / turn, no sync menu while a step needs the player to stay.
        public static bool lockTeleportTurn = false;
        public static bool lockSyncMenu = false;

        [SerializeField] protected float tutorualPanelInitHeight = 0f;
        [SerializeField] protected float hapticPulseTimePeriod = 1f;
        [SerializeField] protected float hapticPulseKeepTime = 0.1f;

        /// <summary>
        /// Starts on, so pulsing runs without a call to StartControllerPulse; the timer starts at
        /// 0, so that first pulse comes after a full period.
        /// </summary>
        protected bool isControllerPules = true;
        protected bool isSystemInputMenuOpen = false;
        protected bool isRotation = false;

        // The controller button shown highlighted, to show it again after a pause of the guide.
        protected ButtonId tempHighLightButtonId = ButtonId.NOT_IMPLEMENTED_BUTTON;

        /// <summary>
        /// HideAllControllerButtonsHighlight clears only these buttons; a highlight shown for any
        /// other button stays visible.
        /// </summary>
        private static readonly ButtonId[] highlightButtons = { ButtonId.TRIGGER, ButtonId.GRIP, ButtonId.TOUCH_PAD, ButtonId.APPLICATION_MENU, ButtonId.A };
        private float hapticPulseTimer = 0f;
        private string playingVoiceOver = null;
        private Coroutine voiceOverCoroutine = null;

        public static bool IsSurvivalGuideStart
        {
            get { return isSurvivalGuideStart; }
        }

        public static bool IsStartHandTrackingTutorial
        {
            get { return isStartHandTrackingTutorial; }
        }

        public static bool IsPlayerTeleportingReset
        {
            get { return isPlayerTeleportingReset; }
        }

        public static bool IsPlayerInDressingRoom
        {
            get { return isPlayerInDressingRoom; }
        }

        // Passed, or not running at all (never started or left).
        public static bool IsSurvivalGuidePassedOrSkipped
        {
            get { return isSurvivalGuidePassed || (!isSurvivalGuideStart && !isWaitingSurvivalGuideStart); }
        }

        // No teleport or turn while the guide is about to start or moves the player back.
        public static bool IsLockTeleportTurn
        {
            get { return lockTeleportTurn || isWaitingSurvivalGuideStart || isPlayerTeleportingReset; }
        }

        // The sync menu stays closed until the guide has started.
        public static bool IsLockSyncMenu
        {
            get { return lockSyncMenu || isWaitingSurvivalGuideStart; }
        }

        protected void EnableTutorialMode()
        {
            EventBus.TriggerEvent(new TutorialStartEvent());
        }

        protected void DisableTutorialMode()
        {
            EventBus.TriggerEvent(new DisableTutorialModeEvent());
        }

        // Voice over: the guide's voice lines are the intro voice audio set of VRMeetingAudioLoader.
        protected void InitVoiceOver()
        {
            // Stops the current line first, so no voice line keeps playing over the newly loaded
            // set.
            StopVoiceOver();
            VRMeetingAudioLoader.instance.LoadIntroAudio(null);
        }

        // Plays a voice line after the delay; VoiceOverPlayedEvent is sent when it has played.
        protected void PlayVoiceOver(string voiceName, float delay = 0f)
        {
            // Only one voice line runs at a time: a new line cuts the previous one, which then
            // never sends VoiceOverPlayedEvent.
            StopVoiceOver();
            voiceOverCoroutine = StartCoroutine(PlayVoiceOverCoroutine(voiceName, delay));
        }

        protected void StopVoiceOver()
        {
            if (voiceOverCoroutine != null)
            {
                StopCoroutine(voiceOverCoroutine);
                voiceOverCoroutine = null;
            }
            if (!string.IsNullOrEmpty(playingVoiceOver))
            {
                AudioManager.instance.StopAllAudiosOfName(playingVoiceOver);
                playingVoiceOver = null;
            }
        }

        private IEnumerator PlayVoiceOverCoroutine(string voiceName, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            GameObject clipObject = VRMeetingAudioLoader.instance.GetAudioObject(voiceName);
            // No VoiceOverPlayedEvent is sent for a line that is not loaded.
            if (clipObject == null)
            {
                Debug.LogWarning("[TutorialFundation][PlayVoiceOver] voice over not loaded: " + voiceName);
                voiceOverCoroutine = null;
                yield break;
            }

            // Kept by name because StopVoiceOver stops the line through AudioManager by name.
            playingVoiceOver = clipObject.name;
            AudioManager.instance.Play(clipObject, null, true);
            // Waits one frame before the first check; the line counts as played once its name is
            // no longer in AudioManager's list.
            yield return null;
            while (AudioManager.instance.InAudioDictionarylist(playingVoiceOver))
            {
                yield return null;
            }

            playingVoiceOver = null;
            voiceOverCoroutine = null;
            EventBus.TriggerEvent(new VoiceOverPlayedEvent(voiceName));
        }

        // Controller pulse: a short haptic pulse on both controllers every hapticPulseTimePeriod while on.
        protected void StartControllerPulse()
        {
            isControllerPules = true;
            // The timer starts full, so the first pulse comes on the next UpdateHapticPulse call
            // instead of a full period later.
            hapticPulseTimer = hapticPulseTimePeriod;
        }

        protected void StopControllerPulse()
        {
            isControllerPules = false;
        }

        /// <summary>
        /// Time counts only when this is called, so pulses need it to be called each frame.
        /// </summary>
        protected void UpdateHapticPulse()
        {
            if (!isControllerPules)
            {
                return;
            }

            hapticPulseTimer += Time.deltaTime;
            if (hapticPulseTimer >= hapticPulseTimePeriod)
            {
                // Reset to 0 rather than reduced by the period, so any overshoot is dropped: with
                // a 1 s period and a frame landing at 1.02 s, the next pulse comes 1 s after that
                // frame.
                hapticPulseTimer = 0f;
                VRSystem.instance.LeftControllerManager?.HapticPulse(hapticPulseKeepTime);
                VRSystem.instance.RightControllerManager?.HapticPulse(hapticPulseKeepTime);
            }
        }

        protected void ShowControllerButtonHighlight(ButtonId buttonId)
        {
            // Kept even when no controller model exists; HideAllControllerButtonsHighlight does
            // not clear it.
            tempHighLightButtonId = buttonId;
            SetControllerButtonHighlight(buttonId, true);
        }

        protected void HideAllControllerButtonsHighlight()
        {
            for (int i = 0; i < highlightButtons.Length; i++)
            {
                SetControllerButtonHighlight(highlightButtons[i], false);
            }
        }

        private void SetControllerButtonHighlight(ButtonId buttonId, bool visible)
        {
            // With no model manager nothing is shown or hidden, but tempHighLightButtonId is still
            // updated.
            if (VRMeetingControllerModelManager.instance == null)
            {
                return;
            }
            ControllerModel leftControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            ControllerModel rightControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            leftControllerModel?.SetButtonHighlightVisible(buttonId, visible);
            rightControllerModel?.SetButtonHighlightVisible(buttonId, visible);
        }
    }
}
