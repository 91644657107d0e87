/*
 * Coordinates live captions, meeting transcription and microphone audio streaming for the local
 * user in a multiplayer room. It sits between the event bus, a wrapper around the speech SDK, the
 * caption UI and the shared room properties. The wrapper's lifecycle runs from InitByViverse
 * through UpdateShouldInitCaptionAIManagerWrapperState to Init, then OnInitCompleted, then
 * RestoreState and CheckSpaceAndJoinRoom, and finally JoinRoom; failed inits are retried on a
 * timer and disconnects reinitialise it. Caption on/off requests pass through StartCaptionUI,
 * which opens or closes the UI and enables or disables captions in the SDK, but only once the room
 * is joined. Meeting state is either driven locally by SetMeetingState, which also publishes room
 * properties, or mirrored from other players by SetMeetingStateUiOnly. Most state changes compare
 * the newly derived value with the stored one and return early when nothing changed.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using SmartLocalization;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Events.Caption;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.LocalMic;
using VRMeeting.CaptionAIUsage;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.TimeUtils;
using VRMeeting.Multiplayer;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Notification;
using VRMeeting.Session;
using VRMeeting.Users;
using Version = VRMeeting.Version;
using BRARIBEX.Speech;

namespace VRMeeting
{
    public class CaptionManager : MonoBehaviour
    {
        private const string TAG = "CaptionManager";

        // UI string
        private const string KEY_TURN_OFF_HINT = "STRING_Caption_TurnOff_Hint";
        private const string KEY_BETA_HINT = "STRING_Caption_Beta_Hint";
        /// <summary>
        /// Looked up through LanguageManager.GetTextValue; the speaking-language text is used as a
        /// format string whose single argument is the display text of the user's saved speaking
        /// language.
        /// </summary>
        private const string KEY_SPEAKING_LANGUAGE_NOTIFICATION = "STRING_Caption_Speaking_Language_Notification";
        private const string KEY_CONFIRM = "STRING_MessageMenu_Btn_Confirm";

        // caption setting
        private const long MAX_CAPTION_TIME = 3600L;

        /// <summary>
        /// CreateCaptionUI picks one of the three caption UI prefabs by VR or non-VR mode and by UI
        /// platform; StartCaptionUI instantiates the language dialog prefab when the user has not
        /// chosen a language yet.
        /// </summary>
        [SerializeField]
        private GameObject captionUIVRPrefab;
        [SerializeField]
        private GameObject captionUIViewerPrefab;
        [SerializeField]
        private GameObject captionUIViewerMobilePrefab;
        [SerializeField]
        private GameObject captionSetLanguageDialogPrefab;

        private SpeechToSpeechManager speechToSpeechManager;
        /// <summary>
        /// Created on the first InitCaptionAIManagerWrapper call and kept for the component's
        /// lifetime, so its callbacks and properties are registered only once, while Init and
        /// DeInit may run on it repeatedly.
        /// </summary>
        private CaptionAIManagerWrapper captionAIManagerWrapper;
        /// <summary>
        /// Supplies the wait time for ScheduleRetryInit; its retry count is reset by
        /// HandleInitCompletedSuccess.
        /// </summary>
        private readonly CaptionRetryTimer captionRetryTimer = new CaptionRetryTimer();

        private ICaptionUIController captionUIController;
        private CaptionSetLanguageDialogController captionSetLanguageDialogController;
        /// <summary>
        /// Added as components on this GameObject the first time they are needed; after that they
        /// are switched through enabled instead of being added again.
        /// </summary>
        private CaptionTranslationAIUsageReporter captionTranslationAIUsageReporter;
        private CaptionMeetingAIUsageReporter captionMeetingAIUsageReporter;

        /// <summary>
        /// isCaptionAvailable and isMeetingAvailable are derived from the server switches, and
        /// isInitByViverse is set by InitByViverse and DeinitByViverse.
        /// shouldInitCaptionAIManagerWrapper holds the last computed decision, so the wrapper is
        /// initialised or deinitialised only when that decision flips.
        /// </summary>
        private bool isCaptionAvailable = false;
        private bool isMeetingAvailable = false;
        private bool isInitByViverse = false;
        private bool shouldInitCaptionAIManagerWrapper = false;

        /// <summary>
        /// Raw switch values from the last successful QueryAIUsages response; a failed query leaves
        /// them as they were.
        /// </summary>
        private bool isCaptionSwtichOn = false;
        private bool isMeetingSwtichOn = false;

        /// <summary>
        /// isInit is true from a successful init callback until DeInit or a disconnect; isJoinRoom
        /// is true from the wrapper's JoinRoom until LeaveRoom. JoinRoom requires isInit, so
        /// isJoinRoom is only set while isInit is true.
        /// </summary>
        private bool isInit = false;
        private bool isJoinRoom = false;

        /// <summary>
        /// Tracks whether captions are enabled in the SDK, which is separate from the UI being
        /// open: the UI can open before the room is joined, and RestoreState then starts captions
        /// once the join happens.
        /// </summary>
        private bool isStartCaption = false;

        /// <summary>
        /// isMute and isPrivateTalkStarted are set by the mic and private-talk events and, together
        /// with isJoinRoom, feed UpdateWriteAudioState.
        /// </summary>
        private bool isMute = false;
        private bool isAIAssistantStarted = false;
        private bool isPrivateTalkStarted = false;

        /// <summary>
        /// The current meeting record, filled either by a local start in SetMeetingState or from
        /// room properties in SetMeetingStateUiOnly; empty strings and a zero time mean no meeting.
        /// </summary>
        private string startMeetingUserId = "";
        private string startMeetingUserName = "";
        private bool isMeeting = false;
        private long startMeetingTime = 0;
        private bool isMeetingSingleLanguage = false;

        /// <summary>
        /// isPreparingJoinRoom stays true from JoinRoomByViverse until the local avatar is created
        /// or the room is left, and notifications wait for it to clear. isCaptionCloseByLeaveRoom
        /// records that the caption UI was open when the room was left, so the turn-off notice can
        /// be shown at the next join.
        /// </summary>
        private bool isPreparingJoinRoom = false;
        private bool isCaptionCloseByLeaveRoom = false;

        /// <summary>
        /// Cleared on each JoinRoomByViverse; while false, a request to open captions shows the
        /// language dialog instead of the caption UI.
        /// </summary>
        private bool hasSelectCaptionLanguage = false;

        /// <summary>
        /// Limits the "another user started captions" notice to once per room join.
        /// </summary>
        private bool hasShowCaptionNotification = false;

        /// <summary>
        /// Cached by UpdateInitParameters and reused for every Init, including retries and
        /// reconnects; each falls back to an empty string when the profile value is missing.
        /// </summary>
        private string myUid;
        private string myName;
        private string myTellemexTokenn;
        private string myCountryCode;
        /// <summary>
        /// Handles of started coroutines, kept so that a pending one can be cancelled or replaced
        /// through StopCoroutineSafe before a new one starts.
        /// </summary>
        private IEnumerator retryInitEnumerator;
        private IEnumerator restoreStateEnumerator;
        private IEnumerator autoCloseCaptionEnumerator;
        private IEnumerator setSourceLanguageEnumerator;

        /// <summary>
        /// 16000 * 16 * 1 / 8 evaluates to 32000, so this is a single 32000-byte buffer of zeros,
        /// built once and reused by every SendEmptyAudio call.
        /// </summary>
        private readonly byte[] EMPTY_BYTES = Enumerable.Repeat((byte)0, 16000 * 16 * 1 / 8).ToArray();
        /// <summary>
        /// shouldWriteAudio is the cached gate checked on each audio callback. shouldWriteEmpty is
        /// set after each real write and cleared once a zero buffer has been sent, and FixedUpdate
        /// compares lastWriteAudioTime against WRITE_AUDIO_EMPTY_TIME.
        /// </summary>
        private bool shouldWriteAudio = false;
        private DateTime lastWriteAudioTime = DateTime.Now;
        private bool shouldWriteEmpty = false;

        /// <summary>
        /// Seconds of silence, compared against DateTime differences in FixedUpdate, after which
        /// one zero buffer is pushed.
        /// </summary>
        private const float WRITE_AUDIO_EMPTY_TIME = 0.1f;

        /// <summary>
        /// Tells SetMeetingStateUiOnly which path triggered it; JOIN_ROOM and LEAVE_ROOM become the
        /// two flags of CaptionMeetingStateUpdateEvent, and ROOM_PROPERTIES_UPDATE sets both to
        /// false.
        /// </summary>
        enum SetMeetingStateUiSource
        {
            ROOM_PROPERTIES_UPDATE = 0,
            JOIN_ROOM = 1,
            LEAVE_ROOM = 2,
        }

        #region Basic functions
        private static CaptionManager _instance;
        /// <summary>
        /// Looks the component up in the scene on first access and caches it; when none is active
        /// it logs an error and returns null, and it searches again on the next access.
        /// </summary>
        public static CaptionManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(CaptionManager)) as CaptionManager;
                    if (_instance == null)
                    {
                        Debug.LogError("CaptionManager There need to be one active CaptionManager script on a GameObject in your scene.");
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Every subscription here has a matching unsubscribe in OnDisable, so a new handler needs
        /// both. If the lifecycle manager is missing, the events stay subscribed but no pause
        /// callback is registered.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent>(OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent);
            EventBus.StartListeningEvent<CreateLiveCaptionDirectEvent>(OnCreateLiveCaptionDirectEvent);
            EventBus.StartListeningEvent<CreateLiveCaptionEvent>(OnCreateLiveCaptionEvent);
            EventBus.StartListeningEvent<DestroyLiveCaptionEvent>(OnDestroyLiveCaptionEvent);
            EventBus.StartListeningEvent<ChangeCaptionLanguageEvent>(OnChangeCaptionLanguageEvent);
            EventBus.StartListeningEvent<ChangeSpeakingLanguageEvent>(OnChangeSpeakingLanguageEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<CaptionSelectLanguageEvent>(OnCaptionSelectLanguageEvent);
            EventBus.StartListeningEvent<CaptionStartMeetingEvent>(OnCaptionStartMeetingEvent);
            EventBus.StartListeningEvent<CaptionStopMeetingEvent>(OnCaptionStopMeetingEvent);

            EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
            EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);

            EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStopEvent);

            EventBus.StartListeningEvent<TranscribeStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StartListeningEvent<CaptionOtherPlayerIsCaptionStartedUpdateEvent>(OnCaptionOtherPlayerIsCaptionStartedUpdateEvent);

            if (VRMeetingAppLifeCycleManager.instance == null)
            {
                Debug.LogError($"{TAG}, OnEnable, VRMeetingAppLifeCycleManager is null");
                return;
            }
            VRMeetingAppLifeCycleManager.instance
                .RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.CaptionManager, OnAppPause);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent>(OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent);
            EventBus.StopListeningEvent<CreateLiveCaptionDirectEvent>(OnCreateLiveCaptionDirectEvent);
            EventBus.StopListeningEvent<CreateLiveCaptionEvent>(OnCreateLiveCaptionEvent);
            EventBus.StopListeningEvent<DestroyLiveCaptionEvent>(OnDestroyLiveCaptionEvent);
            EventBus.StopListeningEvent<ChangeCaptionLanguageEvent>(OnChangeCaptionLanguageEvent);
            EventBus.StopListeningEvent<ChangeSpeakingLanguageEvent>(OnChangeSpeakingLanguageEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<CaptionSelectLanguageEvent>(OnCaptionSelectLanguageEvent);
            EventBus.StopListeningEvent<CaptionStartMeetingEvent>(OnCaptionStartMeetingEvent);
            EventBus.StopListeningEvent<CaptionStopMeetingEvent>(OnCaptionStopMeetingEvent);

            EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);

            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStopEvent);

            EventBus.StopListeningEvent<TranscribeStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StopListeningEvent<CaptionOtherPlayerIsCaptionStartedUpdateEvent>(OnCaptionOtherPlayerIsCaptionStartedUpdateEvent);

            if (VRMeetingAppLifeCycleManager.instance == null)
            {
                Debug.LogError($"{TAG}, OnDisable, VRMeetingAppLifeCycleManager is null");
                return;
            }
            VRMeetingAppLifeCycleManager.instance
                .UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.CaptionManager, OnAppPause);
        }

        /// <summary>
        /// Coroutines are stopped first so that no pending retry, restore or auto-close runs after
        /// disposal; the wrapper is disposed only if it finished initialising, and it is told
        /// whether a room is still joined.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log($"{TAG}, OnDestroy, isInit={isInit}");
            StopAllCoroutines();
            if (isInit)
            {
                captionAIManagerWrapper?.DisposeSync(isJoinRoom);
            }
        }

        /// <summary>
        /// Called after caption availability, caption language or caption UI state changes. It
        /// reads the local player info from VRMeetingMultiplayerManager and hands it to
        /// NetworkManager; if either manager is missing, it logs and skips.
        /// </summary>
        private void UpdateSelfPlayerInfo()
        {
            Debug.Log($"{TAG}, UpdateSelfPlayerInfo");
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError($"{TAG}, UpdateSelfPlayerInfo, VRMeetingMultiplayerManager is null");
                return;
            }
            if (NetworkManager.instance == null)
            {
                Debug.LogError($"{TAG}, UpdateSelfPlayerInfo, NetworkManager is null");
                return;
            }

            CommonComponent.PlayerInfo playerInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            NetworkManager.instance.SetPlayerInfo(playerInfo);
        }

        /// <summary>
        /// Acts only for the local avatar and only while a join is being prepared. The flag is
        /// cleared before OnJoinRoomUIReady, so the join-time notices run once per join.
        /// </summary>
        private void OnAvatarCreateEvent(CreateAvatarEvent theEvent)
        {
            if (!theEvent.isLocal)
            {
                return;
            }

            if (!isPreparingJoinRoom)
            {
                return;
            }
            isPreparingJoinRoom = false;

            OnJoinRoomUIReady();
        }

        /// <summary>
        /// Roster changes can change whether any other user has captions or meetings available,
        /// which is part of the wrapper init decision.
        /// </summary>
        private void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent theEvent)
        {
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void OnOtherPlayerLeftRoomEvent(OtherPlayerLeftRoomEvent theEvent)
        {
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        /// <summary>
        /// The local user's own update is ignored, because local availability comes from the server
        /// switches instead.
        /// </summary>
        private void OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent(OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent theEvent)
        {
            if (theEvent.uid == CaptionUtils.GetAccountId())
            {
                return;
            }
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        /// <summary>
        /// The direct variant marks the language as already chosen, so StartCaptionUI skips the
        /// language dialog, unlike CreateLiveCaptionEvent below.
        /// </summary>
        private void OnCreateLiveCaptionDirectEvent(CreateLiveCaptionDirectEvent theEvent)
        {
            hasSelectCaptionLanguage = true;
            StartCaptionUI(true);
        }

        private void OnCreateLiveCaptionEvent(CreateLiveCaptionEvent theEvent)
        {
            StartCaptionUI(true);
        }

        private void OnDestroyLiveCaptionEvent(DestroyLiveCaptionEvent theEvent)
        {
            StartCaptionUI(false);
        }

        /// <summary>
        /// Only persists the code; nothing here changes the SDK or UI locale.
        /// </summary>
        private void OnChangeCaptionLanguageEvent(ChangeCaptionLanguageEvent theEvent)
        {
            Debug.Log($"{TAG}, OnChangeCaptionLanguageEvent CaptionLanguage {theEvent.captionLanguageCode}");

            CaptionUtils.SaveCaptionLanguage(theEvent.captionLanguageCode);
        }

        private void OnChangeSpeakingLanguageEvent(ChangeSpeakingLanguageEvent theEvent)
        {
            Debug.Log($"{TAG}, OnChangeSpeakingLanguageEvent SpeakingLanguage {theEvent.speakingLanguageCode}");

            CaptionUtils.SaveSpeakingLanguage(theEvent.speakingLanguageCode);
        }

        private void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Setting values arrive as object: a string for both language codes and an int for
            // font size and mode. A value of another runtime type would throw InvalidCastException
            // at the cast; other setting ids are ignored.
            switch (theEvent.settingItemId)
            {
                default:
                    break;

                case SettingsItemId.SpeakingLanguage:
                    {
                        Debug.Log($"{TAG}, OnPDSSettingsChangedEvent SpeakingLanguage {theEvent.newSettingValue}");

                        SpeakingLanguageCode speakingLanguage = CaptionUtils.ParseSpeakingLanguageCode((string)theEvent.newSettingValue);
                        PDSSettingsSpeakingLanguageChanged(speakingLanguage);
                        break;
                    }

                case SettingsItemId.CaptionLanguage:
                    {
                        Debug.Log($"{TAG}, OnPDSSettingsChangedEvent CaptionLanguage {theEvent.newSettingValue}");

                        CaptionLanguageCode captionLanguage = CaptionUtils.ParseCaptionLanguageCode((string)theEvent.newSettingValue);
                        PDSSettingsCaptionLanguageChanged(captionLanguage);
                        break;
                    }

                case SettingsItemId.CaptionFontSize:
                    {
                        Debug.Log($"{TAG}, OnPDSSettingsChangedEvent CaptionFontSize {theEvent.newSettingValue}");

                        CaptionFontSize captionFontSize = CaptionUtils.ParseCaptionFontSize((int)theEvent.newSettingValue);
                        PDSSettingsCaptionFontSizeChanged(captionFontSize);
                        break;
                    }
                case SettingsItemId.CaptionMode:
                    {
                        Debug.Log($"{TAG}, OnPDSSettingsChangedEvent CaptionMode {theEvent.newSettingValue}");

                        CaptionMode captionMode = CaptionUtils.ParseCaptionMode((int)theEvent.newSettingValue);
                        PDSSettingsCaptionModeChanged(captionMode);
                        break;
                    }
            }
        }

        /// <summary>
        /// The SDK source language is changed only while the wrapper exists and a room is joined,
        /// and it is left alone during a single-language meeting. When no room is joined, the saved
        /// value is applied later by JoinRoom. Any pending delayed re-apply from the end of a
        /// single-language meeting is cancelled, because the new choice has been handled here.
        /// </summary>
        private void PDSSettingsSpeakingLanguageChanged(SpeakingLanguageCode speakingLanguageCode)
        {
            if (captionAIManagerWrapper != null && isJoinRoom)
            {
                if (isMeeting && isMeetingSingleLanguage)
                {
                    Debug.Log($"{TAG}, PDSSettingsSpeakingLanguageChanged, single language meeting, ignore it");
                }
                else
                {
                    captionAIManagerWrapper.SetSourceLanguage(speakingLanguageCode);
                }
            }
            hasSelectCaptionLanguage = true;
            StopCoroutineSafe(ref setSourceLanguageEnumerator);
        }

        /// <summary>
        /// The SDK locale is changed only while captions are started; otherwise StartCaption reads
        /// the saved code when captions start. The UI and the speech-to-speech manager are updated
        /// whenever they exist, and the player info is republished.
        /// </summary>
        private void PDSSettingsCaptionLanguageChanged(CaptionLanguageCode captionLanguageCode)
        {
            if (captionAIManagerWrapper != null && isStartCaption)
            {
                captionAIManagerWrapper.ChangeLocale(captionLanguageCode);
            }
            if (captionUIController != null)
            {
                captionUIController.ChangeLocale(captionLanguageCode);
            }
            if (speechToSpeechManager != null)
            {
                speechToSpeechManager.ChangeSelfCaptionLanguageCode();
            }
            UpdateSelfPlayerInfo();
        }

        private void PDSSettingsCaptionFontSizeChanged(CaptionFontSize captionFontSize)
        {
            if (captionUIController != null)
            {
                captionUIController.ChangeFontSize(captionFontSize);
            }
        }

        private void PDSSettingsCaptionModeChanged(CaptionMode captionMode)
        {
            if (captionUIController != null)
            {
                captionUIController.ChangeMode(captionMode);
            }
        }

        /// <summary>
        /// Result of the language dialog: both codes are saved and hasSelectCaptionLanguage is set
        /// before StartCaptionUI, so that call takes the create path instead of showing the dialog
        /// again.
        /// </summary>
        private void OnCaptionSelectLanguageEvent(CaptionSelectLanguageEvent theEvent)
        {
            Debug.Log($"{TAG}, OnCaptionSelectLanguageEvent, speaking={theEvent.speakingLanguageCode}, caption={theEvent.captionLanguageCode}");

            CaptionUtils.SaveSpeakingLanguage(theEvent.speakingLanguageCode);
            CaptionUtils.SaveCaptionLanguage(theEvent.captionLanguageCode);
            hasSelectCaptionLanguage = true;
            StartCaptionUI(true);
        }

        private void OnCaptionStartMeetingEvent(CaptionStartMeetingEvent theEvent)
        {
            SetMeetingState(true, theEvent.vfbOwners, theEvent.isSingleLanguage, theEvent.speakingLanguage, theEvent.outputLanguage);
        }

        private void OnCaptionStopMeetingEvent(CaptionStopMeetingEvent theEvent)
        {
            SetMeetingState(false, theEvent.vfbOwners);
        }

        #endregion

        #region MuteEvents
        /// <summary>
        /// MuteMicrophone runs before isMute is set because it returns early when isMute is already
        /// true; reversing the order would skip the SDK call. The unmute handler below follows the
        /// same order for the same reason.
        /// </summary>
        private void OnLocalMicMuteEvent(LocalMicMuteEvent theEvent)
        {
            Debug.Log($"{TAG}, OnLocalMicMuteEvent");
            MuteMicrophone();
            isMute = true;
            UpdateWriteAudioState();
        }

        private void OnLocalMicUnmuteEvent(LocalMicUnmuteEvent theEvent)
        {
            Debug.Log($"{TAG}, OnLocalMicUnmuteEvent");
            UnMuteMicrophone();
            isMute = false;
            UpdateWriteAudioState();
        }

        /// <summary>
        /// Private talk stops forwarding audio through the shouldWriteAudio gate without touching
        /// the SDK microphone state.
        /// </summary>
        private void OnPrivateTalkStartEvent(PrivateTalkStartEvent theEvent)
        {
            Debug.Log($"{TAG}, OnPrivateTalkStartEvent");
            isPrivateTalkStarted = true;
            UpdateWriteAudioState();
        }

        private void OnPrivateTalkStopEvent(PrivateTalkStopEvent theEvent)
        {
            Debug.Log($"{TAG}, OnPrivateTalkStopEvent");
            isPrivateTalkStarted = false;
            UpdateWriteAudioState();
        }
        #endregion

        /// <summary>
        /// Room properties written by any player are mirrored into local meeting state and UI here,
        /// without starting or stopping anything in the SDK.
        /// </summary>
        private void OnTranscribeStateUpdateEvent(TranscribeStateUpdateEvent theEvent)
        {
            Debug.Log($"{TAG}, OnTranscribeStateUpdateEvent");
            SetMeetingStateUiOnly(SetMeetingStateUiSource.ROOM_PROPERTIES_UPDATE, theEvent.userId, theEvent.userName, theEvent.startTime, theEvent.isSingleLanguage);
        }

        /// <summary>
        /// Shows the notice at most once per join, and only after the join UI is ready; updates
        /// that arrive earlier are covered by OnJoinRoomUIReady when the local avatar appears.
        /// </summary>
        private void OnCaptionOtherPlayerIsCaptionStartedUpdateEvent(CaptionOtherPlayerIsCaptionStartedUpdateEvent theEvent)
        {
            Debug.Log($"{TAG}, OnCaptionOtherPlayerIsCaptionStartedUpdateEvent");
            if (hasShowCaptionNotification)
            {
                return;
            }

            if (!isJoinRoom || isPreparingJoinRoom)
            {
                return;
            }

            if (CaptionUtils.IsAnyOtherUserCaptionStarted())
            {
                ShowOtherStartCaptionNotification();
                hasShowCaptionNotification = true;
            }
        }
        #region SDK Callback
        /// <summary>
        /// Only a session-expired close during a meeting is handled. SetMeetingStateUiOnly with
        /// default arguments derives isStart = false and clears the meeting fields, so the room
        /// properties written next carry the cleared values to the other players.
        /// </summary>
        private void OnMeetingStatusUpdateFromSDK(BRARIBEX.Speech.MeetingStatus status, BRARIBEX.Speech.MeetingStatusChangedReason reason, string meetingLanguage, bool isSingleLanguage)
        {
            Debug.Log($"{TAG}, OnMeetingStatusUpdateFromSDK, status={status}, reason={reason}, meetingLanguage={meetingLanguage}, isSingleLanguage={isSingleLanguage}");
            if (isMeeting && status == MeetingStatus.Closed && reason == MeetingStatusChangedReason.SessionExpired)
            {
                Debug.Log($"{TAG}, OnMeetingStatusUpdateFromSDK, session expired, close meeting ui and update room properties");
                SetMeetingStateUiOnly(SetMeetingStateUiSource.ROOM_PROPERTIES_UPDATE);
                SetRoomPropertiesForMeetingState();
            }
        }

        /// <summary>
        /// The translation usage reporter is added on the first Transcribing status and afterwards
        /// only enabled or disabled; any other status disables it if it exists.
        /// </summary>
        private void OnSttStatusEventFromSDK(SttStatus status)
        {
            Debug.Log($"{TAG}, OnSttStatusEventFromSDK, status={status}");
            if (status == SttStatus.Transcribing)
            {
                if (captionTranslationAIUsageReporter == null)
                {
                    captionTranslationAIUsageReporter = gameObject.AddComponent<CaptionTranslationAIUsageReporter>();
                }
                else
                {
                    captionTranslationAIUsageReporter.enabled = true;
                }
            }
            else
            {
                if (captionTranslationAIUsageReporter != null)
                {
                    captionTranslationAIUsageReporter.enabled = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Pause and resume are always forwarded to whichever reporters exist; the rest runs only
        /// on resume while a room is joined.
        /// </summary>
        private void OnAppPause(bool isPause)
        {
            Debug.Log($"{TAG}, OnAppPause isPause={isPause}");
            if (captionTranslationAIUsageReporter != null)
            {
                captionTranslationAIUsageReporter.OnAppPause(isPause);
            }
            if (captionMeetingAIUsageReporter != null)
            {
                captionMeetingAIUsageReporter.OnAppPause(isPause);
            }

            if (isPause) // app pause
            {
                return;
            }

            if (!isJoinRoom)
            {
                return;
            }

            // microphone is muted after the app resumes, toggle it back on
            if (!isMute)
            {
                Debug.Log($"{TAG}, OnAppPause trigger mute and unmute microphone");
                // isMute is flipped between the two calls because MuteMicrophone acts only when
                // isMute is false and UnMuteMicrophone only when it is true; the microphone ends
                // up unmuted, as it was before the pause.
                MuteMicrophone();
                isMute = true;

                UnMuteMicrophone();
                isMute = false;
            }

            Debug.Log($"{TAG}, OnAppPause trigger UpdateWriteAudioState");
            // Recomputes the audio gate; when nothing changed, the call returns without side
            // effects.
            UpdateWriteAudioState();
        }

        /// <summary>
        /// Runs once per join, when the local avatar is created. It shows the turn-off notice when
        /// the caption UI was closed by the previous leave, then the other-user caption notice
        /// unless that has already been shown.
        /// </summary>
        private void OnJoinRoomUIReady()
        {
            Debug.Log($"{TAG}, OnJoinRoomUIReady");
            if (isCaptionCloseByLeaveRoom)
            {
                ShowCaptionTurnOffNotification();
                isCaptionCloseByLeaveRoom = false;
            }

            if (!hasShowCaptionNotification && CaptionUtils.IsAnyOtherUserCaptionStarted())
            {
                ShowOtherStartCaptionNotification();
                hasShowCaptionNotification = true;
            }
        }

        #region Caption
        /// <summary>
        /// The central caption toggle. It returns at once when the UI is already in the requested
        /// state, for example isStart=true while the UI is open. The auto-close timer is cancelled
        /// before any change, so each new open starts a fresh countdown.
        /// </summary>
        private void StartCaptionUI(bool isStart)
        {
            Debug.Log($"{TAG}, StartCaptionUI, isStart={isStart}");

            if (IsCaptionUiOpened() == isStart)
            {
                return;
            }

            StopCoroutineSafe(ref autoCloseCaptionEnumerator);
            if (isStart)
            {
                // Language-dialog path: the dialog is reused if it already exists.
                // DelayNotifyCaptionUiClose publishes a closed event on the next frame because the
                // caption UI did not open. The early return skips the reporter and player-info
                // updates.
                if (!hasSelectCaptionLanguage)
                {
                    if (captionSetLanguageDialogController == null)
                    {
                        GameObject captionSetLanguageDialogObject = GameObject.Instantiate(captionSetLanguageDialogPrefab);
                        captionSetLanguageDialogController = captionSetLanguageDialogObject.GetComponent<CaptionSetLanguageDialogController>();
                    }
                    else
                    {
                        captionSetLanguageDialogController.gameObject.SetActive(true);
                    }
                    captionSetLanguageDialogController.MoveToTarget();
                    StartCoroutine(DelayNotifyCaptionUiClose());
                    return;
                }
                else
                {
                    // Create path: the UI is created once and reused. The opened event carries the
                    // UI object only in non-VR mode, and the beta notice is shown only in VR.
                    // StartCaption does nothing before the room is joined; RestoreState starts
                    // captions later in that case.
                    CreateCaptionUI();
                    if (VRSystem.instance.IsNonVRMode)
                    {
                        EventBus.TriggerEvent(new LiveCaptionUiOpenedEvent(captionUIController.gameObject));
                    }
                    else
                    {
                        EventBus.TriggerEvent(new LiveCaptionUiOpenedEvent(null));
                        ShowCaptionBetaNotification();
                    }
                    captionUIController.SetState(true);
                    StartCaption();
                    // Closes the caption UI MAX_CAPTION_TIME (3600) seconds after it was opened,
                    // unless it is toggled first.
                    autoCloseCaptionEnumerator = AutoCloseCaption();
                    StartCoroutine(autoCloseCaptionEnumerator);
                }
            }
            else
            {
                // The close path runs even before the UI exists: the closed event is always
                // published, and StopCaption returns on its own when captions were not started.
                EventBus.TriggerEvent(new LiveCaptionUiClosedEvent());
                if (captionUIController != null)
                {
                    captionUIController.SetState(false);
                }
                StopCaption();
            }

            // Runs after either an open or a close so that the reporter and the published player
            // info follow the new UI state.
            if (captionTranslationAIUsageReporter != null)
            {
                captionTranslationAIUsageReporter.OnSelfCaptionStartedChanged();
            }
            UpdateSelfPlayerInfo();
        }
        /// <summary>
        /// Needs the wrapper, a joined room and captions not yet started; captions use the saved
        /// caption language and arrive through OnCaption.
        /// </summary>
        private void StartCaption()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning($"{TAG}, StartCaption captionAIManagerWrapper is null");
                return;
            }

            if (!isJoinRoom)
            {
                Debug.LogWarning($"{TAG}, StartCaption but not joinRoom");
                return;
            }

            if (isStartCaption)
            {
                Debug.LogWarning($"{TAG}, StartCaption already start");
                return;
            }

            CaptionLanguageCode captionLanguageCode = CaptionUtils.GetCaptionLanguageCode();
            Debug.Log($"{TAG}, StartCaption captionLanguageCode={captionLanguageCode}");
            captionAIManagerWrapper.EnableCaption(captionLanguageCode, new CaptionAIManager.captionListener(OnCaption));
            isStartCaption = true;
        }

        /// <summary>
        /// A running speech-to-speech translation is stopped before captions are disabled.
        /// </summary>
        private void StopCaption()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning($"{TAG}, StopCaption captionAIManagerWrapper is null");
                return;
            }

            if (!isStartCaption)
            {
                Debug.Log($"{TAG}, StopCaption already stop");
                return;
            }

            if (IsSTSStart())
            {
                Debug.Log($"{TAG}, StopCaption trigger speechToSpeechManager StopTranslation");
                speechToSpeechManager.StopTranslation();
            }

            Debug.Log($"{TAG}, StopCaption");
            captionAIManagerWrapper.DisableCaption();
            isStartCaption = false;
        }
        #endregion

        #region STS
        public bool IsSTSStart()
        {
            return speechToSpeechManager != null && speechToSpeechManager.IsStart();
        }

        public bool IsSTSMuteSource()
        {
            return speechToSpeechManager != null && speechToSpeechManager.IsMuteSource();
        }
        #endregion

        #region JoinRoom LeaveRoom
        /// <summary>
        /// Entry point for joining a room. CheckSpaceAndJoinRoom runs first and joins at once only
        /// if the wrapper is initialised and the space is supported; otherwise the join happens
        /// later through HandleInitCompletedSuccess and RestoreState. Per-join flags are then
        /// reset, the server switches are refreshed and the init decision is recomputed.
        /// </summary>
        public void JoinRoomByViverse()
        {
            Debug.Log($"{TAG}, JoinRoomByViverse");

            CheckSpaceAndJoinRoom();

            if (captionUIController != null)
            {
                captionUIController.Clear();
            }
            isPreparingJoinRoom = true;
            hasSelectCaptionLanguage = false;
            hasShowCaptionNotification = false;

            UpdateSwitchFromServer();
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        /// <summary>
        /// Joins only for a supported space; an unsupported space leaves the room unjoined, and a
        /// missing room record logs and returns.
        /// </summary>
        private void CheckSpaceAndJoinRoom()
        {
            FileRoomData currentFileRoomData = CaptionUtils.GetCurrentFileRoomData();
            if (currentFileRoomData == null)
            {
                Debug.LogError($"{TAG}, CheckSpaceAndJoinRoom, currentFileRoomData is null");
                return;
            }
            switch (CaptionUtils.GetSpaceState(currentFileRoomData.token))
            {
                // While the space state is not ready, this polls once per second through
                // DelayRestoreState, RestoreState and back into this method, replacing any earlier
                // poll; LeaveRoomByViverse stops it.
                case CaptionUtils.SpaceState.NOT_READY:
                    Debug.Log($"{TAG}, CheckSpaceAndJoinRoom, data not ready");
                    StopCoroutineSafe(ref restoreStateEnumerator);
                    restoreStateEnumerator = DelayRestoreState();
                    StartCoroutine(restoreStateEnumerator);
                    break;
                case CaptionUtils.SpaceState.SUPPORTED:
                    Debug.Log($"{TAG}, CheckSpaceAndJoinRoom, supported space");
                    JoinRoom(currentFileRoomData.roomId);
                    break;
                case CaptionUtils.SpaceState.UNSUPPORTED:
                    Debug.Log($"{TAG}, CheckSpaceAndJoinRoom, unsupported space");
                    break;
            }
        }

        /// <summary>
        /// The guards run in order: a blank room id, already joined, init not complete, then no
        /// wrapper. The source language and the microphone mode, mute or noise suppression
        /// depending on isMute, are configured before the JoinRoom call.
        /// </summary>
        private void JoinRoom(string roomid)
        {
            if (string.IsNullOrWhiteSpace(roomid))
            {
                Debug.LogWarning($"{TAG}, JoinRoom roomid is null or white space");
                return;
            }

            if (isJoinRoom)
            {
                Debug.Log($"{TAG}, JoinRoom already join room");
                return;
            }

            if (!isInit)
            {
                Debug.Log($"{TAG}, JoinRoom but not init completed");
                return;
            }

            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning($"{TAG}, JoinRoom captionAIManagerWrapper is null");
                return;
            }

            captionAIManagerWrapper.SetSourceLanguage(CaptionUtils.GetSpeakingLanguageCode());
            captionAIManagerWrapper.SetupMicrophone(isMute ? MicStatus.Mute : MicStatus.NoiseSuppression);
            Debug.Log($"{TAG}, JoinRoom");
            captionAIManagerWrapper.JoinRoom(roomid);
            isJoinRoom = true;

            UpdateWriteAudioState();

            // update transcribe state related properties
            string userId = "";
            string userName = "";
            long timestamp = 0;
            bool isSingleLanguage = false;
            Dictionary<string, object> roomProperties = null;
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError($"{TAG}, JoinRoom, VRMeetingMultiplayerManager is null");
            }
            else
            {
                roomProperties = VRMeetingMultiplayerManager.instance.GetRoomProperties();
            }
            if (roomProperties?.ContainsKey("StartTranscribeUserId") == true)
            {
                userId = (string)roomProperties["StartTranscribeUserId"];
            }
            if (roomProperties?.ContainsKey("StartTranscribeUserName") == true)
            {
                userName = (string)roomProperties["StartTranscribeUserName"];
            }
            if (roomProperties?.ContainsKey("StartTranscribeTimestamp") == true)
            {
                timestamp = (long)roomProperties["StartTranscribeTimestamp"];
            }
            if (roomProperties?.ContainsKey("IsMeetingSingleLanguage") == true)
            {
                isSingleLanguage = (bool)roomProperties["IsMeetingSingleLanguage"];
            }
            SetMeetingStateUiOnly(SetMeetingStateUiSource.JOIN_ROOM, userId, userName, timestamp, isSingleLanguage);
        }

        /// <summary>
        /// Records whether captions were open, closes the language dialog, stops the space poll and
        /// clears the meeting UI with the leave source. The caption UI is closed before LeaveRoom,
        /// and then the UI contents and the cached avatar icons are cleared.
        /// </summary>
        public void LeaveRoomByViverse()
        {
            Debug.Log($"{TAG}, LeaveRoomByViverse");

            if (IsCaptionUiOpened())
            {
                isCaptionCloseByLeaveRoom = true;
                Debug.Log($"{TAG}, LeaveRoomByViverse, set isCaptionCloseByLeaveRoom true");
            }
            else
            {
                isCaptionCloseByLeaveRoom = false;
            }

            if (captionSetLanguageDialogController != null)
            {
                captionSetLanguageDialogController.Close();
            }

            StopCoroutineSafe(ref restoreStateEnumerator);
            isPreparingJoinRoom = false;
            SetMeetingStateUiOnly(SetMeetingStateUiSource.LEAVE_ROOM);

            StartCaptionUI(false);
            LeaveRoom();
            if (captionUIController != null)
            {
                captionUIController.Clear();
            }
            CaptionTextureUtils.ClearCachedAvatarIcons();
        }

        /// <summary>
        /// Leaving also drops the audio gate, since isJoinRoom is now false, and cancels any
        /// delayed source-language re-apply.
        /// </summary>
        private void LeaveRoom()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.Log($"{TAG}, LeaveRoom captionAIManagerWrapper is null");
                return;
            }

            if (isJoinRoom)
            {
                Debug.Log($"{TAG}, LeaveRoom");
                captionAIManagerWrapper.LeaveRoom();
                isJoinRoom = false;
                UpdateWriteAudioState();
                StopCoroutineSafe(ref setSourceLanguageEnumerator);
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// Shown without an icon; if LanguageManager is missing, it logs and shows nothing.
        /// </summary>
        private void ShowCaptionTurnOffNotification()
        {
            if (LanguageManager.Instance == null)
            {
                Debug.LogWarning($"{TAG}, ShowCaptionTurnOffNotification, LanguageManager is null");
                return;
            }

            string hint = LanguageManager.Instance.GetTextValue(KEY_TURN_OFF_HINT);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.None, hint));
        }

        /// <summary>
        /// Only in caption-only mode; shown with the warning icon.
        /// </summary>
        private void ShowCaptionBetaNotification()
        {
            if (CaptionUtils.GetCaptionMode() != CaptionMode.CaptionOnly)
            {
                return;
            }

            if (LanguageManager.Instance == null)
            {
                Debug.LogWarning($"{TAG}, ShowCaptionBetaNotification, LanguageManager is null");
                return;
            }

            string hint = LanguageManager.Instance.GetTextValue(KEY_BETA_HINT);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Warning, hint));
        }

        /// <summary>
        /// The confirm button opens the language settings page; the expiry argument is the current
        /// timestamp plus 10.
        /// </summary>
        private void ShowOtherStartCaptionNotification()
        {
            if (LanguageManager.Instance == null)
            {
                Debug.LogWarning($"{TAG}, ShowOtherStartCaptionNotification, LanguageManager is null");
                return;
            }

            string baseString = LanguageManager.Instance.GetTextValue(KEY_SPEAKING_LANGUAGE_NOTIFICATION);
            string languageString = CaptionUtils.ToSpeakingLanguageText(CaptionUtils.GetSpeakingLanguageCode());
            string hintContent = string.Format(baseString, languageString);
            string confirmBtnTitle = LanguageManager.Instance.GetTextValue(KEY_CONFIRM);
            EventBus.TriggerEvent(
                new CreateOmniCommonButtonNotificationEvent(hintContent, confirmBtnTitle, 
                (object inObject) => { CaptionUtils.OpenSettingLanguagePage(); }, 
                null, null, 
                TimeUtility.GetCurTimeStamp() + 10 , false, false));
        }
        #endregion

        #region AIManager
        /// <summary>
        /// Any pending retry coroutine is cancelled before the result is handled, so a success or a
        /// new retry is never stacked on an older one.
        /// </summary>
        private void OnInitCompleted(bool isSuccess)
        {
            Debug.Log($"{TAG}, OnInitCompleted, isSuccess={isSuccess}");

            StopCoroutineSafe(ref retryInitEnumerator);
            
            if (isSuccess)
            {
                HandleInitCompletedSuccess();
            }
            else
            {
                HandleInitCompletedFailed();
            }
        }

        /// <summary>
        /// If the init decision is still true, RestoreState joins the room and starts captions as
        /// needed. If the decision flipped to false while init was running, the wrapper is
        /// deinitialised right away, because DeinitCaptionAIManagerWrapper skipped DeInit while
        /// isInit was still false.
        /// </summary>
        private void HandleInitCompletedSuccess()
        {
            Debug.Log($"{TAG}, HandleInitCompletedSuccess, shouldInitCaptionAIManagerWrapper={shouldInitCaptionAIManagerWrapper}");

            isInit = true;
            captionRetryTimer.ResetRetryTimes();

            if (shouldInitCaptionAIManagerWrapper)
            {
                RestoreState();
            }
            else
            {
                captionAIManagerWrapper?.DeInit();
                isInit = false;
            }
        }

        /// <summary>
        /// A failed init is retried only while the wrapper is still wanted; otherwise the failure
        /// is left as is.
        /// </summary>
        private void HandleInitCompletedFailed()
        {
            Debug.Log($"{TAG}, HandleInitCompletedFailed, shouldInitCaptionAIManagerWrapper={shouldInitCaptionAIManagerWrapper}");

            if (shouldInitCaptionAIManagerWrapper)
            {
                retryInitEnumerator = ScheduleRetryInit();
                StartCoroutine(retryInitEnumerator);
            }
        }

        /// <summary>
        /// Waits the timer's delay, then calls Init with the cached parameters and false as the
        /// last argument, the same as a first init; Reconnect passes true instead.
        /// </summary>
        private IEnumerator ScheduleRetryInit()
        {
            uint retryTimes = captionRetryTimer.GetRetryTimes();
            int waitTime = captionRetryTimer.GetRetryWaitTime();
            Debug.Log($"{TAG}, ScheduleRetryInit, retryTimes={retryTimes}, waitTime={waitTime} sec");
            yield return new WaitForSeconds(waitTime);

            Debug.Log($"{TAG}, ScheduleRetryInit, Init");
            captionAIManagerWrapper.Init(myUid, myName, myTellemexTokenn, myCountryCode, false);
        }

        /// <summary>
        /// A disconnect is ignored after DeInit, or when init had not completed. Otherwise isInit
        /// is cleared and Reconnect runs, and the disconnect is still logged as an error
        /// afterwards. The "no new data for 5 seconds" audio message is suppressed; every other
        /// event is logged as an error.
        /// </summary>
        private void OnError(string eventName, string data)
        {
            if (eventName == "onDisconnect")
            {
                Debug.LogWarning($"{TAG}, onDisconnect, data=" + data);

                if (captionAIManagerWrapper != null && captionAIManagerWrapper.isDeInit)
                {
                    Debug.LogWarning($"{TAG}, OnError, isDeInit, ignore it");
                    // already deinitialized; a late disconnect must not trigger another Init
                    return;
                }

                if (!isInit)
                {
                    Debug.Log($"{TAG}, OnError, previous state is not init, ignore it");
                    return;
                }
                isInit = false;
                Reconnect();
            }
            else if (eventName == "processAudioData")
            {
                if (data == "no new data for 5 seconds")
                {
                    return; //hide no new data for 5 seconds
                }
            }
            Debug.LogError($"{TAG}, OnError, eventName=" + eventName);
        }

        /// <summary>
        /// Stops captions and leaves the room before reinitialising. Since isInit is already false,
        /// the success callback runs RestoreState, which rejoins and restarts captions if the UI is
        /// still open.
        /// </summary>
        private void Reconnect()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning($"{TAG}, Reconnect, captionAIManagerWrapper is null");
                return;
            }

            Debug.Log($"{TAG}, Reconnect: SetMeetingState false, StopCaption and LeaveRoom");
            StopCaption();
            LeaveRoom();

            Debug.Log($"{TAG}, Reconnect: Reinit");
            captionAIManagerWrapper.Init(myUid, myName, myTellemexTokenn, myCountryCode, true);

            UpdateWriteAudioState();
        }

        /// <summary>
        /// Waits one second, then retries; the handle is cleared afterwards so a finished poll is
        /// not stopped later.
        /// </summary>
        private IEnumerator DelayRestoreState()
        {
            yield return new WaitForSeconds(1f);
            RestoreState();
            restoreStateEnumerator = null;
        }

        /// <summary>
        /// Joins first if needed, then starts captions only when the join succeeded, captions are
        /// off and the caption UI is open.
        /// </summary>
        private void RestoreState()
        {
            Debug.Log($"{TAG}, RestoreState");
            if (!isJoinRoom)
            {
                CheckSpaceAndJoinRoom();
            }

            if (isJoinRoom && !isStartCaption && IsCaptionUiOpened())
            {
                StartCaption();
            }
        }

        /// <summary>
        /// A silence-detector Off code is turned into a LocalMicMuteEvent, which comes back through
        /// OnLocalMicMuteEvent to mute the SDK microphone and update the audio gate.
        /// </summary>
        private void OnSilenceDetector(int eventCode)
        {
            Debug.Log($"{TAG}, OnSilenceDetector eventCode={eventCode}");
            if (eventCode == (int)SilenceDetectorStatus.Off)
            {
                Debug.Log($"{TAG}, OnSilenceDetector eventCode {SilenceDetectorStatus.Off}");

                EventBus.TriggerEvent(new LocalMicMuteEvent(AutoMuteReason.SilenceDetector));
            }
        }

        /// <summary>
        /// Does nothing outside a room, without a wrapper, or when isMute already says muted;
        /// callers set isMute after this call.
        /// </summary>
        public void MuteMicrophone()
        {
            if (!isJoinRoom)
            {
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                return;
            }

            if (isMute)
            {
                return;
            }

            Debug.Log($"{TAG}, MuteMicrophone");
            captionAIManagerWrapper.MuteMicrophone();
        }

        /// <summary>
        /// The mirror of MuteMicrophone: it acts only in a room, with a wrapper, and while isMute
        /// is true.
        /// </summary>
        public void UnMuteMicrophone()
        {
            if (!isJoinRoom)
            {
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                return;
            }

            if (!isMute)
            {
                return;
            }

            Debug.Log($"{TAG}, UnMuteMicrophone");
            captionAIManagerWrapper.UnMuteMicrophone();
        }

        /// <summary>
        /// The init parameters are refreshed before the decision, so any Init it triggers uses the
        /// current profile; if the decision was already true, no new Init happens.
        /// </summary>
        public void InitByViverse()
        {
            Debug.Log($"{TAG}, InitByViverse");
            isInitByViverse = true;
            UpdateInitParameters();
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        /// <summary>
        /// The wrapper is built and configured only on the first call. Init runs on every call that
        /// is not already initialised, with false as the last argument, like the retry path.
        /// </summary>
        private void InitCaptionAIManagerWrapper()
        {
            if (isInit)
            {
                Debug.LogWarning($"{TAG}, InitCaptionAIManagerWrapper already init, ignore");
                return;
            }

            if (captionAIManagerWrapper == null)
            {
                captionAIManagerWrapper = new CaptionAIManagerWrapper(OnInitCompleted);
                captionAIManagerWrapper.RegisterErrorEvent(new CaptionAIManager.errorEventListener(OnError));
                captionAIManagerWrapper.RegisterSilenceDetectorEvent(new CaptionAIManager.silenceDetectorListener(OnSilenceDetector));
                captionAIManagerWrapper.RegisterMeetingStatusListener(new CaptionAIManager.meetingStatusListener(OnMeetingStatusUpdateFromSDK));
                captionAIManagerWrapper.RegisterSttStatusEvent(new CaptionAIManager.sttStatusListener(OnSttStatusEventFromSDK));
                captionAIManagerWrapper.SetProperty("microphoneSource", "pushStream");
                captionAIManagerWrapper.SetProperty("silenceDetector", "disable");
                captionAIManagerWrapper.SetProperty("CloudSS", "disable");
            }
            captionAIManagerWrapper.Init(myUid, myName, myTellemexTokenn, myCountryCode, false);
        }

        /// <summary>
        /// Clearing isInitByViverse forces the init decision to false, which deinitialises the
        /// wrapper if it was wanted before.
        /// </summary>
        public void DeinitByViverse()
        {
            Debug.Log($"{TAG}, DeinitByViverse");
            isInitByViverse = false;
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        /// <summary>
        /// Cancels any retry, clears the meeting UI, closes captions and leaves the room before
        /// DeInit. DeInit is called only after a completed init, and isInit is cleared in every
        /// case.
        /// </summary>
        private void DeinitCaptionAIManagerWrapper()
        {
            StopCoroutineSafe(ref retryInitEnumerator);
            SetMeetingStateUiOnly(SetMeetingStateUiSource.LEAVE_ROOM);

            StartCaptionUI(false);
            LeaveRoom();
            if (isInit)
            {
                captionAIManagerWrapper?.DeInit();
            }
            isInit = false;
        }

        /// <summary>
        /// Each value falls back to an empty string and is logged, so Init always receives non-null
        /// strings; a missing profile empties all three but still keeps the country code.
        /// </summary>
        private void UpdateInitParameters()
        {
            myCountryCode = CaptionUtils.GetCountryCodeForCaptionAIManager();

            UserProfile myProfile = CaptionUtils.GetMyProfile();
            if (myProfile == null)
            {
                Debug.LogError($"{TAG}, UpdateInitParameters, myProfile is null");
                myUid = "";
                myName = "";
                myTellemexTokenn = "";
                return;
            }

            myUid = myProfile.Id;
            if (string.IsNullOrEmpty(myUid))
            {
                Debug.LogError($"{TAG}, UpdateInitParameters, uid is null or empty");
                myUid = "";
            }
            myName = myProfile.Name;
            if (string.IsNullOrEmpty(myName))
            {
                Debug.LogError($"{TAG}, UpdateInitParameters, name is null or empty");
                myName = "";
            }
            myTellemexTokenn = myProfile.TellemexToken;
            if (string.IsNullOrEmpty(myTellemexTokenn))
            {
                Debug.LogError($"{TAG}, UpdateInitParameters, tellemexTokenn is null or empty");
                myTellemexTokenn = "";
            }
        }

        /// <summary>
        /// Created once and reused. Non-VR mode uses the mobile prefab on phones and the viewer
        /// prefab otherwise, and VR mode uses the VR prefab. The new UI is initialised with the
        /// saved caption language and font size and starts closed.
        /// </summary>
        private void CreateCaptionUI()
        {
            if (captionUIController != null)
            {
                return;
            }

            GameObject prefab;
            if (VRSystem.instance.IsNonVRMode)
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    prefab = captionUIViewerMobilePrefab;
                }
                else
                {
                    prefab = captionUIViewerPrefab;
                }
            }
            else
            {
                prefab = captionUIVRPrefab;
            }

            GameObject captionUIObject = GameObject.Instantiate(prefab);
            captionUIController = captionUIObject.GetComponent<ICaptionUIController>();
            captionUIController.Init(myUid, CaptionUtils.GetCaptionLanguageCode(), CaptionUtils.GetCaptionFontSize());
            captionUIController.SetState(false);
        }

        /// <summary>
        /// Captions that arrive before the UI exists, or with null data, are dropped.
        /// </summary>
        private void OnCaption(string eventName, BRARIBEX.Speech.Caption data)
        {
            if (captionUIController != null && data != null)
            {
                captionUIController.OnCaption(data);
            }
        }
        #endregion

        #region For external use

        public bool IsCaptionAvailable()
        {
            return isCaptionAvailable;
        }

        public bool IsMeetingAvailable()
        {
            return isMeetingAvailable;
        }

        /// <summary>
        /// Reports false when no caption UI has been created yet.
        /// </summary>
        public bool IsCaptionUiOpened()
        {
            if (captionUIController == null)
            {
                return false;
            }
            return captionUIController.IsUIOpen();
        }

        public bool IsMeeting()
        {
            return isMeeting;
        }

        public string GetStartTranscribeUserId()
        {
            return startMeetingUserId;
        }

        public string GetStartTranscribeUserName()
        {
            return startMeetingUserName;
        }

        public long GetStartTranscribeTime()
        {
            return startMeetingTime;
        }

        public bool IsMeetingSingleLanguage()
        {
            return isMeetingSingleLanguage;
        }
        #endregion

        #region Meeting
        /// <summary>
        /// A meeting counts as started only when the user id and name are non-empty and the
        /// timestamp is positive. For example, LEAVE_ROOM with the default arguments derives false
        /// and clears the record; an unchanged state returns without publishing an event.
        /// </summary>
        private void SetMeetingStateUiOnly(SetMeetingStateUiSource triggerSource, string userId = "", string userName = "", long timestamp = 0, bool isSingleLanguage = false)
        {
            bool isStart = !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userName) && timestamp > 0;
            Debug.Log($"{TAG}, SetMeetingStateUiOnly, isStart={isStart}");
            if (isMeeting == isStart)
            {
                Debug.Log($"{TAG}, SetMeetingStateUiOnly same state, ignore it");
                return;
            }

            isMeeting = isStart;
            if (isStart)
            {
                startMeetingUserId = userId;
                startMeetingUserName = userName;
                startMeetingTime = timestamp;
                isMeetingSingleLanguage = isSingleLanguage;
            }
            else
            {
                // After a single-language meeting, the saved speaking language is re-applied to
                // the SDK one second later by DelaySetSourceLanguageAfterSingleLangMeeting.
                if (isMeetingSingleLanguage) // set sdk correct speaking language
                {
                    StopCoroutineSafe(ref setSourceLanguageEnumerator);
                    setSourceLanguageEnumerator = DelaySetSourceLanguageAfterSingleLangMeeting();
                    StartCoroutine(setSourceLanguageEnumerator);
                }

                startMeetingUserId = "";
                startMeetingUserName = "";
                startMeetingTime = 0;
                isMeetingSingleLanguage = false;

                StopReportMeetingAIUsage();
            }

            // These locals shadow the isJoinRoom field and describe only the trigger source of
            // this update.
            bool isJoinRoom = triggerSource == SetMeetingStateUiSource.JOIN_ROOM;
            bool isLeaveRoom = triggerSource == SetMeetingStateUiSource.LEAVE_ROOM;
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(isJoinRoom, isLeaveRoom));
        }

        /// <summary>
        /// Locally started or stopped meeting. An unchanged state or a missing wrapper returns. A
        /// start before joining is refused, and a closed-state event is published on the next frame
        /// instead.
        /// </summary>
        private void SetMeetingState(bool isStart, List<VfbOwnerInfoBasic> vfbOwners, bool isSingleLanguage = false, string speakingLanguage = "", string outputLanguag = "")
        {
            Debug.Log($"{TAG}, SetMeetingState isStart={isStart}");
            if (isMeeting == isStart)
            {
                Debug.Log($"{TAG}, SetMeetingState same state, ignore it");
                return;
            }

            if (captionAIManagerWrapper == null)
            {
                Debug.LogError($"{TAG}, SetMeetingState captionAIManagerWrapper is null");
                return;
            }

            if (isStart && !isJoinRoom)
            {
                Debug.LogWarning($"{TAG}, SetMeetingState true but no join room, ignore it");
                StartCoroutine(DelayNotifyMeetingState());
                return;
            }

            isMeeting = isStart;
            // Both start and stop send the timezone offset and the email of each vfbOwner to the
            // SDK.
            MeetingConfig meetingConfig = new MeetingConfig();
            meetingConfig.timezoneOffset = CaptionUtils.GetTimezoneOffset();
            meetingConfig.userList = vfbOwners.Select(o => o.email).ToList();
            if (isStart)
            {
                // The report language is derived from the output language string; the speaking
                // language string decides either the meeting language or the saved speaking
                // language.
                CaptionLanguageCode outputLanguageCode = CaptionUtils.ParseCaptionLanguageCode(outputLanguag);
                meetingConfig.reportLanguage = CaptionUtils.LocaleMapping(outputLanguageCode);

                SpeakingLanguageCode speakingLanguageCode = CaptionUtils.ParseSpeakingLanguageCode(speakingLanguage);
                if (isSingleLanguage)
                {
                    // Single-language mode cannot use Automatic, so en_US is substituted; in
                    // multi-language mode the speaking language is only saved as the user's
                    // setting.
                    if (speakingLanguageCode == SpeakingLanguageCode.Automatic)
                    {
                        Debug.LogError($"{TAG}, SetMeetingState, single language mode not support auto, use en_US instead");
                        speakingLanguageCode = SpeakingLanguageCode.en_US;
                    }
                    meetingConfig.meetingLanguage = CaptionUtils.LocaleMapping(speakingLanguageCode);
                }
                else
                {
                    CaptionUtils.SaveSpeakingLanguage(speakingLanguageCode);
                }

                captionAIManagerWrapper.StartMeeting(meetingConfig);

                // The local user is recorded as the starter with the current timestamp, and these
                // values are published to the room properties below.
                startMeetingUserId = myUid;
                startMeetingUserName = myName;
                startMeetingTime = TimeUtility.GetCurTimeStamp();
                isMeetingSingleLanguage = isSingleLanguage;

                StartReportMeetingAIUsage();
            }
            else
            {
                if (isMeetingSingleLanguage) // set sdk correct speaking language
                {
                    StopCoroutineSafe(ref setSourceLanguageEnumerator);
                    setSourceLanguageEnumerator = DelaySetSourceLanguageAfterSingleLangMeeting();
                    StartCoroutine(setSourceLanguageEnumerator);
                }

                captionAIManagerWrapper.StopMeeting(meetingConfig);
                startMeetingUserId = "";
                startMeetingUserName = "";
                startMeetingTime = 0;
                isMeetingSingleLanguage = false;

                StopReportMeetingAIUsage();
            }

            // Publishes the record, now filled or cleared, so other players mirror it through
            // TranscribeStateUpdateEvent; the local event carries false for both join and leave.
            SetRoomPropertiesForMeetingState();

            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(false, false));
        }

        /// <summary>
        /// Writes the same four keys that JoinRoom reads back; a stopped meeting writes empty
        /// strings and 0, which SetMeetingStateUiOnly treats as no meeting.
        /// </summary>
        private void SetRoomPropertiesForMeetingState()
        {
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError($"{TAG}, SetRoomPropertiesForMeetingState, VRMeetingMultiplayerManager is null");
                return;
            }

            Debug.Log($"{TAG}, SetRoomPropertiesForMeetingState, SetRoomProperties");
            Dictionary<string, object> roomProperties = new Dictionary<string, object>
            {
                { "StartTranscribeUserId", startMeetingUserId },
                { "StartTranscribeUserName", startMeetingUserName },
                { "StartTranscribeTimestamp", startMeetingTime },
                { "IsMeetingSingleLanguage", isMeetingSingleLanguage },
            };
            VRMeetingMultiplayerManager.instance.SetRoomProperties(roomProperties);
        }

        /// <summary>
        /// Passes the meeting's single-language flag to the reporter each time reporting starts, so
        /// the field must be set before this call.
        /// </summary>
        private void StartReportMeetingAIUsage()
        {
            if (captionMeetingAIUsageReporter == null)
            {
                captionMeetingAIUsageReporter = gameObject.AddComponent<CaptionMeetingAIUsageReporter>();
            }
            else
            {
                captionMeetingAIUsageReporter.enabled = true;
            }
            captionMeetingAIUsageReporter.SetSingleLanguageMode(isMeetingSingleLanguage);
        }

        private void StopReportMeetingAIUsage()
        {
            if (captionMeetingAIUsageReporter != null)
            {
                captionMeetingAIUsageReporter.enabled = false;
            }
        }
        #endregion

        #region VFB Switch
        /// <summary>
        /// Without the manager or an org id, no query is made and the switches keep their previous
        /// values.
        /// </summary>
        public void UpdateSwitchFromServer()
        {
            VRMeetingVFBOMCManager vRMeetingVFBOMCManager = ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (vRMeetingVFBOMCManager == null)
            {
                Debug.LogError($"{TAG}, UpdateSwitchFromServer, VRMeetingVFBOMCManager is null");
                return;
            }

            string orgId = CaptionUtils.GetOrgId();
            if (string.IsNullOrWhiteSpace(orgId))
            {
                Debug.Log($"{TAG}, UpdateSwitchFromServer, orgId IsNullOrWhiteSpace");
                return;
            }
            vRMeetingVFBOMCManager.QueryAIUsages(orgId, 0, 0, OnQueryAIUsageSuccess, OnQueryAIUsageError);
        }

        /// <summary>
        /// A length other than 3 only logs a warning; every entry is still processed, and unknown
        /// types are ignored.
        /// </summary>
        private void OnQueryAIUsageSuccess(QueryAIUsageResponse[] queryAIUsageResponses)
        {
            if (queryAIUsageResponses == null)
            {
                Debug.LogError($"{TAG}, UpdateSwitchFromServer QueryAIUsages, queryAIUsageResponses is null");
                return;
            }

            // update state from server
            if (queryAIUsageResponses.Length != 3)
            {
                Debug.LogWarning($"{TAG}, UpdateSwitchFromServer QueryAIUsages, Unexpected queryAIUsageResponses Length={queryAIUsageResponses.Length}");
            }
            foreach (QueryAIUsageResponse queryAIUsageResponse in queryAIUsageResponses)
            {
                Debug.Log($"{TAG}, UpdateSwitchFromServer QueryAIUsages, type={queryAIUsageResponse.type}, switch={queryAIUsageResponse.@switch}");
                switch (queryAIUsageResponse.type)
                {
                    case 0: // caption
                        SetCaptionSwitchState((int)queryAIUsageResponse.@switch);
                        break;
                    case 1: // meeting
                        SetMeetingSwitchState((int)queryAIUsageResponse.@switch);
                        break;
                    default:
                        Debug.Log($"{TAG}, UpdateSwitchFromServer QueryAIUsages, ignore unhandled type={queryAIUsageResponse.type}");
                        break;
                }
            }
        }

        private void OnQueryAIUsageError(ErrorResponse err)
        {
            // use state from previous query
            Debug.LogWarning($"{TAG}, UpdateSwitchFromServer QueryAIUsages, errorCode=" + err.Code);
        }

        /// <summary>
        /// Values other than 0 and 1 are logged and leave the switch unchanged.
        /// </summary>
        private void SetCaptionSwitchState(int state)
        {
            Debug.Log($"{TAG}, SetCaptionSwitchState, state={state}");
            switch (state)
            {
                case 0: // off
                    isCaptionSwtichOn = false;
                    UpdateCaptionAvailableState();
                    break;
                case 1: // on
                    isCaptionSwtichOn = true;
                    UpdateCaptionAvailableState();
                    break;
                default:
                    Debug.LogError($"{TAG}, SetCaptionSwitchState, unhandled state");
                    break;
            }
        }

        private void SetMeetingSwitchState(int state)
        {
            Debug.Log($"{TAG}, SetMeetingSwitchState, state={state}");
            switch (state)
            {
                case 0: // off
                    isMeetingSwtichOn = false;
                    UpdateMeetingAvailableState();
                    break;
                case 1: // on
                    isMeetingSwtichOn = true;
                    UpdateMeetingAvailableState();
                    break;
                default:
                    Debug.LogError($"{TAG}, SetMeetingSwitchState, unhandled state");
                    break;
            }
        }

        /// <summary>
        /// Availability follows the switch directly. On a change it publishes an event, recomputes
        /// the init decision and republishes the player info.
        /// </summary>
        private void UpdateCaptionAvailableState()
        {
            bool newIsCaptionAvailable = isCaptionSwtichOn;
            if (newIsCaptionAvailable == isCaptionAvailable)
            {
                return;
            }

            isCaptionAvailable = newIsCaptionAvailable;
            Debug.Log($"{TAG}, UpdateCaptionAvailableState, new isCaptionAvailable={newIsCaptionAvailable}");
            EventBus.TriggerEvent(new CaptionAvailableStateUpdateEvent());
            UpdateShouldInitCaptionAIManagerWrapperState();
            UpdateSelfPlayerInfo();
        }

        /// <summary>
        /// The meeting is available only when the switch is on and Version.IsChinaSku is false; for
        /// example, the switch on with IsChinaSku true gives false.
        /// </summary>
        private void UpdateMeetingAvailableState()
        {
            bool newIsMeetingAvailable = !Version.IsChinaSku && isMeetingSwtichOn;
            if (newIsMeetingAvailable == isMeetingAvailable)
            {
                return;
            }

            isMeetingAvailable = newIsMeetingAvailable;
            Debug.Log($"{TAG}, UpdateMeetingAvailableState, new isMeetingAvailable={newIsMeetingAvailable}");
            EventBus.TriggerEvent(new MeetingAvailableStateUpdateEvent());
            UpdateShouldInitCaptionAIManagerWrapperState();
            UpdateSelfPlayerInfo();
        }
        #endregion

        /// <summary>
        /// The wrapper is wanted only after InitByViverse and when captions or meetings are
        /// available locally or for another user. For example, with local availability false and
        /// another user available the result is true and Init runs; when all are false it
        /// deinitialises.
        /// </summary>
        private void UpdateShouldInitCaptionAIManagerWrapperState()
        {
            bool newShouldInitCaptionAIManagerWrapper = isInitByViverse && (isCaptionAvailable || isMeetingAvailable || CaptionUtils.IsAnyOtherUserCaptionOrMeetingAvailable());
            if (newShouldInitCaptionAIManagerWrapper == shouldInitCaptionAIManagerWrapper)
            {
                return;
            }

            shouldInitCaptionAIManagerWrapper = newShouldInitCaptionAIManagerWrapper;
            Debug.Log($"{TAG}, UpdateShouldInitCaptionAIManagerWrapperState, new shouldInitCaptionAIManagerWrapper={newShouldInitCaptionAIManagerWrapper}");
            if (newShouldInitCaptionAIManagerWrapper)
            {
                InitCaptionAIManagerWrapper();
            }
            else
            {
                DeinitCaptionAIManagerWrapper();
            }
        }

        /// <summary>
        /// Audio is forwarded only while joined, unmuted and not in an AI assistant session or
        /// private talk. When forwarding stops, one zero buffer may be sent, though SendEmptyAudio
        /// skips the write when the cause is mute or leaving and only clears the flag.
        /// </summary>
        private void UpdateWriteAudioState()
        {
            bool newShouldWriteAudio = isJoinRoom && !isMute && !isAIAssistantStarted && !isPrivateTalkStarted;
            if (shouldWriteAudio == newShouldWriteAudio)
            {
                return;
            }
            shouldWriteAudio = newShouldWriteAudio;
            Debug.Log($"{TAG}, UpdateWriteAudioState, new shouldWriteAudio={shouldWriteAudio}");

            if (!shouldWriteAudio)
            {
                SendEmptyAudio();
            }
        }

        /// <summary>
        /// Runs one frame later; if the UI is still closed, it publishes LiveCaptionUiClosedEvent.
        /// </summary>
        private IEnumerator DelayNotifyCaptionUiClose()
        {
            yield return null;

            if (IsCaptionUiOpened())
            {
                yield break;
            }

            EventBus.TriggerEvent(new LiveCaptionUiClosedEvent());
        }

        /// <summary>
        /// One frame later, it publishes a meeting-state event so that listeners re-read the
        /// unchanged state after a refused start.
        /// </summary>
        private IEnumerator DelayNotifyMeetingState()
        {
            yield return null;
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(false, false));
        }

        private IEnumerator AutoCloseCaption()
        {
            Debug.Log($"{TAG}, AutoCloseCaption, start countdown");
            yield return new WaitForSeconds(MAX_CAPTION_TIME);
            Debug.Log($"{TAG}, AutoCloseCaption, times up, stop caption ui");
            StartCaptionUI(false);
            ShowCaptionTurnOffNotification();
        }

        /// <summary>
        /// After one second, it re-applies the saved speaking language unless the room was left or
        /// another single-language meeting has started in the meantime.
        /// </summary>
        private IEnumerator DelaySetSourceLanguageAfterSingleLangMeeting()
        {
            yield return new WaitForSeconds(1);
            if (captionAIManagerWrapper == null || !isJoinRoom)
            {
                setSourceLanguageEnumerator = null;
                yield break;
            }
            if (isMeeting && isMeetingSingleLanguage)
            {
                setSourceLanguageEnumerator = null;
                yield break;
            }

            Debug.Log($"{TAG}, DelaySetSourceLanguageAfterSingleLangMeeting");
            captionAIManagerWrapper.SetSourceLanguage(CaptionUtils.GetSpeakingLanguageCode());
        }
        #region From VoiceProcessor
        /// <summary>
        /// Both overloads drop audio while the gate is closed, before any conversion cost, and
        /// convert the samples to bytes through CaptionUtils.
        /// </summary>
        public void WriteAudioFromVoiceProcessor(float[] buf)
        {
            if (!shouldWriteAudio)
            {
                return;
            }
            byte[] dataBuffer = CaptionUtils.ConvertToBytes(buf);
            WriteAudioData(dataBuffer);
        }

        public void WriteAudioFromVoiceProcessor(short[] buf)
        {
            if (!shouldWriteAudio)
            {
                return;
            }
            byte[] dataBuffer = CaptionUtils.ConvertToBytes(buf);
            WriteAudioData(dataBuffer);
        }

        /// <summary>
        /// Each real write stamps the time and arms shouldWriteEmpty, so FixedUpdate sends one zero
        /// buffer after a gap.
        /// </summary>
        private void WriteAudioData(byte[] dataBuffer)
        {
            if (!shouldWriteAudio || dataBuffer == null)
            {
                return;
            }

            captionAIManagerWrapper?.WriteAudioData(dataBuffer);
            lastWriteAudioTime = DateTime.Now;
            shouldWriteEmpty = true;
        }

        /// <summary>
        /// Writes the zero buffer only while joined and unmuted; the flag is cleared either way, so
        /// at most one zero buffer follows each stretch of audio.
        /// </summary>
        private void SendEmptyAudio()
        {
            if (shouldWriteEmpty && isJoinRoom && !isMute)
            {
                Debug.Log($"{TAG}, SendEmptyAudio");
                captionAIManagerWrapper?.WriteAudioData(EMPTY_BYTES);
            }
            shouldWriteEmpty = false;
        }

        /// <summary>
        /// Polled each physics step. Once more than 0.1 seconds pass since the last real write, one
        /// zero buffer is sent and the flag clears until audio resumes.
        /// </summary>
        private void FixedUpdate()
        {
            if (shouldWriteEmpty)
            {
                double secondPassed = (DateTime.Now - lastWriteAudioTime).TotalSeconds;
                if (secondPassed > WRITE_AUDIO_EMPTY_TIME)
                {
                    SendEmptyAudio();
                }
            }
        }
        #endregion

        #region util
        /// <summary>
        /// Accepts a null handle and nulls the reference after stopping, so the caller's field no
        /// longer points at the stopped coroutine.
        /// </summary>
        private void StopCoroutineSafe(ref IEnumerator enumerator)
        {
            if (enumerator != null)
            {
                StopCoroutine(enumerator);
                enumerator = null;
            }
        }
        #endregion
    }
}
