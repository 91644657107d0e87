/*
 * Records microphone audio while the local player speaks, sends it as a WAV clip to a
 * chat-completion endpoint, and publishes the recognised question, the answer text and the answer
 * audio on the EventBus. StartConversation repeatedly copies new microphone samples into a queue,
 * but only between the voice-chat started-speaking and stopped-speaking events. Each
 * stopped-speaking event starts a numbered ProcessMessage coroutine, which merges the queue into
 * WAV bytes and posts them along with the running conversation history. In stream mode a
 * MultipartStreamHandler parses the multipart reply, emits the text as soon as its JSON part is
 * complete, and cuts the audio part into clips of at least one second. The first request whose
 * response arrives stops every older request still listed, so only the newest answer plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Bunny83.SimpleJSON;
using CommonComponent;
using BRARIBEX.UnityPlugin.Utility;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting;
using VRMeeting.Events.Assistant;
using VRMeeting.Events.Photon;
using VRMeeting.Events.VoiceChat;
using VRPrototype.VoiceRecognition.Utilities;
using VRAvatar.SimpleJSON;

/// <summary>
/// Implements IAssistantController; the Unity message methods below (Awake, Start, OnEnable and so
/// on) run only if the base type is a MonoBehaviour, which its use of StartCoroutine implies.
/// </summary>
public class InHouseAssistantController : IAssistantController
{
    /***
     * GPT control variable
     */
    private int m_AudioRate = 16000;
    private int m_BufferSeconds = 10;
    /// <summary>
    /// Set in Awake to m_BufferSeconds * m_AudioRate, which is 10 * 16000 = 160000, and used only
    /// to wrap the previous mic position.
    /// </summary>
    private int m_BufferSize;
    
    /// <summary>
    /// Both start at -1 and are set by the first captured clip; any later clip with a different
    /// channel count or frequency is ignored.
    /// </summary>
    private int channels = -1;
    private int frequency = -1;

    /// <summary>
    /// Sample indices into the looping microphone clip; each capture reads the span from
    /// lastMicPosition up to currentMicPosition.
    /// </summary>
    private int lastMicPosition;
    private int currentMicPosition;

    /// <summary>
    /// -1 means no utterance has been reported; otherwise it holds the count passed in by the
    /// stopped-speaking event, which is only logged here.
    /// </summary>
    private int audioDataCount = -1;
    private byte[] audioBinaryData;
    /// <summary>
    /// Created in Start, so StartConversation, SessionConnect or InsertAudioData called before
    /// Start would find it null.
    /// </summary>
    private Queue<float[]> _audioFloatQueue;

    /// <summary>
    /// Capture gate: samples are queued only while this is true, from the started-speaking event to
    /// the stopped-speaking event.
    /// </summary>
    private bool isPrivateStartTalk;

    /// <summary>
    /// Increases by one per utterance and is reset to 0 on disconnect, so ids in listCoroutine are
    /// in ascending order, which StopPreviousCoroutines relies on.
    /// </summary>
    private int coroutineId;
    private List<CoroutineInfo> listCoroutine = new List<CoroutineInfo>();
    /// <summary>
    /// Pairs a request id with its running coroutine so older requests can be stopped by id.
    /// </summary>
    private class CoroutineInfo
    {
        public int Id { get; set; }
        public Coroutine Coroutine { get; set; }

        public CoroutineInfo(int id, Coroutine coroutine)
        {
            Id = id;
            Coroutine = coroutine;
        }
    }
    
    /***
     * Quest log time
     */
    private System.Diagnostics.Stopwatch stopwatch;

    /// <summary>
    /// Per request id: false until the first response has been handled, after which older requests
    /// are no longer stopped again for that id.
    /// </summary>
    private Dictionary<int, bool> getResponseDictionary = new Dictionary<int, bool>();
    
    /// <summary>
    /// One stream handler per request id; entries are canceled and removed by
    /// StopPreviousCoroutines.
    /// </summary>
    private Dictionary<int, MultipartStreamHandler> downloadHandlers = new Dictionary<int, MultipartStreamHandler>();

    /// <summary>
    /// Chooses the streaming endpoint and MultipartStreamHandler when true, and the buffered
    /// endpoint and DownloadHandlerBuffer when false.
    /// </summary>
    private bool isStream = true;
    /// <summary>
    /// Conversation history sent with each request; each answered turn appends a user and an
    /// assistant Message, and stream handlers append to this same list.
    /// </summary>
    private List<object> mHistoryList = new List<object>();

    /***
     * API Setting Value
     */
    private readonly string apiUrl = "https://assistant-api.example/api/ai-npc/v1/chat/completions";
    private readonly string apiStreamUrl = "https://assistant-api.example/api/ai-npc/v2/chat/completions/stream";
    /// <summary>
    /// Reset to an empty string whenever a new capture session starts with isFirstGetAudio.
    /// </summary>
    public static string Prev_Answer { get; set; } = "";
    
    
    
    private bool isInit;

    /// <summary>
    /// Logs on every read, then reports whether Init has been called.
    /// </summary>
    public override bool IsInit
    {
        get
        {
            Debug.Log(string.Format("[{0}][IsInit] isInit: {1}", TAG, isInit));
            return isInit;
        }
    }

    /// <summary>
    /// Must run before any capture, since m_BufferSize is 0 until then.
    /// </summary>
    void Awake()
    {
        m_BufferSize = m_BufferSeconds * m_AudioRate;
    }
    void Start()
    {
        
        _audioFloatQueue = new Queue<float[]>();
    }
    
    /// <summary>
    /// Stops every coroutine on this component, including pending requests.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable so a disabled controller neither captures nor sends.
    /// </summary>
    private void OnEnable()
    {
        EventBus.StartListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
        EventBus.StartListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);

    }
    
    private void OnDisable()
    {
        EventBus.StopListeningEvent<VoiceChatLocalPlayerStartedSpeakingEvent>(OnVoiceChatLocalPlayerStartedSpeakingEvent);
        EventBus.StopListeningEvent<VoiceChatLocalPlayerStoppedSpeakingEvent>(OnVoiceChatLocalPlayerStoppedSpeakingEvent);
    }

    /// <summary>
    /// Opens the capture gate for a new utterance; audio captured earlier stays in the queue until
    /// ProcessMessage or InsertAudioData clears it.
    /// </summary>
    private void OnVoiceChatLocalPlayerStartedSpeakingEvent(VoiceChatLocalPlayerStartedSpeakingEvent iEvent)
    {
        isPrivateStartTalk = true;
        audioDataCount = -1;
    }

    private void OnVoiceChatLocalPlayerStoppedSpeakingEvent(VoiceChatLocalPlayerStoppedSpeakingEvent iEvent)
    {
        Debug.Log("[AssistantController][OnVoiceChatLocalPlayerStoppedSpeakingEvent][Entry]");
        // When no conversation is active the gate stays open and nothing is sent.
        if (AssistantManager.instance.IsStartConversation)
        {
            isPrivateStartTalk = false;
            audioDataCount = iEvent.audioDataCount;
            Debug.Log("[AssistantController][OnVoiceChatLocalPlayerStoppedSpeakingEvent] add coroutine.");
            EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(true));
            // The coroutine is registered under the current id before the id is incremented, so
            // the entry and ProcessMessage use the same number.
            CoroutineInfo newCoroutine = new CoroutineInfo(coroutineId, StartCoroutine(ProcessMessage(coroutineId)));
            listCoroutine.Add(newCoroutine);
            
            // Increment the coroutine ID for the next coroutine
            coroutineId++;
        }
    }

    internal override void Init()
    {
        isInit = true;
    }
    
    /// <summary>
    /// Called with the current microphone write position; each call captures only the samples
    /// written since the previous call.
    /// </summary>
    internal override void StartConversation(AudioClip mic, int micPos, bool isFirstGetAudio)
    {
        StartCoroutine(CaptureAudioToBufferList(mic, micPos, isFirstGetAudio));
    }

    /// <summary>
    /// A disconnect stops all coroutines and resets history, the request list, the id counter,
    /// queued audio, response flags and the capture gate, so the next session starts from id 0.
    /// </summary>
    internal override void SessionConnect(bool isConnect)
    {
        Debug.Log(string.Format("[{0}][SessionConnect][Entry] isConnect={1}", TAG, isConnect));
        if (!isConnect)
        {
            StopAllCoroutines();
            mHistoryList.Clear();
            listCoroutine.Clear();
            coroutineId = 0;
            _audioFloatQueue.Clear();
            getResponseDictionary.Clear();
            isPrivateStartTalk = false;
            audioDataCount = -1;
        }
        Debug.Log("[AssistantController][SessionConnect][Leave]");
    }
    
    internal override void Clear()
    {
        StopAllCoroutines();
    }

    IEnumerator CaptureAudioToBufferList(AudioClip mic, int micPos, bool isFirstGetAudio)
    {
        // Stream format is fixed by the first clip seen and is not reset by SessionConnect.
        if (channels == -1)
        {
            channels = mic.channels;
        }

        if (frequency == -1)
        {
            frequency = mic.frequency;
        }
        
        // On the first call both positions equal micPos, so the equality check below ends it
        // without capturing.
        if (isFirstGetAudio)
        {
            Prev_Answer = "";
            currentMicPosition = micPos;
            lastMicPosition = micPos;
        }
        else
        {
            // The previous end position becomes the new start, wrapped by m_BufferSize.
            lastMicPosition = currentMicPosition % m_BufferSize;
            currentMicPosition = micPos;
        }
        
        // No new samples since the last call, so there is nothing to copy.
        if (currentMicPosition == lastMicPosition)
        {
            Debug.Log("[AssistantController][StartConversation] currentMicPosition <= lastMicPosition");
            yield break;
        }
        
        if(channels != mic.channels || frequency != mic.frequency)
        {
            Debug.Log("[AssistantController][StartConversation] channels or frequency changed.");
            yield break;
        }
        
        // Only while the player is speaking are samples copied out; otherwise the positions
        // advance and the audio is skipped.
        if (isPrivateStartTalk)
        {
            int bufferSize;
            if (currentMicPosition > lastMicPosition)
            {
                bufferSize = currentMicPosition - lastMicPosition;
            }
            else
            {
                // Handles the mic clip wrapping around: with 160000 samples, last 150000 and
                // current 2000 the span is 2000 + (160000 - 150000) = 12000 samples, which GetData
                // reads from 150000 onward with wrap-around.
                bufferSize = currentMicPosition + (mic.samples - lastMicPosition);
            }
            float[] buffer = new float[bufferSize];
            if (!mic.GetData(buffer, lastMicPosition))
            {
                Debug.LogError("[AssistantController][StartConversation] mic can't GetData().");
                yield break;
            }
            
            if (buffer == null)
            {
                Debug.LogError("[AssistantController][StartConversation] buffer is null");
                yield break;
            }
            
            _audioFloatQueue.Enqueue(buffer);
        }
    }

    /// <summary>
    /// Runs once per utterance with the id registered in
    /// OnVoiceChatLocalPlayerStoppedSpeakingEvent.
    /// </summary>
    IEnumerator ProcessMessage(int coroutineID)
    {
        Debug.Log("[AssistantController][ProcessMessage][Entry]");
        Debug.Log(string.Format("[{0}][ProcessMessage]  coroutineID: {1}", TAG, coroutineID));
        audioBinaryData = null;
        Debug.Log(string.Format("[{0}][ProcessMessage] audioDataCount.Count: {1}", TAG, audioDataCount));
        // Uses the whole shared queue and then clears it, so a request sends everything captured
        // since the previous request or InsertAudioData.
        audioBinaryData = CombineAudioFloatQueue(_audioFloatQueue, channels, frequency);
        _audioFloatQueue.Clear();
        // Nothing was captured: the request entry is dropped and the waiting state cleared so the
        // UI does not stay in waiting mode.
        if (audioBinaryData == null)
        {
            Debug.Log("[AssistantController][StartConversation] audioBinaryData == null");
            listCoroutine.RemoveAll(x => x.Id == coroutineID);
            EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(false));
            yield break;
        }
        
        yield return GetChatAnswerText(coroutineID);
    }

    /// <summary>
    /// Concatenates queued float buffers in order (for example 3200 + 1600 samples give one
    /// 4800-sample array), wraps them in a temporary AudioClip and encodes it as 16-bit WAV bytes.
    /// </summary>
    private byte[] CombineAudioFloatQueue(Queue<float[]> audioFloatQueue, int channels, int frequency)
    {
        int totalSampleLength = 0;
        foreach (float[] buffer in audioFloatQueue)
        {
            totalSampleLength += buffer.Length;
        }

        // An empty queue, or only empty buffers, yields null, which ProcessMessage treats as "no
        // audio".
        if (totalSampleLength == 0)
        {
            Debug.Log("[AssistantController][CombineAudioFloatQueue] totalSampleLength == 0");
            Debug.Log("[AssistantController][ProcessMessage] totalSampleLength == 0");
            return null;
        }

        int offset = 0;
        float[] mergedSampleValues = new float[totalSampleLength];
        foreach (float[] buffer in audioFloatQueue)
        {
            buffer.CopyTo(mergedSampleValues, offset);
            offset += buffer.Length;
        }

        Debug.Log("[AssistantController][ProcessMessage] CombineAudioFloatQueue create MergedClip");
        AudioClip mergedClip = AudioClip.Create("MergedClip", mergedSampleValues.Length, channels, frequency, false);
        mergedClip.SetData(mergedSampleValues, 0);
        return WaveFile.CreateWAV(mergedClip, 16);
    }
    
    /// <summary>
    /// Builds the request from the shared audioBinaryData and mHistoryList, sends it, and on
    /// success either handles the whole reply here (buffered mode) or leaves parsing to the stream
    /// handler.
    /// </summary>
    IEnumerator GetChatAnswerText(int coroutineID)
    {
        // Start logging time.
        stopwatch = new System.Diagnostics.Stopwatch();
        stopwatch.Start();

        // Every handler from earlier requests is canceled and unsubscribed before the new request
        // starts, which stops their ReceiveData from accepting more bytes; they stay in the
        // dictionary until StopPreviousCoroutines removes them.
        foreach(MultipartStreamHandler handler in downloadHandlers.Values)
        {
            handler.Cancel();
            handler.OnDataReceived -= HandleDataReceived;
        }

        // Marks this request as not yet answered, which ProcessReceivedData and the buffered
        // branch check.
        getResponseDictionary[coroutineID] = false;
        if (audioBinaryData == null || audioBinaryData.Length == 0)
        {
            Debug.Log("[AssistantController][SendMessage] audioBinaryData == null or audioBinaryData.Length == 0");
            listCoroutine.RemoveAll(x => x.Id == coroutineID);
            EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(false));
            yield break;
        }
        
        // Request body: base64 WAV input, the prior history and the desired output language, taken
        // from saved settings when VRMeetingDataManager exists and "en-US" otherwise.
        string json = JsonConvert.SerializeObject(new ChatHistoryData(
            "YOUR_NPC_ID",
            new inputData(Convert.ToBase64String(audioBinaryData), "audio/wav"),
            mHistoryList.ToArray(),
            new outputData(VRMeetingDataManager.instance
                ? VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage
                : "en-US", "audio/wav")
        ),Newtonsoft.Json.Formatting.Indented);
        
        using (UnityWebRequest req = new UnityWebRequest(isStream ? apiStreamUrl : apiUrl, "POST"))
        {
            if (!string.IsNullOrEmpty(json))
            {
                byte[] bytes = new UTF8Encoding().GetBytes(json);
                req.uploadHandler = new UploadHandlerRaw(bytes);
                if (isStream)
                {
                    // The handler gets the same history list object, so it appends the question
                    // and answer itself in stream mode.
                    MultipartStreamHandler handler  = new MultipartStreamHandler(coroutineID, mHistoryList);
                    if (downloadHandlers.ContainsKey(coroutineID))
                    {
                        downloadHandlers[coroutineID] = handler;
                    }
                    else
                    {
                        downloadHandlers.Add(coroutineID, handler);
                    }
                    // HandleDataReceived is only invoked from the handler's CompleteContent, so in
                    // stream mode older requests are stopped when the stream finishes.
                    handler.OnDataReceived += HandleDataReceived;
                    req.downloadHandler = handler;
                }
                else
                {
                    req.downloadHandler = new DownloadHandlerBuffer();
                }
                
                req.SetRequestHeader("Content-Type", "application/json");
                req.SetRequestHeader("accept", "application/json");
                req.SetRequestHeader("X-Braribex-Forwarded-For", "vr-ai-npc");
                req.SetRequestHeader("X-BRARIBEX-Account-Id", "YOUR_ACCOUNT_ID");
                yield return req.SendWebRequest();

                // In stream mode a successful request needs no more work here, because the handler
                // has already published text and audio during the download.
                if (req.result == UnityWebRequest.Result.Success)
                {
                    if (!isStream)
                    {
                        // The first successful buffered reply stops older requests, clears the
                        // waiting state and opens a new message before its content is published.
                        if (!getResponseDictionary[coroutineID])
                        {
                            StopPreviousCoroutines(coroutineID);
                            EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(false));
                            EventBus.TriggerEvent<CreateNewMessageEvent>(new CreateNewMessageEvent());
                            getResponseDictionary[coroutineID] = true;
                        }
                        JSONNode jsonData = JSON.Parse(req.downloadHandler.text);
                        var siriText = jsonData["data"]["chatOutput"]["outputData"].Value;
                        // The last two history entries are taken as the question and the answer;
                        // with 6 entries these are indices 4 and 5.
                        int lastHistiryIndex = jsonData["data"]["history"].AsArray.Count;
                        string question = jsonData["data"]["history"][lastHistiryIndex - 2]["content"].Value;
                        string answer = jsonData["data"]["history"][lastHistiryIndex - 1]["content"].Value;
                        mHistoryList.Add(new Message(question, "user"));
                        mHistoryList.Add(new Message(answer, "assistant"));

                        EventBus.TriggerEvent<SaveQuestionTextResponseEvent>(
                            new SaveQuestionTextResponseEvent(coroutineID.ToString(), question));
                        EventBus.TriggerEvent<SaveAudioResponseEvent>(
                            new SaveAudioResponseEvent(Convert.FromBase64String(siriText)));
                        EventBus.TriggerEvent<SaveAnswerTextResponseEvent>(
                            new SaveAnswerTextResponseEvent(answer));
                    }
                }
                else
                {
                    Debug.LogError("[AssistantController][GetChatAnswerText] Error:" + req.error);
                    // A failure with exactly this error text triggers no error events and leaves
                    // the request in listCoroutine; every other failure clears the waiting state,
                    // raises ErrorResponseEvent and drops the entry.
                    if (req.error != "Unable to write data")
                    {
                        EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(false));
                        EventBus.TriggerEvent<ErrorResponseEvent>(new ErrorResponseEvent());
                        listCoroutine.RemoveAll(x => x.Id == coroutineID);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// The data argument is not used; only the first call per id has an effect, stopping older
    /// requests and clearing the waiting state.
    /// </summary>
    private void ProcessReceivedData(string data, int coroutineID)
    {
        Debug.Log(string.Format("[{0}][ProcessReceivedData] coroutineID:{1} getResponseDictionary[coroutineID]:{2}", TAG,
            coroutineID.ToString(), getResponseDictionary[coroutineID]));
        if (!getResponseDictionary[coroutineID])
        {
            StopPreviousCoroutines(coroutineID);
            EventBus.TriggerEvent<WaitResponseStatusEvent>(new WaitResponseStatusEvent(false));
            getResponseDictionary[coroutineID] = true;
        }
    }
    
    /// <summary>
    /// Because ids in listCoroutine ascend, every entry before the given id's index is older: with
    /// ids [3, 4, 5] and id 5 at index 2, requests 3 and 4 are stopped, their handlers canceled and
    /// removed, and the list becomes [5].
    /// </summary>
    void StopPreviousCoroutines(int coroutineID)
    {
        Debug.Log(string.Format("[{0}][FinishPreviousCoroutine] Coroutine {1} finished.", TAG, coroutineID));
        // 获取所有ID小于当前测试ID的协程
        int index = listCoroutine.FindIndex(coroutineInfo => coroutineInfo.Id == coroutineID);
        Debug.Log(string.Format("[{0}][FinishPreviousCoroutine] index: {1}", TAG, index));
        // An id no longer in the list, for example after a disconnect cleared it, stops nothing.
        if (index != -1)
        {
            for (int i = 0; i < index; i++)
            {
                CoroutineInfo currentCoroutine = listCoroutine[i];
                // 终止所有小于ID的协程
                if (currentCoroutine.Coroutine != null)
                {
                    Debug.Log(string.Format("[{0}][FinishPreviousCoroutine] Stop Coroutine {1}", TAG, listCoroutine[i].Id));
                    StopCoroutine(currentCoroutine.Coroutine);
                }
                if(downloadHandlers.ContainsKey(currentCoroutine.Id))
                {
                    Debug.Log(string.Format("[{0}][FinishPreviousCoroutine] Remove DownloadHandler Id {1}", TAG,  listCoroutine[i].Id));
                    MultipartStreamHandler handler = downloadHandlers[currentCoroutine.Id];
                    handler.Cancel();
                    handler.OnDataReceived -= HandleDataReceived;
                    downloadHandlers.Remove(currentCoroutine.Id);
                }
            }
            listCoroutine.RemoveRange(0, index);
        }
    }

    void HandleDataReceived(string data, int coroutineID)
    {
        ProcessReceivedData(data, coroutineID);
    }

    /// <summary>
    /// Download handler that splits a multipart response on "--boundary": a JSON part carries the
    /// history, whose last two entries are published as question and answer, and an audio/wav part
    /// is fed through FeedPCM16Bytes as it arrives.
    /// </summary>
    public class MultipartStreamHandler : DownloadHandlerScript
    {
        public event Action<string, int> OnDataReceived;
        
        /// <summary>
        /// The boundary marker searched for in the accumulated bytes.
        /// </summary>
        private static readonly byte[] boundaryBytes = Encoding.UTF8.GetBytes("--boundary");
        /// <summary>
        /// Bytes received but not yet consumed by a complete part.
        /// </summary>
        private List<byte> fullBuffer = new List<byte>();
        private int coroutineID;
        
        private string answer = "";
        private string question = "";
        private List<object> mHistoryList;
        
        /// <summary>
        /// Audio bytes waiting to be cut into clips; all access to it happens inside the lock on
        /// bufferLock.
        /// </summary>
        private Queue<byte> audioByteBuffer = new Queue<byte>();
        private object bufferLock = new object();
        private AudioClip audioClip;
        private float clipStartTime;
        private float totalTime;
        /// <summary>
        /// True once an audio/wav header has been seen; from then on raw bytes up to the next
        /// boundary go straight to FeedPCM16Bytes.
        /// </summary>
        private bool isInAudioBoundary = false;
        
        /// <summary>
        /// Set by Cancel; afterwards ReceiveData returns false, which tells Unity to stop the
        /// download.
        /// </summary>
        private bool cancelled = false;
        
        public MultipartStreamHandler(int coroutineID, List<object> mHistoryList)
        {
            this.coroutineID = coroutineID;
            this.mHistoryList = mHistoryList;
        }
        
        public void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// Appends each chunk to fullBuffer and then consumes as many complete parts as possible;
        /// an empty chunk also returns false.
        /// </summary>
        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            if (cancelled || dataLength == 0)
            {
                return false;
            }

            for (int i = 0; i < dataLength; i++)
            {
                fullBuffer.Add(data[i]);
            }
            ProcessBuffer();
            return true;
        }
        
        /// <summary>
        /// Loops over parts; a part is consumed only when it can be parsed, otherwise its bytes
        /// stay in fullBuffer for the next ReceiveData call.
        /// </summary>
        private void ProcessBuffer()
        {
            while (true)
            {
                int boundaryIndex = IndexOf(fullBuffer.ToArray(), boundaryBytes, 0);
                // Inside an audio part, bytes up to the next boundary, or all bytes when none has
                // arrived yet, are fed as PCM; once a boundary is found the audio part ends and
                // the method returns, leaving the rest for the next chunk.
                if (isInAudioBoundary)
                {
                    int endIndex = boundaryIndex == -1 ? fullBuffer.Count : boundaryIndex;
                    if (ParsePart(fullBuffer.GetRange(0, endIndex).ToArray()))
                    {
                        fullBuffer.RemoveRange(0, endIndex);
                    }

                    if (boundaryIndex == -1)
                    {
                        return;
                    }

                    isInAudioBoundary = false;
                    return;
                }
                
                if (boundaryIndex == -1)
                {
                    break;
                }

                // A part runs from one boundary to the next, or to the end of the buffered bytes
                // when no second boundary has arrived yet.
                int nextBoundaryIndex = IndexOf(fullBuffer.ToArray(), boundaryBytes, boundaryIndex + boundaryBytes.Length);
                int endOfPartIndex = nextBoundaryIndex != -1 ? nextBoundaryIndex : fullBuffer.Count;
                int partLength = endOfPartIndex - boundaryIndex;

                if (partLength <= 0)
                {
                    break;
                }

                byte[] part = fullBuffer.GetRange(boundaryIndex, partLength).ToArray();
                // A JSON part without a following boundary may still be incomplete, so parsing
                // waits for more bytes.
                if (nextBoundaryIndex == -1 && Encoding.UTF8.GetString(part).Contains("Content-Type: application/json"))
                {
                    break;
                }
                // False means the part's header is not complete yet (no blank line), so the loop
                // waits for more data.
                if (!ParsePart(part))
                {
                    break;
                }

                // Drops everything up to the end of the part, including any bytes before its
                // boundary.
                fullBuffer.RemoveRange(0, endOfPartIndex);
            }
        }
        
        /// <summary>
        /// Returns true when the part was consumed; headers are split from the body at the first
        /// "\r\n\r\n", and only JSON and audio/wav headers are accepted.
        /// </summary>
        private bool ParsePart(byte[] part)
        {
            if (isInAudioBoundary)
            {
                FeedPCM16Bytes(part);
                return true;
            }
            
            byte[] delimiter = Encoding.UTF8.GetBytes("\r\n\r\n");
            int headerEndIndex = IndexOf(part, delimiter, 0);
            if (headerEndIndex == -1)
            {
                return false;
            }
            
            string headerText = Encoding.UTF8.GetString(part, 0, headerEndIndex);
            byte[] data = new byte[part.Length - (headerEndIndex + delimiter.Length)];
            Array.Copy(part, headerEndIndex + delimiter.Length, data, 0, data.Length);
            // Adds the turn to the shared history and raises CreateNewMessageEvent before the
            // question and answer events.
            if (headerText.Contains("Content-Type: application/json"))
            {
                JSONNode jsonData = JSON.Parse(Encoding.UTF8.GetString(data));
                int lastHistiryIndex = jsonData["data"]["history"].AsArray.Count;
                string question = jsonData["data"]["history"][lastHistiryIndex - 2]["content"].Value;
                string answer = jsonData["data"]["history"][lastHistiryIndex - 1]["content"].Value;
                mHistoryList.Add(new Message(question, "user"));
                mHistoryList.Add(new Message(answer, "assistant"));
                this.question = question;
                this.answer = answer;
                EventBus.TriggerEvent<CreateNewMessageEvent>(new CreateNewMessageEvent());
                EventBus.TriggerEvent<SaveQuestionTextResponseEvent>(
                    new SaveQuestionTextResponseEvent(coroutineID.ToString(), question));
                EventBus.TriggerEvent<SaveAnswerTextResponseEvent>(
                    new SaveAnswerTextResponseEvent(answer));
                return true;
            }
            else if (headerText.Contains("Content-Type: audio/wav"))
            {
                // Audio bytes in the same chunk as the header are fed immediately; clipStartTime
                // starts the one-second buffering wait in FeedPCM16Bytes.
                if (data.Length != 0)
                {
                    FeedPCM16Bytes(data);
                }
                isInAudioBoundary = true;
                clipStartTime = Time.time;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Runs at the end of the download: it notifies the controller with an empty string, then
        /// flushes every remaining audio byte as a final clip.
        /// </summary>
        protected override void CompleteContent()
        {
            Debug.Log("[AssistantController][MultipartStreamHandler] Streaming finished.");
            OnDataReceived?.Invoke("", coroutineID);
            FeedPCM16Bytes(new byte[0]);
        }

        /// <summary>
        /// Plain byte-by-byte search for pattern starting at start; returns -1 when the pattern is
        /// not found or does not fit in the buffer.
        /// </summary>
        private int IndexOf(byte[] buffer, byte[] pattern, int start)
        {
            for (int i = start; i <= buffer.Length - pattern.Length; i++)
            {
                bool found = true;
                for (int j = 0; j < pattern.Length; j++)
                {
                    if (buffer[i + j] != pattern[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    return i;
                }
            }
            return -1;
        }
        
        /***
        * 划分段落音频波形
        */
        private void FeedPCM16Bytes(byte[] pcmBytes)
        {
            // An empty input marks the final flush, which emits all buffered bytes whatever the
            // timing.
            bool final = pcmBytes.Length == 0;
            byte[] trimmedBytes = new byte[0];
            {
                lock(this.bufferLock)
                {
                    #region 納入PCM
                    int iPrevCount = this.audioByteBuffer.Count;
                    for (int i = 0; i < pcmBytes.Length; i++)
                    {
                        audioByteBuffer.Enqueue(pcmBytes[i]);
                    }
            
                    float targetSecond = 1f;
                    // Before the first clip, bytes are only queued until one second has passed
                    // since the audio part began.
                    if (!final && audioClip == null && Time.time - this.clipStartTime < 1f) return;
                    // After that, a new clip is cut only when less than 0.05 s of the
                    // already-emitted duration (totalTime) remains unplayed, measured from
                    // clipStartTime.
                    if (!final && totalTime != default && (totalTime - (Time.time - this.clipStartTime)) > 0.05) return;
                    #endregion
            
                    #region 修剪音檔長度
                    // The code counts 48000 bytes as one second: 100000 queued bytes give 2.083,
                    // floored to 2.0 s, so 96000 bytes are taken and 4000 stay; 30000 bytes give
                    // 0.6, raised to 1 s, so 48000 are needed and nothing is taken yet.
                    targetSecond = audioByteBuffer.Count/48000f;
                    targetSecond = Mathf.Floor(targetSecond * 10)/10f;//只取小數點1位
                    if (targetSecond < 1) targetSecond = 1;

                    // The byte count is kept even so that no 16-bit sample is split between clips.
                    int targetByteCount = (int)(48000*targetSecond);
                    targetByteCount = targetByteCount%2==0?targetByteCount:targetByteCount - 1;
                    if (final)
                    {
                        targetSecond = audioByteBuffer.Count/48000f;
                        int byteCount = audioByteBuffer.Count;
                        trimmedBytes = new byte[byteCount];
                        for (int i = 0; i < byteCount; i++)
                        {
                            trimmedBytes[i] = this.audioByteBuffer.Dequeue();
                        }
                    }
                    else if(audioByteBuffer.Count >= targetByteCount)
                    {
                        int byteCount = targetByteCount;
                        trimmedBytes = new byte[byteCount];
                        for (int i = 0; i < byteCount; i++)
                        {
                            trimmedBytes[i] = this.audioByteBuffer.Dequeue();
                        }
                    }
                    #endregion

                    int iCount = audioByteBuffer.Count;
                    // Only an emitted chunk adds its seconds to totalTime and is logged.
                    if (trimmedBytes.Length != default)
                    {
                        totalTime += targetSecond;
                        Debug.Log($"[{"AssistantController"}][MultipartStreamHandler] {nameof(FeedPCM16Bytes)} pcmBytesLength={pcmBytes.Length} pcmBytesTrimLength={trimmedBytes.Length} audioByteBuffer={iPrevCount}->{iCount} timeDiff={Time.time - this.clipStartTime} timeCount={totalTime} targetSecond={targetSecond}");
                    }
                }
            }
            
            if (trimmedBytes.Length == default)
            {
                return;
            }

            #region 播放音效

            // The first chunk is parsed by WaveFile.ParseWAV and fixes the channel count and
            // frequency used for later chunks; it also restarts the timing with totalTime set to
            // 1.
            if (this.audioClip == null)
            {
                this.audioClip = WaveFile.ParseWAV("chatAudio", trimmedBytes);
                //回傳給語音辨識模組
                EventBus.TriggerEvent<SaveAudioResponseEvent>(new SaveAudioResponseEvent(trimmedBytes));
                this.clipStartTime = Time.time;
                this.totalTime = 1f;
            }
            else
            {
                // Later chunks are raw PCM converted to floats and re-encoded as 16-bit WAV, so
                // every SaveAudioResponseEvent carries WAV-encoded bytes.
                float[] rFloats = this.PCM16ToFloatArray(trimmedBytes);
                AudioClip clipB = AudioClip.Create("DuplicateClip", rFloats.Length, this.audioClip.channels, this.audioClip.frequency, false);
                clipB.SetData(rFloats, 0);
                //回傳給語音辨識模組
                EventBus.TriggerEvent<SaveAudioResponseEvent>(new SaveAudioResponseEvent(WaveFile.CreateWAV(clipB, 16)));
            }
            #endregion
        }
        /// <summary>
        /// Reads little-endian-or-platform-order 16-bit samples pairwise and scales them by 32768,
        /// so -32768 maps to -1.0 and 16384 to 0.5; an odd trailing byte is ignored.
        /// </summary>
        private float[] PCM16ToFloatArray(byte[] bytes)
        {
            int outputCount = (bytes.Length / 2);
            float[] rFloats = new float[outputCount];
            for (int j = 0; j < outputCount; j++)
            {
                short s16 = System.BitConverter.ToInt16(bytes, j * 2);
                rFloats[j] = s16 / (float)(Int16.MaxValue + 1); 
            }
            return rFloats;
        }
    }
    
    /// <summary>
    /// Replaces everything captured so far with this one buffer, which the next ProcessMessage
    /// sends as the utterance.
    /// </summary>
    public void InsertAudioData(float[] inAudioFloatData)
    {
        _audioFloatQueue.Clear();
        _audioFloatQueue.Enqueue(inAudioFloatData);
    }
}
