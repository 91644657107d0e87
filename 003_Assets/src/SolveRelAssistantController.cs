using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CommonComponent;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting;
using VRMeeting.Events.Assistant;
using VRMeeting.Events.VoiceChat;
using VRPrototype.VoiceRecognition.Utilities;

/// <summary>
/// The SolveRel assistant: keeps the user's speech (from the microphone while the local player speaks, or inserted audio),
/// and when the user stops speaking posts it as a wav to the SolveRel service; the service's streamed lines
/// ("data: {...}") go to the SolveRelResponseController, which shows and plays the answers.
/// </summary>
public class SolveRelAssistantController : IAssistantController
{
    /// <summary>
    /// Format used when audio is inserted before any microphone frame has set it.
    /// </summary>
    private const int DefaultChannels = 1;
    private const int DefaultFrequency = 16000;

    [Header("Service")]
    [SerializeField]
    private string apiUrl = string.Empty;

    [SerializeField]
    private int requestTimeoutSec = 60;

    [SerializeField]
    private SolveRelResponseController responseController;

    // The last answer, sent with the next question so that the service keeps the context.
    public static string Prev_Answer { get; set; } = "";

    /// <summary>
    /// Chunks of the current utterance. They are combined and cleared when the local player stops
    /// speaking.
    /// </summary>
    private readonly Queue<float[]> audioFloatQueue = new Queue<float[]>();
    /// <summary>
    /// -1 means the format is not known yet. The first microphone frame or inserted audio fixes it.
    /// </summary>
    private int channels = -1;
    private int frequency = -1;
    private int lastMicPosition;
    private int currentMicPosition;
    private bool isPrivateStartTalk;
    private bool isInit;

    public override bool IsInit => isInit;

    public string ApiUrl
    {
        get { return apiUrl; }
        set { apiUrl = value; }
    }

    private class RequestContent
    {
        public string audio;
        public string language;
        public string prev_answer;
    }

    private void Awake()
    {
        if (responseController == null)
        {
            responseController = GetComponent<SolveRelResponseController>();
        }
        if (responseController == null)
        {
            responseController = gameObject.AddComponent<SolveRelResponseController>();
        }
    }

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

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    internal override void Init()
    {
        isInit = true;
    }

    internal override void StartConversation(AudioClip mic, int micPos, bool isFirstGetAudio)
    {
        if (mic == null)
        {
            return;
        }
        // Channels and frequency are taken once. Later frames with another format are dropped
        // below.
        if (channels == -1)
        {
            channels = mic.channels;
        }
        if (frequency == -1)
        {
            frequency = mic.frequency;
        }
        // The first frame only marks the start position and clears the previous answer, so a new
        // conversation starts without context.
        if (isFirstGetAudio)
        {
            Prev_Answer = "";
            currentMicPosition = micPos;
            lastMicPosition = micPos;
            return;
        }

        lastMicPosition = currentMicPosition;
        currentMicPosition = micPos;
        // Skip when the player is not speaking, no new samples arrived, or the mic format differs
        // from the one captured.
        if (!isPrivateStartTalk || currentMicPosition == lastMicPosition || channels != mic.channels || frequency != mic.frequency)
        {
            return;
        }

        // The mic clip loops. When the position wraps, count to the end and then from the start.
        // With 16000 samples, last 15000 and current 1000, that gives 2000.
        int bufferSize = currentMicPosition > lastMicPosition
            ? currentMicPosition - lastMicPosition
            : currentMicPosition + (mic.samples - lastMicPosition);
        // Positions count frames, so the buffer holds frames × channels floats.
        float[] buffer = new float[bufferSize * mic.channels];
        if (!mic.GetData(buffer, lastMicPosition))
        {
            Debug.LogError($"[{TAG}][SolveRel][StartConversation] mic can't GetData().");
            return;
        }
        audioFloatQueue.Enqueue(buffer);
    }

    /// <summary>
    /// Adds recorded speech (samples at the microphone's format); it is sent when the local player stops speaking.
    /// </summary>
    public void InsertAudioData(float[] audioData)
    {
        if (audioData == null || audioData.Length == 0)
        {
            return;
        }
        if (channels == -1)
        {
            channels = DefaultChannels;
        }
        if (frequency == -1)
        {
            frequency = DefaultFrequency;
        }
        audioFloatQueue.Enqueue(audioData);
    }

