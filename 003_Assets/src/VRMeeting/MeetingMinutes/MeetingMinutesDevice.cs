/*
 * Records meeting audio on demand and uploads detected stretches of speech to a web service, while
 * keeping a local copy of the room's recording status and a countdown of its remaining time. Start
 * and stop requests from the debug GUI go to the status web service. Its reply updates statusData,
 * notifies other participants through the multiplayer manager, and raises
 * MeetingMinutesStartToRecordEvent or MeetingMinutesStopToRecordEvent, whose handlers start or
 * stop a capture coroutine. That coroutine pulls audio chunks from an
 * AudioResourceStreamingService and groups them into utterances with a two-threshold voice check
 * and a silence timeout. It then combines, saves, uploads and deletes each utterance. On enable
 * the component fetches the room status and joins a recording already in progress; a per-second
 * countdown raises a stop request when the time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRPrototype.VoiceRecognition;
using VRPrototype.VoiceRecognition.Utilities;
using VRMeeting.Data;
using VRMeeting.Events.MeetingMinutes;
using CommonComponent;
using System.Globalization;
using System;
using VRMeeting.Events;
using VRMeeting.Multiplayer;


namespace VRMeeting.MeetingMinutes
{
   
    /// <summary>
    /// MonoBehaviour that owns its own AudioResourceStreamingService component on the same
    /// GameObject and drives it from Unity lifecycle callbacks, EventBus events and web service
    /// responses.
    /// </summary>
    public class MeetingMinutesDevice : MonoBehaviour
    {
        /// <summary>
        /// Created with AddComponent by OnHandlerAwake or Setup when still null, and destroyed in
        /// OnHandlerDestroy; the capture coroutine and every stop path call into it, so it must
        /// exist before recording starts.
        /// </summary>
        private AudioResourceStreamingService streamingQueueServices;
        /// <summary>
        /// Clips belonging to the utterance currently being captured; ProcessingEx combines them
        /// into one clip and the list is cleared after each call.
        /// </summary>
        private List<AudioClip> audioChunks = new List<AudioClip>();
        // Audio wave threshold to indicate the start of speaking
        private float startSpeakingThreshold = 0.015f;
        // Audio wave threshold to indicate the end of speaking
        private float endSpeakingThreshold = 0.005f;
        // Sample window used to check whether someone is speaking
        private int speakingTimeoutSampleWindow = 256;
        // Second, in second. Should be a buffer to ensure the end of speaking
        private float speakingTimeOutThreshold = 0.8f;
        /// <summary>
        /// Local capture flag, separate from statusData.isRecording, which is the room status
        /// reported by the server. The capture loop runs while this is true, and StopStreaming
        /// clears it.
        /// </summary>
        private bool isRecording = false;

        /// <summary>
        /// Primary language sent with each upload; keeps this default until an
        /// AnnotationReturnsLangCodeInStrEvent replaces it together with the two alternates.
        /// </summary>
        private string langCode = "en-US";

        private string altLangCode1 = "";

        private string altLangCode2 = "";

        /// <summary>
        /// Text shown in the debug GUI field, read as a whole number of minutes when the start
        /// button is pressed.
        /// </summary>
        private string timeInMinStr = "30";

        /// <summary>
        /// Last room status parsed from a web service reply; null until the first successful reply.
        /// CountDownRemainingTimeCoroutine decrements its remainingTime locally between server
        /// refreshes.
        /// </summary>
        private MeetingMinuteRoomStatusModelDb statusData = null;
        /// <summary>
        /// Handle of the running countdown. Every place that starts a countdown first stops the
        /// previous one, so at most one runs at a time.
        /// </summary>
        private Coroutine countDownRemainingTimeCoroutine = null;

        /// <summary>
        /// Unix epoch in UTC, used by GetTimeStampInMiliSec to build file names.
        /// </summary>
        readonly DateTime timeOf1970 = new DateTime(1970, 1, 1,/*hrs*/0,/*min*/0,/*sec*/0, DateTimeKind.Utc);



        #region Unity event functions

        /// <summary>
        /// Creates the streaming service before OnEnable calls Setup on it.
        /// </summary>
        private void Awake()
        {
            Debug.Log("[MeetingMinutesDevice][Awake][Enter]");
            OnHandlerAwake();
            Debug.Log("[MeetingMinutesDevice][Awake][Leave]");
        }

        /// <summary>
        /// Stops any capture and removes the streaming service component this object added.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[MeetingMinutesDevice][OnDestroy][Enter]");
            OnHandlerDestroy();
            Debug.Log("[MeetingMinutesDevice][OnDestroy][Leave]");
        }

        /// <summary>
        /// Order matters here: listeners are registered before the status request is sent, so
        /// events raised from its reply reach this object; Setup then binds the microphone source
        /// to the streaming service created in Awake.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[MeetingMinutesDevice][OnEnable][Enter]");

            EventBus.StartListeningEvent<MeetingMinutesUiRequestStartRecordingEvent>(OnMeetingMinutesUiRequestStartRecordingEvent);
            EventBus.StartListeningEvent<MeetingMinutesUiRequestStopRecordingEvent>(OnMeetingMinutesUiRequestStopRecordingEvent);
            EventBus.StartListeningEvent<MeetingMinutesStartToRecordEvent>(OnMeetingMinutesStartToRecordEvent);
            EventBus.StartListeningEvent<MeetingMinutesStopToRecordEvent>(OnMeetingMinutesStopToRecordEvent);
            EventBus.StartListeningEvent<AnnotationReturnsLangCodeInStrEvent>(OnAnnotationReturnsLangCodeEvent);
            EventBus.StartListeningEvent<MeetingMinutesBeRequestToStartRecordingEvent>(OnMeetingMinutesBeRequestToStartRecordingEvent);
            EventBus.StartListeningEvent<MeetingMinutesBeRequestToStopRecordingEvent>(OnMeetingMinutesBeRequestToStopRecordingEvent);
            EventBus.StartListeningEvent<MeetingMinutesQueryRecordingStatusEvent>(OnMeetingMinutesQueryRecordingStatusEvent);

            // Initial status query. If the room is already recording with time left,
            // OnGetMeetingMinutesStatusRequestComplete starts the countdown and raises
            // MeetingMinutesBeRequestToStartRecordingEvent so this client starts capturing too.
            GetMeetingMinutesStatusData lGsmsData = new GetMeetingMinutesStatusData();
            lGsmsData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            lGsmsData.version = Version.GetFullVersion();

            VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
            lVmwsHelper.GetMeetingMinutesStatusRequest(lGsmsData, OnGetMeetingMinutesStatusRequestComplete, OnGetMeetingMinutesStatusRequestError);

            // Binds a microphone resource labelled "MeetingMinute" using the resource's default
            // sample step (the one-argument Setup overload).
            Setup(new MicResource("MeetingMinute"));

            DebugGUIMenuManager.RegisterGUIMenuFunc("MeetingMinute", OnGUIUpdate);

            Debug.Log("[MeetingMinutesDevice][OnEnable][Leave]");
        }

        /// <summary>
        /// Unregisters the same eight listeners registered in OnEnable, plus the debug GUI entry.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[MeetingMinutesDevice][OnDisable][Enter]");
            EventBus.StopListeningEvent<MeetingMinutesUiRequestStartRecordingEvent>(OnMeetingMinutesUiRequestStartRecordingEvent);
            EventBus.StopListeningEvent<MeetingMinutesUiRequestStopRecordingEvent>(OnMeetingMinutesUiRequestStopRecordingEvent);
            EventBus.StopListeningEvent<MeetingMinutesStartToRecordEvent>(OnMeetingMinutesStartToRecordEvent);
            EventBus.StopListeningEvent<MeetingMinutesStopToRecordEvent>(OnMeetingMinutesStopToRecordEvent);
            EventBus.StopListeningEvent<AnnotationReturnsLangCodeInStrEvent>(OnAnnotationReturnsLangCodeEvent);
            EventBus.StopListeningEvent<MeetingMinutesBeRequestToStartRecordingEvent>(OnMeetingMinutesBeRequestToStartRecordingEvent);
            EventBus.StopListeningEvent<MeetingMinutesBeRequestToStopRecordingEvent>(OnMeetingMinutesBeRequestToStopRecordingEvent);
            EventBus.StopListeningEvent<MeetingMinutesQueryRecordingStatusEvent>(OnMeetingMinutesQueryRecordingStatusEvent);

            DebugGUIMenuManager.UnregisterGUIMenuFunc("MeetingMinute");
            Debug.Log("[MeetingMinutesDevice][OnDisable][Leave]");
        }

        /// <summary>
        /// Debug GUI drawn under the "MeetingMinute" menu. It shows a minutes field and start
        /// button while the room is not recording, otherwise a remaining-time label and stop
        /// button; null statusData counts as not recording.
        /// </summary>
        private void OnGUIUpdate()
        {
            // If not, check display UI
            if (statusData == null || !statusData.isRecording)
            {
                // Edits the minutes text each GUI pass; the value survives between frames in
                // timeInMinStr.
                timeInMinStr = GUILayout.TextField(timeInMinStr);
                // UI is able to trigger recording only when device was not recording
                // When it comes to recording by any device, device status data must be set to true by Annotation then invoke OnSetMeetingMinutesStatusRequestComplete() function,
                // OnSetMeetingMinutesStatusRequestComplete() function should trigger the event : MeetingMinutesStartToRecordEvent, then the device should start recording in OnMeetingMinutesStartToRecordEvent().
                if (GUILayout.Button("StartMeetingMinute"))
                {
                    int lTimeInMin;
                    // Non-numeric input is ignored: the click does nothing except return early.
                    if (int.TryParse(timeInMinStr, out lTimeInMin))
                    {
                        // The event carries seconds, so "30" minutes becomes a timeSpan of 1800.
                        EventBus.TriggerEvent(new MeetingMinutesUiRequestStartRecordingEvent(lTimeInMin * 60));
                    }
                    // Leaves the GUI callback right after a click, so nothing else is drawn on
                    // that pass.
                    return;
                }
            }
            else
            {
                // This should be the only UI behavior in meeting room
                // If room starts recording, finally it should be stop by clicking UI or by getting resposne from OnMeetingMinutesBeRequestToStopRecordingEvent()

                long lMin = statusData.remainingTime / 60;
                // Splits remainingTime (seconds) into minutes and seconds. For example, 125 gives
                // lMin 2 and lSec 5, shown as "02:05".
                long lSec = statusData.remainingTime - (60 * lMin);

                GUILayout.Label("RemainingTime " + string.Format("{0:00}", lMin) + ":" + string.Format("{0:00}", lSec));

                if (GUILayout.Button("StopMeetingMinute"))
                {
                    EventBus.TriggerEvent(new MeetingMinutesUiRequestStopRecordingEvent());
                }
            }

        }

        #endregion

        #region Save, Send audio functions
        /// <summary>
        /// Writes the clip through SavWav.Save into Application.persistentDataPath, using the
        /// current Unix time in milliseconds as the file name (for example "&lt;ms&gt;.wav"), and
        /// returns the full path for upload and later deletion.
        /// </summary>
        private string SaveAudioClipToLocal(AudioClip inClip)
        {
            Debug.Log("[MeetingMinutesDevice][SaveAudioClipToLocal][Enter]");

            string lTimeStampStr = GetTimeStampInMiliSec().ToString();

            string lLocalFileName = lTimeStampStr + ".wav";
            string lLocalFilePath = Application.persistentDataPath + "\\" + lLocalFileName;
            Debug.Log("[MeetingMinutesDevice][SaveAudioClipToLocal] file path : " + lLocalFilePath);

            SavWav.Save(lLocalFilePath, inClip);

            Debug.Log("[MeetingMinutesDevice][SaveAudioClipToLocal][Leave]");

            return lLocalFilePath;
        }

        /// <summary>
        /// Reads the whole file into memory and posts it with the session token, language codes,
        /// user name and a per-user subfolder. The upload callbacks only log, so a failed upload is
        /// not retried.
        /// </summary>
        private void SendAudioFileToServer(string inFilePath, string inLangCode, string inAltLangCode1, string inAltLangCode2)
        {
            Debug.Log("[MeetingMinutesDevice][SendAudioFileToServer][Enter] inFilePath : " + inFilePath + ", inLangCode : " + inLangCode);

            string lTelleMexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            if (System.IO.File.Exists(inFilePath))
            {
                // The bytes are read here, before ProcessingEx deletes the file right after this
                // method returns.
                byte[] lData = System.IO.File.ReadAllBytes(inFilePath);

                // Send file to server
                if (lData != null)
                {
                    MeetingMinutesAudioWithTokenData lMmAudioWithTokenData = new MeetingMinutesAudioWithTokenData();
                    lMmAudioWithTokenData.AtlLangCode1 = inAltLangCode1;
                    lMmAudioWithTokenData.AtlLangCode2 = inAltLangCode2;
                    lMmAudioWithTokenData.Filename = System.IO.Path.GetFileName(inFilePath);
                    lMmAudioWithTokenData.FileToUpload = lData;
                    lMmAudioWithTokenData.Folder = "MeetingMinutes";
                    lMmAudioWithTokenData.LanguageCode = inLangCode;
                    lMmAudioWithTokenData.Token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    // Uploads are grouped under the fixed "MeetingMinutes" folder and a subfolder
                    // named by the current user's profile id.
                    lMmAudioWithTokenData.UnderFolder = lTelleMexId;
                    lMmAudioWithTokenData.UserName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                    lMmAudioWithTokenData.version = Version.GetFullVersion();

                    VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
                    lVmwsHelper.UploadAudioRecordingRequest(lMmAudioWithTokenData, OnUploadAudioRecordingWithWithTokenRequestComplete, OnUploadAudioRecordingWithWithTokenRequestError);
                }
                else
                {
                    Debug.LogError("[MeetingMinutesDevice][SendAudioFileToServer] Convert file to binary failed");
                }
            }
            else
            {
                Debug.LogError("[MeetingMinutesDevice][SendAudioFileToServer] Unable to find file : " + inFilePath);
            }
            Debug.Log("[MeetingMinutesDevice][SendAudioFileToServer][Leave]");
        }

        /// <summary>
        /// Upload success handler; it only logs the server reply.
        /// </summary>
        private void OnUploadAudioRecordingWithWithTokenRequestComplete(String inStr)
        {
            Debug.Log("[MeetingMinutesDevice][OnUploadAudioRecordingWithWithTokenRequestComplete] inStr : " + inStr);
        }

        /// <summary>
        /// Upload failure handler; it only logs, and the local file is still deleted by
        /// ProcessingEx.
        /// </summary>
        private void OnUploadAudioRecordingWithWithTokenRequestError(String inStr)
        {
            Debug.Log("[MeetingMinutesDevice][OnUploadAudioRecordingWithWithTokenRequestError] inStr : " + inStr);
        }
        #endregion

        #region Events functions
        /// <summary>
        /// Does not start capture itself. It asks the server to set the room status to recording
        /// for inEvent.timeSpan seconds. Capture begins only when
        /// OnSetMeetingMinutesStatusRequestComplete sees isRecording in the reply and raises
        /// MeetingMinutesStartToRecordEvent.
        /// </summary>
        private void OnMeetingMinutesUiRequestStartRecordingEvent(MeetingMinutesUiRequestStartRecordingEvent inEvent)
        {
            // Call service to update the status as RECORDING, then the response will trigger the event : MeetingMinutesStartToRecordEvent here
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesUiRequestStartRecordingEvent]");
            SetMeetingMinutesStatusData lSetMeetingMinutesStatusData = new SetMeetingMinutesStatusData();
            lSetMeetingMinutesStatusData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            lSetMeetingMinutesStatusData.version = Version.GetFullVersion();
            lSetMeetingMinutesStatusData.start = true;
            lSetMeetingMinutesStatusData.timeSpan = inEvent.timeSpan;

            VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
            lVmwsHelper.SetMeetingMinutesStatusRequest(lSetMeetingMinutesStatusData, OnSetMeetingMinutesStatusRequestComplete, OnSetMeetingMinutesStatusRequestError);
        }

        /// <summary>
        /// Sends start = false and no timeSpan; the reply goes through the same completion handler
        /// as a start request, which then raises the stop event.
        /// </summary>
        private void OnMeetingMinutesUiRequestStopRecordingEvent(MeetingMinutesUiRequestStopRecordingEvent inEvent)
        {
            // Call service to update the status as !RECORDING, then the response should trigger the event : MeetingMinutesStopToRecordEvent here
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesUiRequestStopRecordingEvent]");
            SetMeetingMinutesStatusData lSetMeetingMinutesStatusData = new SetMeetingMinutesStatusData();
            lSetMeetingMinutesStatusData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            lSetMeetingMinutesStatusData.version = Version.GetFullVersion();
            lSetMeetingMinutesStatusData.start = false;

            VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
            lVmwsHelper.SetMeetingMinutesStatusRequest(lSetMeetingMinutesStatusData, OnSetMeetingMinutesStatusRequestComplete, OnSetMeetingMinutesStatusRequestError);
        }

        /// <summary>
        /// Common entry point for starting capture, whether the start came from this client's
        /// request or from the room status. No result callback is passed, and a second start while
        /// capturing is skipped by StartRecordingMeetingMinuteAudio.
        /// </summary>
        private void OnMeetingMinutesStartToRecordEvent(MeetingMinutesStartToRecordEvent inEvent)
        {
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesStartToRecordEvent]");

            StartRecordingMeetingMinuteAudio(null);
        }

        /// <summary>
        /// Clears isRecording so the capture loop ends, and stops the streaming service. The
        /// coroutine then flushes any buffered utterance once it next runs.
        /// </summary>
        private void OnMeetingMinutesStopToRecordEvent(MeetingMinutesStopToRecordEvent inEvent)
        {
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesStopToRecordEvent]");
            StopStreaming();
            streamingQueueServices.StopStreaming();
        }

        /// <summary>
        /// Stores the codes used by the next upload; ProcessingEx asks for them before each upload
        /// by raising MeetingMinutesRetrieveAnnotationLangCodeEvent.
        /// </summary>
        private void OnAnnotationReturnsLangCodeEvent(AnnotationReturnsLangCodeInStrEvent inEvent)
        {
            langCode = inEvent.LangCode;
            altLangCode1 = inEvent.AltLangCode1;
            altLangCode2 = inEvent.AltLangCode2;
            Debug.Log("[MeetingMinutesDevice][OnAnnotationReturnsLangCodeEvent] langCode : " + langCode + ", altLangCode1 : " + altLangCode1 + ", altLangCode2 : " + altLangCode2);
        }

        /// <summary>
        /// Raised by OnGetMeetingMinutesStatusRequestComplete when the fetched status shows
        /// recording. It starts local capture, then refreshes statusData.
        /// </summary>
        private void OnMeetingMinutesBeRequestToStartRecordingEvent(MeetingMinutesBeRequestToStartRecordingEvent inEvent)
        {
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesBeRequestToStartRecordingEvent]");

            EventBus.TriggerEvent(new MeetingMinutesStartToRecordEvent());

            // Update UI
            {
                // No need to check whether the UI is visible or not.
                Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesBeRequestToStartRecordingEvent] Self is host, need to update the UI, try to get latest data from server");

                // The refresh uses OnGetMeetingMinutesStatusUpdateDataOnlyComplete rather than
                // OnGetMeetingMinutesStatusRequestComplete. The latter would raise this same event
                // again while the room is recording, repeating the request in a loop.
                GetMeetingMinutesStatusData lGsmsData = new GetMeetingMinutesStatusData();
                lGsmsData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                lGsmsData.version = Version.GetFullVersion();

                VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
                lVmwsHelper.GetMeetingMinutesStatusRequest(lGsmsData, OnGetMeetingMinutesStatusUpdateDataOnlyComplete, OnGetMeetingMinutesStatusRequestError);

            }
        }

        /// <summary>
        /// Raised by CountDownRemainingTimeCoroutine when time runs out. It stops local capture,
        /// then refreshes statusData through the data-only callback, for the same reason as the
        /// start path.
        /// </summary>
        private void OnMeetingMinutesBeRequestToStopRecordingEvent(MeetingMinutesBeRequestToStopRecordingEvent inEvent)
        {
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesBeRequestToStopRecordingEvent]");

            EventBus.TriggerEvent(new MeetingMinutesStopToRecordEvent());

            // Update UI
            {
                // No need to check whether the UI is visible or not.
                Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesBeRequestToStopRecordingEvent] Self is host, need to update the UI, try to get latest data from server");

                GetMeetingMinutesStatusData lGsmsData = new GetMeetingMinutesStatusData();
                lGsmsData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                lGsmsData.version = Version.GetFullVersion();

                VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
                lVmwsHelper.GetMeetingMinutesStatusRequest(lGsmsData, OnGetMeetingMinutesStatusUpdateDataOnlyComplete, OnGetMeetingMinutesStatusRequestError);
            }
        }

        /// <summary>
        /// Replies with the current statusData, which can be null if no status reply has been
        /// parsed yet.
        /// </summary>
        private void OnMeetingMinutesQueryRecordingStatusEvent(MeetingMinutesQueryRecordingStatusEvent inEvent)
        {
            Debug.Log("[MeetingMinutesDevice][OnMeetingMinutesQueryRecordingStatusEvent]");
            EventBus.TriggerEvent(new MeetingMinutesReturnRecordingStatusEvent(statusData));
        }
        #endregion

        #region Streaming audio functions

        /// <summary>
        /// Overridable hook called from Awake; creates the streaming service only if none is
        /// assigned yet.
        /// </summary>
        protected virtual void OnHandlerAwake()
        {
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
        }

        /// <summary>
        /// Stops capture and the streaming service, then destroys the component this object added.
        /// </summary>
        protected virtual void OnHandlerDestroy()
        {
            StopStreaming();
            streamingQueueServices.StopStreaming();
            Destroy(streamingQueueServices);
        }

        /// <summary>
        /// initialize audio voice recognition device, you must call this function after initializing this game object, otherwise the process while not going to start.
        /// </summary>
        /// <param name="audioResource">data resource provider</param>
        /// <remarks>This device will use resource's default sampe step</remarks>
        public bool Setup(IAudioResource audioResource)
        {
            // Lazy creation lets Setup work even when called before Awake has run.
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            return streamingQueueServices.Setup(audioResource);
        }

        /// <summary>
        /// initialize audio voice recognition device, you must call this function after initializing this game object, otherwise the process while not going to start.
        /// </summary>
        /// <param name="audioResource">data resource provider</param>
        /// <param name="sampleStep">audio extraction sample step</param>
        public bool Setup(IAudioResource audioResource, int sampleStep)
        {
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            return streamingQueueServices.Setup(audioResource, sampleStep);
        }

        /// <summary>
        /// Reports the local capture flag, not the room status in statusData.
        /// </summary>
        public bool IsRunning()
        {
            return isRecording;
        }

        // This is the function invoked by room meeting to start MeetingMinuteAudioRecording, captured voice is saved and uploaded to the server
        public bool StartRecordingMeetingMinuteAudio(CallbackDefs.StringDelegate inResultCb)
        {
            // Returns true in both branches. A call while already capturing only logs and does not
            // start a second coroutine.
            Debug.Log("[MeetingMinutesDevice][StartRecordingMeetingMinuteAudio][Enter] isRecording : " + isRecording);
            if (isRecording)
            {
                Debug.LogError("[MeetingMinutesDevice][StartRecordingMeetingMinuteAudio][Leave] is recording already, skip...");
                return true;
            }

            StartStreamingEx(inResultCb);

            Debug.Log("[MeetingMinutesDevice][StartRecordingMeetingMinuteAudio][Leave]");
            return true;
        }

        private void StartStreamingEx(CallbackDefs.StringDelegate inResultCb)
        {
            Debug.Log("[MeetingMinutesDevice][StartStreamingEx]");
            // The flag is set before the coroutine starts because the coroutine's loop condition
            // reads it on its first pass.
            isRecording = true;
            StartCoroutine(StreamingAudioAndWaitForResponseEx(inResultCb));
        }

        private void StopStreaming()
        {
            Debug.Log("[MeetingMinutesDevice][StopStreaming]");
            // Clearing the flag makes the capture coroutine leave its loop at the next check and
            // run its final flush.
            isRecording = false;
            streamingQueueServices.StopStreaming();
        }

        /// <summary>
        /// processing logic for the coroutine
        /// </summary>
        private IEnumerator StreamingAudioAndWaitForResponseEx(CallbackDefs.StringDelegate inResultCb)
        {
            Debug.Log("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx]");
            // Each run starts the streaming service and discards chunks left from a previous run.
            streamingQueueServices.StartStreaming();
            audioChunks.Clear();
            bool isSpeaking = false;
            // Starting the deadline at "now" means the first pass already counts as timed out
            // while not speaking, which only resets isSpeaking.
            float silentTimeout = Time.realtimeSinceStartup;
            float threshold = 0;
            while (isRecording)
            {
                // If the streaming service stops on its own, the coroutine exits here without the
                // final flush below. Chunks still in audioChunks are cleared by the next run.
                if (!streamingQueueServices.IsStreaming())
                {
                    Debug.Log("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx] streaming queue stopped, abort...");
                    StopStreaming();
                    yield break;
                }

                // Hysteresis: speech must pass 0.015 to begin an utterance but only 0.005 to keep
                // it going, so quieter tails of speech are not cut off.
                if (!isSpeaking)
                {
                    threshold = startSpeakingThreshold;
                }
                else
                {
                    threshold = endSpeakingThreshold;
                }

                // Checks the last 256 samples against the chosen threshold. Any detection extends
                // the silence deadline by 0.8 s; for example, voice at 10.0 s keeps the utterance
                // open until 10.8 s.
                if (streamingQueueServices.IsSpeaking(speakingTimeoutSampleWindow, threshold))
                {
                    if (!isSpeaking)
                    {
                        Debug.LogFormat("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx] voice detected, started extracting audios at {0}", Time.realtimeSinceStartup);
                    }
                    isSpeaking = true;
                    silentTimeout = Time.realtimeSinceStartup + speakingTimeOutThreshold;
                }
                // Silence has outlasted the deadline. If an utterance was open, whatever the
                // service still holds is dumped into the list and the utterance is processed.
                if (Time.realtimeSinceStartup > silentTimeout)
                {
                    if (isSpeaking)
                    {
                        Debug.LogFormat("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx] voice go silence, stop extracting audios and dump at {0}", Time.realtimeSinceStartup);
                        AudioClip ac;
                        // ForceDumpAll hands back the audio not yet delivered as chunks, so the
                        // end of the utterance is included.
                        if (streamingQueueServices.ForceDumpAll(out ac))
                        {
                            audioChunks.Add(ac);
                        }
                        if (audioChunks.Count > 0)
                        {
                            ProcessingEx(inResultCb, ref audioChunks);
                            audioChunks.Clear();
                        }
                    }
                    // Resets to the higher start threshold for the next utterance.
                    isSpeaking = false;
                }

                // Chunks are drained without yielding, so all available chunks are handled in one
                // frame. The coroutine yields only when the queue is empty.
                if (streamingQueueServices.IsChunkAvailable())
                {
                    AudioClip ac;
                    streamingQueueServices.GetNextChunk(out ac);
                    float[] data = new float[ac.samples];
                    ac.GetData(data, 0);
                    // Chunks arriving while silent are dropped. If an utterance is still buffered
                    // at that point, it is processed instead.
                    if (isSpeaking)
                    {
                        audioChunks.Add(ac);
                    }
                    else if (audioChunks.Count > 0)
                    {
                        ProcessingEx(inResultCb, ref audioChunks);
                        // this is somewhat redundant because I am concatenating it anyway but clearing it for safety
                        audioChunks.Clear();
                    }
                }
                else
                {
                    // Waits one frame before polling the service again.
                    yield return null;
                }
            }

            // dump anything left if we are breaking early, incomplete audio is better then nothing
            if (isSpeaking)
            {
                // Reached when isRecording was cleared mid-utterance; the partial utterance is
                // still dumped and uploaded.
                AudioClip ac;
                if (streamingQueueServices.ForceDumpAll(out ac))
                {
                    audioChunks.Add(ac);
                }
            }
            if (audioChunks.Count > 0)
            {
                Debug.Log("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx] corutine is going to stopped, there is audio chunks left, processing...");
                ProcessingEx(inResultCb, ref audioChunks);
                audioChunks.Clear();
            }

            Debug.Log("[MeetingMinutesDevice][StreamingAudioAndWaitForResponseEx] coroutine stopped");
            // Stops the service even if a stop path already did so.
            streamingQueueServices.StopStreaming();
        }

        /// <summary>
        /// Handles one utterance: asks for fresh language codes, merges the chunks into one clip,
        /// saves it, uploads it and deletes the file. Empty or null input only logs a warning.
        /// </summary>
        private void ProcessingEx(CallbackDefs.StringDelegate inResultCb, ref List<AudioClip> inAudioChunkList)
        {
            Debug.Log("[MeetingMinutesDevice][ProcessingEx]");

            if (inAudioChunkList == null || inAudioChunkList.Count <= 0)
            {
                Debug.LogWarning("[MeetingMinutesDevice][ProcessingEx] not enough audio to process, abort...");
                return;
            }
            // Raised before the upload reads langCode. Whether the reply arrives in time depends
            // on EventBus delivery; otherwise the previously stored codes are sent.
            EventBus.TriggerEvent(new MeetingMinutesRetrieveAnnotationLangCodeEvent());

            // Merges the chunks in list order into a single clip.
            AudioClip tempAudio = AudioUtil.Combine(inAudioChunkList.ToArray());
            Debug.LogFormat("[MeetingMinutesDevice][ProcessingEx] audioInfo: {0} secs, {1} samples, {2} Hz, {3} channels", tempAudio.length, tempAudio.samples, tempAudio.frequency, tempAudio.channels);

            // Save audio to local
            string lLocalFilePath = SaveAudioClipToLocal(tempAudio);

            // Send audio file to server
            SendAudioFileToServer(lLocalFilePath, langCode, altLangCode1, altLangCode2);

            // Deletes the local copy right after the upload request is issued; the request already
            // holds the file bytes.
            System.IO.File.Delete(lLocalFilePath);

        }

        #endregion

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, truncated to a long. Used as a file name, so
        /// two saves in the same millisecond would share a name.
        /// </summary>
        private long GetTimeStampInMiliSec()
        {
            var lTotalMilli = (long)(DateTime.UtcNow - timeOf1970).TotalMilliseconds;
            return lTotalMilli;
        }

        /// <summary>
        /// Builds "Sync_&lt;type&gt;_&lt;UTC time as dd_MM_yyyy_hh_mm_ss_tt&gt;.&lt;extension&gt;",
        /// formatted with en-US culture so the AM/PM marker is in English.
        /// </summary>
        private string GetUploadName(string type, string extension)
        {
            string currentTime = DateTime.UtcNow.ToString("dd_MM_yyyy_hh_mm_ss_tt", new CultureInfo("en-US"));
            return string.Format("Sync_{0}_{1}.{2}", type, currentTime, extension);
        }

        /// <summary>
        /// Reply to a start or stop status request. It parses the room status, tells other
        /// participants, restarts the countdown and raises the local start or stop event. If the
        /// JSON parses to null, only an error is logged.
        /// </summary>
        private void OnSetMeetingMinutesStatusRequestComplete(String inStr)
        {
            Debug.Log("[MeetingMinutesDevice][OnSetMeetingMinutesStatusRequestComplete]");
            statusData = JsonUtility.FromJson<MeetingMinuteRoomStatusModelDb>(inStr);
            if (statusData != null)
            {
                // The multiplayer message depends only on the parsed status, so it is sent before
                // any local capture starts or stops.
                if (statusData.isRecording)
                {
                    // Send RPC To let other people know record started by me, this has no dependence and does not need to wait for the webservice response
                    VRMeetingMultiplayerManager.instance.SendStartRecordingMeetingMinutesMessage();
                }
                else
                {
                    // Send RPC To let other people know record stopped by me, this has no dependence and does not need to wait for the webservice response
                    VRMeetingMultiplayerManager.instance.SendStopRecordingMeetingMinutesMessage();
                }

                // Try to stop the coroutine which is counting the remaining time
                if (countDownRemainingTimeCoroutine != null)
                {
                    // Replaces any running countdown so the new remainingTime is counted down only
                    // once.
                    StopCoroutine(countDownRemainingTimeCoroutine);
                    countDownRemainingTimeCoroutine = null;
                }

                // Start coroutine to count down the remaining time
                countDownRemainingTimeCoroutine = StartCoroutine(CountDownRemainingTimeCoroutine());

                // Meeting room, trigger event for start to record or stop to record
                if (statusData.isRecording)
                {
                    // Drives local capture through the same event handlers used for status changes
                    // from other sources.
                    EventBus.TriggerEvent(new MeetingMinutesStartToRecordEvent());
                }
                else
                {
                    EventBus.TriggerEvent(new MeetingMinutesStopToRecordEvent());
                }

                Debug.Log("[MeetingMinutesDevice][OnSetMeetingMinutesStatusRequestComplete] isRecording : " + statusData.isRecording);
                // Tells listeners the stored status has changed, after all the work above.
                EventBus.TriggerEvent(new MeetingMinutesUpdateStatusCompleteEvent());
            }
            else
            {
                Debug.LogError("[MeetingMinutesDevice][OnSetMeetingMinutesStatusRequestComplete] MeetingMinuteRoomStatusModelDb is null");
            }
        }

        /// <summary>
        /// On a failed status update, the countdown stops and statusData is left as it was.
        /// </summary>
        private void OnSetMeetingMinutesStatusRequestError(String inStr)
        {
            // Try to stop the coroutine which is counting the remaining time
            if (countDownRemainingTimeCoroutine != null)
            {
                StopCoroutine(countDownRemainingTimeCoroutine);
                countDownRemainingTimeCoroutine = null;
            }

            Debug.LogError("[MeetingMinutesDevice][OnSetMeetingMinutesStatusRequestError] Error : " + inStr);
        }

        /// <summary>
        /// Counts remainingTime down by one each real second, using unscaled time so the game time
        /// scale does not affect it. When it reaches zero while the room is recording, it refreshes
        /// the status and raises a stop request.
        /// </summary>
        private IEnumerator CountDownRemainingTimeCoroutine()
        {
            if (statusData == null)
            {
                yield break;
            }

            float lTimer = 0f;
            // The loop ends if statusData becomes null or its remainingTime reaches zero,
            // including when a new reply replaces statusData with one that has no time left.
            while (statusData != null && statusData.remainingTime > 0)
            {
                lTimer += Time.unscaledDeltaTime;
                if (lTimer >= 1f)
                {
                    statusData.remainingTime -= 1;
                    // The fraction above one second carries over. For example, an accumulated 1.02
                    // s decrements once and keeps 0.02 s toward the next second.
                    lTimer -= 1;

                    Debug.Log("[MeetingMinutesDevice][CountDownRemainingTimeCoroutine] remainingTime : " + statusData.remainingTime);
                }
                yield return null;
            }

            // The handle is cleared here because the coroutine finished by itself, so the stop
            // paths will not try to stop it.
            countDownRemainingTimeCoroutine = null;

            // A status with isRecording false or time still left ends the countdown quietly; only
            // an expired recording triggers the refresh and stop.
            if (statusData != null && statusData.isRecording && statusData.remainingTime <= 0)
            {
                Debug.Log("[MeetingMinutesDevice][CountDownRemainingTimeCoroutine] remaining time is zero, need to update the UI, try to get latest data from server");

                GetMeetingMinutesStatusData lGsmsData = new GetMeetingMinutesStatusData();
                lGsmsData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                lGsmsData.version = Version.GetFullVersion();

                VrMeetingWebServiceHelper lVmwsHelper = new VrMeetingWebServiceHelper();
                // Uses the full completion handler, which starts a new countdown and raises a
                // start request only if the server still reports recording with time left.
                lVmwsHelper.GetMeetingMinutesStatusRequest(lGsmsData, OnGetMeetingMinutesStatusRequestComplete, OnGetMeetingMinutesStatusRequestError);

                // Send event by self, because the recording time is up
                EventBus.TriggerEvent(new MeetingMinutesBeRequestToStopRecordingEvent());
            }
        }

        /// <summary>
        /// Device start up with room, need to check if it is recording, start recording for all users if it is recording
        /// </summary>
        /// <param name="inStr"></param>
        private void OnGetMeetingMinutesStatusRequestComplete(String inStr)
        {
            // Reply to the status query sent from OnEnable and from the countdown's expiry.
            Debug.Log("[MeetingMinutesDevice][OnGetMeetingMinutesStatusRequestComplete]");
            // Check if start recording
            {
                statusData = JsonUtility.FromJson<MeetingMinuteRoomStatusModelDb>(inStr);
                if(statusData != null)
                {
                    // Both conditions are needed; a recording flag with no time left is treated as
                    // not recording.
                    if (statusData.isRecording && statusData.remainingTime > 0)
                    {
                        if (countDownRemainingTimeCoroutine != null)
                        {
                            StopCoroutine(countDownRemainingTimeCoroutine);
                            countDownRemainingTimeCoroutine = null;
                        }
                        countDownRemainingTimeCoroutine = StartCoroutine(CountDownRemainingTimeCoroutine());
                        Debug.Log("[MeetingMinutesDevice][OnGetMeetingMinutesStatusRequestComplete] The room is recording meeting minute, trigger event to start recording");
                        // This client joins the ongoing recording through the same event that
                        // handles a start request from the room.
                        EventBus.TriggerEvent(new MeetingMinutesBeRequestToStartRecordingEvent());
                    }
                    else
                    {
                        // Do nothing
                        Debug.Log("[MeetingMinutesDevice][OnGetMeetingMinutesStatusRequestComplete] The room is NOT recording meeting minute");
                    }
                    // Raised whether or not the room is recording, so listeners refresh in both
                    // cases.
                    EventBus.TriggerEvent(new MeetingMinutesUpdateStatusCompleteEvent());
                }
                else
                {
                    Debug.LogError("[MeetingMinutesDevice][OnGetMeetingMinutesStatusRequestComplete] Uanble to parse data, raw string : " + inStr);
                }
            }
        }

        /// <summary>
        /// Refresh used after a start or stop request was handled. It stores the status, restarts
        /// the countdown and notifies listeners, but raises no start or stop event. A status with
        /// no time left makes the new countdown end at once.
        /// </summary>
        private void OnGetMeetingMinutesStatusUpdateDataOnlyComplete(String inStr)
        {
            Debug.Log("[MeetingMinutesDevice][OnGetMeetingMinutesStatusUpdateDataOnlyComplete]");

            statusData = JsonUtility.FromJson<MeetingMinuteRoomStatusModelDb>(inStr);
            if (statusData != null)
            {
                // Try to stop the coroutine which is counting the remaining time
                if (countDownRemainingTimeCoroutine != null)
                {
                    StopCoroutine(countDownRemainingTimeCoroutine);
                    countDownRemainingTimeCoroutine = null;
                }

                // Start coroutine to count down the remaining time
                countDownRemainingTimeCoroutine = StartCoroutine(CountDownRemainingTimeCoroutine());

                EventBus.TriggerEvent(new MeetingMinutesUpdateStatusCompleteEvent());
            }
            else
            {
                Debug.LogError("[MeetingMinutesDevice][OnGetMeetingMinutesStatusUpdateDataOnlyComplete] Uanble to parse data, raw string : " + inStr);
            }
        }

        /// <summary>
        /// On a failed status fetch, the countdown stops and statusData keeps its last value.
        /// </summary>
        private void OnGetMeetingMinutesStatusRequestError(String inStr)
        {
            // Try to stop the coroutine which is counting the remaining time
            if (countDownRemainingTimeCoroutine != null)
            {
                StopCoroutine(countDownRemainingTimeCoroutine);
                countDownRemainingTimeCoroutine = null;
            }

            Debug.LogError("[MeetingMinutesDevice][OnGetMeetingMinutesStatusRequestError] Error : " + inStr);
        }

    }
}
