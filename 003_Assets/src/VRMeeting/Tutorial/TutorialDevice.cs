/*
 * Runs the survival guide tutorial chain and its voice-over. Each frame, Update first checks
 * whether to start the guide and then advances the active step, following NextTutorial on done and
 * ending the run on cancel, interrupt or a detected tracked hand. Voice clips load from Resources
 * under the current language code and replay through chained coroutines. Host seat-lock events
 * mark the guide passed for the current room kind and save it. Two static flags are shared:
 * IsPersonalSpace picks the closing clip, and WannaSkipSurvivalGuide blocks restarts after a
 * cancel.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Dialog;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Menu;
using VRMeeting.UI;

namespace VRMeeting.Tutorial
{
    public class TutorialDevice : MonoBehaviour
    {
        /// <summary>
        /// Set by TutorialPersonalSpaceSettings while that component is enabled; PlayEndVoice reads
        /// it to choose the end clip.
        /// </summary>
        public static bool IsPersonalSpace = false;
        /// <summary>
        /// Set when a run is canceled or interrupted, so DetectToPlayTutorial will not restart it.
        /// Cleared in Awake and when the pass flag changes from true to false.
        /// </summary>
        public static bool WannaSkipSurvivalGuide = false;

        /// <summary>
        /// First step of the chain; later steps are reached through each step's NextTutorial.
        /// </summary>
        [SerializeField]
        private ITutorial tutorialHead;

        /// <summary>
        /// While true, the start conditions are still checked, but StartPlayingSurvivalGuide never
        /// calls Execute.
        /// </summary>
        [SerializeField]
        private bool vrOnlyTutorial = true;

        /// <summary>
        /// Seconds that all start conditions must hold without a break before the guide starts.
        /// </summary>
        [SerializeField]
        private float delayExecutionTime = 0f;

        private string VoicePath = "Audios/VO/Tutorial/";
        /// <summary>
        /// Replaced on each play by the loaded culture code plus a slash; this default stays only
        /// when no localization manager exists.
        /// </summary>
        private string VoiceLanguage = "en-US/";

        ITutorial currentTutorial;

        /// <summary>
        /// True from Execute until the chain ends or is stopped; IsTutorialPlaying reports it.
        /// </summary>
        bool executing = false;
        /// <summary>
        /// Set by the host seat-lock handlers and consumed by the next UpdateTutorialProgress.
        /// </summary>
        bool toInterrupt = false;

        float currentCumulatedTime;

        private AudioSource voice;
        private Coroutine voiceCoroutine;
        /// <summary>
        /// Clip names of the current sequence and the index of the clip being played.
        /// </summary>
        private string[] tempVoice;
        private int tempVoiceIndex = 0;
        /// <summary>
        /// Pause after the last clip before the sequence (or a single clip) repeats; VoiceNextTime
        /// is the gap between consecutive clips.
        /// </summary>
        private const float VoiceRepeatTime = 20f;
        private const float VoiceNextTime = 1f;

        private void Awake()
        {
            WannaSkipSurvivalGuide = false;
        }

        /// <summary>
        /// The AudioSource exists only after Start, so PlayVoice and PlayEndVoice skip playback if
        /// they are called before it.
        /// </summary>
        void Start()
        {
            GameObject voice_object = new GameObject("Voice");
            voice_object.transform.parent = transform;
            voice_object.AddComponent<AudioSource>();
            voice = voice_object.GetComponent<AudioSource>();
            voice.playOnAwake = false;
        }

        void OnEnable()
        {
            EventBus.StartListeningEvent<TutorialVoiceOverPlayEvent>(OnVoiceOverPlay);
            EventBus.StartListeningEvent<TutorialVoiceOverStopEvent>(OnVoiceOverStop);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockToSeatEvent>(OnHostControlBeRequestedToLockToSeatEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockToSpecificSeatEvent>(OnHostControlBeRequestedToLockToSpecificSeatEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<TutorialVoiceOverPlayEvent>(OnVoiceOverPlay);
            EventBus.StopListeningEvent<TutorialVoiceOverStopEvent>(OnVoiceOverStop);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockToSeatEvent>(OnHostControlBeRequestedToLockToSeatEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockToSpecificSeatEvent>(OnHostControlBeRequestedToLockToSpecificSeatEvent);
        }

        /// <summary>
        /// Interrupts only when a step is active; otherwise this event changes nothing, unlike the
        /// specific-seat handler.
        /// </summary>
        void OnHostControlBeRequestedToLockToSeatEvent(HostControlBeRequestedToLockToSeatEvent theEvent)
        {
            Debug.Log("[TutorialDevice::OnHostControlBeRequestedToLockToSeatEvent]");
            if (currentTutorial != null)
            {
                InterruptSurvivalGuide();
            }
        }

        /// <summary>
        /// With no active step, marks the guide passed for the current room kind and saves it, so
        /// DetectToPlayTutorial won't start it later.
        /// </summary>
        void OnHostControlBeRequestedToLockToSpecificSeatEvent(HostControlBeRequestedToLockToSpecificSeatEvent theEvent)
        {
            Debug.Log("[TutorialDevice::OnHostControlBeRequestedToLockToSpecificSeatEvent]");
            if (currentTutorial != null)
            {
                InterruptSurvivalGuide();
            }
            else
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed = true;
                }
                else
                {
                    VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
                }

                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
            }
        }

        /// <summary>
        /// The pass flag is saved immediately. The interrupted dialog and the stop happen on the
        /// next UpdateTutorialProgress, which reads toInterrupt.
        /// </summary>
        private void InterruptSurvivalGuide()
        {
            Debug.Log("[TutorialDevice::InterruptSurvivalGuide]");
            toInterrupt = true;

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed = true;
            }
            else
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            }

            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
        }

        void CheckVoiceLanguage()
        {
            if (SmartLocalization.LanguageManager.Instance != null)
            {
                string SLstr = SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
                VoiceLanguage = SLstr + "/";
            }
        }

        /// <summary>
        /// Stops any running sequence first, then loads the first clip and plays it after fDelay.
        /// voiceName needs at least one entry, because index 0 is read.
        /// </summary>
        private void PlayVoice(string[] voiceName, float fDelay)
        {
            StopVoice();
            CheckVoiceLanguage();
            if (voice != null && VoiceLanguage != "")
            {
                tempVoiceIndex = 0;
                tempVoice = voiceName;
                // Example: culture code "en-US" and clip "X" load "Audios/VO/Tutorial/en-US/X".
                string voice_path = VoicePath + VoiceLanguage + tempVoice[0];
                voice.clip = Resources.Load<AudioClip>(voice_path);
                voiceCoroutine = StartCoroutine(CoroutinePlayVoice(fDelay));
            }
        }

        private IEnumerator CoroutinePlayVoice(float fDelay)
        {
            yield return new WaitForSeconds(fDelay);
            voice.Play();
            // voiceCoroutine is reassigned to each new link in the chain, so StopVoice halts
            // whichever link is currently running.
            voiceCoroutine = StartCoroutine(CheckVoiceRepeatOrNext());
        }

        /// <summary>
        /// Waits for the clip to finish, then plays the next clip after 1 s; after the last clip it
        /// wraps to the first after 20 s. Clips [A, B, C] play A, 1 s, B, 1 s, C, 20 s, A and so
        /// on, and a single clip repeats 20 s after each play. Each round starts a new coroutine
        /// rather than looping.
        /// </summary>
        private IEnumerator CheckVoiceRepeatOrNext()
        {
            // Checked once per link, before waiting for the clip to finish; the chain ends here
            // once no step is active and nothing is executing.
            if (currentTutorial == null && !executing)
            {
                Debug.Log("[TutorialDevice::CheckVoiceRepeatOrNext][Finish]");
                StopVoice();
                yield break;
            }

            while (voice.isPlaying)
            {
                yield return null;
            }

            if (tempVoice.Length > 1)
            {
                tempVoiceIndex++;

                if (tempVoiceIndex >= tempVoice.Length)
                {
                    tempVoiceIndex = 0;
                    yield return new WaitForSeconds(VoiceRepeatTime);
                }
                else
                {
                    yield return new WaitForSeconds(VoiceNextTime);
                }

                string voice_path = VoicePath + VoiceLanguage + tempVoice[tempVoiceIndex];
                voice.clip = Resources.Load<AudioClip>(voice_path);
                voice.Play();
                voiceCoroutine = StartCoroutine(CheckVoiceRepeatOrNext());
            }
            else //only 1 voice -> keep repeat
            {
                yield return new WaitForSeconds(VoiceRepeatTime);
                voice.Play();
                voiceCoroutine = StartCoroutine(CheckVoiceRepeatOrNext());
            }
        }

        void StopVoice()
        {
            if (voiceCoroutine != null)
            {
                StopCoroutine(voiceCoroutine);
                voiceCoroutine = null;
            }

            if (voice != null)
            {
                voice.Stop();
            }
        }

        /// <summary>
        /// A one-off clip with no repeat chain, played when the chain runs past its last step.
        /// </summary>
        void PlayEndVoice()
        {
            CheckVoiceLanguage();
            if (voice != null && VoiceLanguage != "")
            {
                if (IsPersonalSpace)
                {
                    voice.clip = Resources.Load<AudioClip>(VoicePath + VoiceLanguage + "VO_Tutorial_Experience_Tutorial_End");
                }
                else
                {
                    voice.clip = Resources.Load<AudioClip>(VoicePath + VoiceLanguage + "VO_Tutorial_Sync_Tutorial_End");
                }
                voice.Play();
            }
        }

        /// <summary>
        /// Wraps the single name with no delay, so the clip repeats every 20 s until stopped.
        /// </summary>
        void OnVoiceOverPlay(TutorialVoiceOverPlayEvent eventArg)
        {
            StopVoice();
            PlayVoice(new string[] { eventArg.voiceName }, 0f);
        }

        void OnVoiceOverStop(TutorialVoiceOverStopEvent eventArg)
        {
            StopVoice();
        }

        /// <summary>
        /// Detection runs before progress, so a step that cancels itself during Execute, such as an
        /// already-passed start step, is stopped in the same frame.
        /// </summary>
        void Update()
        {
            DetectToPlayTutorial();
            UpdateTutorialProgress();
        }

        void OnDialogConfirmed()
        {
            // Do nothing
        }

        void UpdateTutorialProgress()
        {
            if (currentTutorial != null)
            {
                if (currentTutorial.IsTutorialCanceled() || toInterrupt)
                {
                    // Only an interrupt shows the dialog; a plain cancel ends the run silently.
                    if (toInterrupt)
                    {
                        VRMeetingDialogManager.instance.OpenDialog(
                            "DialogOptionOk",
                            VRMeetingDialogManager.DialogPriority.Warning,
                            VRMeetingDialogManager.DialogType.Confirm,
                            "STRING_SurvivalGuide_Interrupted_Title",
                            "STRING_SurvivalGuide_Interrupted_Content",
                            "", "",
                            OnDialogConfirmed,
                            null
                        );
                    }

                    toInterrupt = false;
                    // Either path sets the skip flag, which keeps DetectToPlayTutorial from
                    // restarting the guide.
                    WannaSkipSurvivalGuide = true;
                    StopCurrentTutorial();
                    currentTutorial = null;
                    executing = false;
                }
                else if (currentTutorial.IsTutorialDone())
                {
                    StopCurrentTutorial();
                    // When the chain ends, StartCurrentTutorial below does nothing because
                    // currentTutorial is null.
                    currentTutorial = currentTutorial.NextTutorial;
                    if (currentTutorial == null)
                    {
                        executing = false;
                        PlayEndVoice();
                    }
                    StartCurrentTutorial();
                }
                else
                {
                    // Stop survival guide if tracked hands are detected.
                    bool isHandDetected = HandTrackingSystem.instance.LeftHandManager.IsHandDetected || HandTrackingSystem.instance.RightHandManager.IsHandDetected;
                    // Hand detection ends the run without setting the skip or pass flags. The
                    // guide can therefore restart from the head once hands are gone and the delay
                    // has elapsed again.
                    if (isHandDetected)
                    {
                        StopCurrentTutorial();
                        currentTutorial = null;
                        executing = false;
                    }
                    else
                    {
                        UpdateCurrentTutorial();
                    }
                }
            }
        }

        /// <summary>
        /// Previous-frame values, used to log only when something changes; prevSurvivalGuidePassed
        /// also detects a pass flag going from true to false.
        /// </summary>
        bool prevSurvivalGuidePassed = false;
        bool prevIsSettingsMenuExist = false;
        bool prevIsAnyDialogExist = false;
        bool prevIsTutorialPlaying = false;
        bool prevWannaSkipSurvivalGuide = false;

        void DetectToPlayTutorial()
        {
            bool curSurvivalGuidePassed = IsSurvivalGuidePassed();
            bool isSettingsMenuExist = PDSSettingsMenuHelper.IsSettingsMenuExist();
            bool isAnyDialogExist = VRMeetingDialogManager.instance.IsAnyDialogOpened();
            bool isTutorialPlaying = IsTutorialPlaying();
            bool isHandDetected = HandTrackingSystem.instance.LeftHandManager.IsHandDetected || HandTrackingSystem.instance.RightHandManager.IsHandDetected;
            // True only when both controllers report NotDefined; starting requires it to be false,
            // meaning at least one controller has a defined render model type.
            bool isControllerActive = (VRSystem.instance.LeftControllerManager.GetRenderModelType() == VRControllerRenderModelType.NotDefined)
                && (VRSystem.instance.RightControllerManager.GetRenderModelType() == VRControllerRenderModelType.NotDefined);
            if (!curSurvivalGuidePassed && prevSurvivalGuidePassed)
            {
                WannaSkipSurvivalGuide = false;
            }
            bool wannaSkip = WannaSkipSurvivalGuide;

            if (curSurvivalGuidePassed != prevSurvivalGuidePassed
                    || isSettingsMenuExist != prevIsSettingsMenuExist
                    || isAnyDialogExist != prevIsAnyDialogExist
                    || isTutorialPlaying != prevIsTutorialPlaying
                    || wannaSkip != prevWannaSkipSurvivalGuide)
            {
                Debug.Log("[TutorialDevice::DetectToPlayTutorial] curSGPassed: " + curSurvivalGuidePassed +
                    ", prevSGPassed: " + prevSurvivalGuidePassed + ", wannaSkip: " + wannaSkip +
                    ", isSettingsMenuExist: " + isSettingsMenuExist + ", isAnyDialogExist: " + isAnyDialogExist +
                    ", isTutorialPlaying: " + isTutorialPlaying);
            }

            if (!curSurvivalGuidePassed && 
                !wannaSkip &&
                !isSettingsMenuExist && 
                !isAnyDialogExist && 
                !isTutorialPlaying &&
                !isHandDetected &&
                !isControllerActive)
            {
                // Any frame that fails a condition resets the timer to 0. With a 3 s delay at 60
                // fps, about 180 consecutive qualifying frames are needed.
                currentCumulatedTime += Time.deltaTime;
                if (currentCumulatedTime >= delayExecutionTime)
                {
                    currentCumulatedTime = 0;
                    StartPlayingSurvivalGuide();
                }
            }
            else
            {
                currentCumulatedTime = 0;
            }

            prevSurvivalGuidePassed = curSurvivalGuidePassed;
            prevIsSettingsMenuExist = isSettingsMenuExist;
            prevIsAnyDialogExist = isAnyDialogExist;
            prevIsTutorialPlaying = isTutorialPlaying;
            prevWannaSkipSurvivalGuide = wannaSkip;
        }

        private void StartPlayingSurvivalGuide()
        {
            if (!vrOnlyTutorial)
            {
                Execute();
            }
        }

        private bool IsSurvivalGuidePassed()
        {
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                return VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed;
            }
            else
            {
                return VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed;
            }
        }

        private bool IsTutorialPlaying()
        {
            return executing;
        }

        /// <summary>
        /// The head step is started here without its voice; only steps reached through
        /// StartCurrentTutorial play their voice lines.
        /// </summary>
        void Execute()
        {
            if (tutorialHead != null)
            {
                Debug.Log("[TutorialDevice::Execute] Start executing tutorial");
                executing = true;
                currentTutorial = tutorialHead;
                currentTutorial.StartTutorial();

                Debug.Log("[TutorialDevice::Execute][RegistVoiceOverEvents]");
                EventBus.StartListeningEvent<TutorialVoiceOverPlayEvent>(OnVoiceOverPlay);
                EventBus.StartListeningEvent<TutorialVoiceOverStopEvent>(OnVoiceOverStop);
            }
        }

        void StartCurrentTutorial()
        {
            if (currentTutorial != null)
            {
                currentTutorial.StartTutorial();
                Debug.Log("[TutorialDevice::StartCurrentTutorial] " + currentTutorial.TutorialName());

                // A null name list means the step has no voice; a delay is still read.
                string[] voiceName = currentTutorial.GetVoiceName();
                float voice_delay = currentTutorial.GetVoiceDelay();
                if (voiceName != null)
                {
                    PlayVoice(voiceName, voice_delay);
                }
            }
        }

        void UpdateCurrentTutorial()
        {
            if (currentTutorial != null)
            {
                currentTutorial.UpdateTutorial();
            }
        }

        /// <summary>
        /// Stops the voice whenever a step stops, so a step's voice-over doesn't continue into the
        /// next step or after the run ends.
        /// </summary>
        void StopCurrentTutorial()
        {
            if (currentTutorial != null)
            {
                currentTutorial.StopTutorial();
                Debug.Log("[TutorialDevice::StopCurrentTutorial] " + currentTutorial.TutorialName());

                //stop voice
                StopVoice();
            }
        }
    }
}