    internal override void SessionConnect(bool isConnect)
    {
        Debug.Log($"[{TAG}][SolveRel][SessionConnect] isConnect={isConnect}");
        if (!isConnect)
        {
            Clear();
        }
    }

    /// <summary>
    /// This also stops a request in flight, so its answer is discarded.
    /// </summary>
    internal override void Clear()
    {
        StopAllCoroutines();
        audioFloatQueue.Clear();
        isPrivateStartTalk = false;
        Prev_Answer = "";
        if (responseController != null)
        {
            responseController.ClearResponses();
        }
    }

    private void OnVoiceChatLocalPlayerStartedSpeakingEvent(VoiceChatLocalPlayerStartedSpeakingEvent theEvent)
    {
        isPrivateStartTalk = true;
    }

    private void OnVoiceChatLocalPlayerStoppedSpeakingEvent(VoiceChatLocalPlayerStoppedSpeakingEvent theEvent)
    {
        isPrivateStartTalk = false;
        // Speech is only sent while the assistant manager has a conversation started.
        if (AssistantManager.instance == null || !AssistantManager.instance.IsStartConversation)
        {
            return;
        }
        byte[] wav = CombineAudio();
        // The queue is cleared even when nothing was combined, so the next utterance starts empty.
        audioFloatQueue.Clear();
        if (wav == null)
        {
            return;
        }
        // SendAudio reports false again when the url is missing or the request ends.
        EventBus.TriggerEvent(new WaitResponseStatusEvent(true));
        StartCoroutine(SendAudio(wav));
    }

    private byte[] CombineAudio()
    {
        int total = 0;
        foreach (float[] buffer in audioFloatQueue)
        {
            total += buffer.Length;
        }
        if (total == 0)
        {
            return null;
        }
        float[] samples = new float[total];
        int offset = 0;
        foreach (float[] buffer in audioFloatQueue)
        {
            buffer.CopyTo(samples, offset);
            offset += buffer.Length;
        }
        int clipChannels = channels > 0 ? channels : DefaultChannels;
        // The clip length is counted per channel: 32000 floats in stereo give 16000 frames.
        AudioClip clip = AudioClip.Create("SolveRelQuestion", samples.Length / clipChannels, clipChannels, frequency > 0 ? frequency : DefaultFrequency, false);
        clip.SetData(samples, 0);
        return WaveFile.CreateWAV(clip, 16);
    }

    private IEnumerator SendAudio(byte[] wav)
    {
        if (string.IsNullOrEmpty(apiUrl))
        {
            Debug.LogError($"[{TAG}][SolveRel][SendAudio] The service url is not set.");
            EventBus.TriggerEvent(new WaitResponseStatusEvent(false));
            yield break;
        }

        // Language falls back to "en-US" without the data manager. Prev_Answer carries the last
        // answer as context.
        RequestContent content = new RequestContent
        {
            audio = Convert.ToBase64String(wav),
            language = VRMeetingDataManager.instance != null ? VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage : "en-US",
            prev_answer = Prev_Answer,
        };
        byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(content));

        using (UnityWebRequest request = new UnityWebRequest(apiUrl, UnityWebRequest.kHttpVerbPOST))
        {
            request.uploadHandler = new UploadHandlerRaw(body);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.timeout = requestTimeoutSec;
            yield return request.SendWebRequest();

            // The wait state is cleared before the result is checked, so a failure also ends
            // waiting.
            EventBus.TriggerEvent(new WaitResponseStatusEvent(false));
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[{TAG}][SolveRel][SendAudio] Request failed: {request.error}");
                yield break;
            }

            string text = request.downloadHandler.text;
            if (string.IsNullOrEmpty(text) || responseController == null)
            {
                yield break;
            }
            // Only lines starting with "data: " are passed on, prefix included. Blank and other
            // lines are ignored.
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith("data: "))
                {
                    responseController.AddResponse(trimmed);
                }
            }
        }
    }
}
