/*
 * Connects the assistant manager to an Inworld conversation session. Init creates the connect
 * controller and the character objects, then starts a coroutine that waits for the Inworld
 * controller to be ready. That coroutine registers live sessions, picks the current character and
 * subscribes to state, packet and destroy events. StartConversation is called repeatedly with the
 * microphone clip and its read position; each call sends the samples recorded since the previous
 * call as 16-bit audio. Text and audio packets routed to or from the current character become
 * event-bus events. SessionConnect switches between the voice-command and guide characters and
 * reconnects, or disconnects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using Inworld;
using Inworld.Packets;
using Inworld.Util;
using UnityEngine;
using VRMeeting.Events.Assistant;

/// <summary>
/// Assistant controller backed by Inworld characters; IsInit becomes true only at the end of the
/// initialisation coroutine that Init starts.
/// </summary>
public class InworldAssistantController : IAssistantController
{
    public override bool IsInit => isInit;

    [Header("Connect controller")]
    [SerializeField]
    private GameObject inworldConnectControllerPrefab;

    [Header("Character bot data")]
    [SerializeField]
    private GameObject voiceCommandCharacterObj;
    [SerializeField]
    private GameObject defaultMaleGuideCharacterObj;
    [SerializeField]
    private GameObject defaultFemaleGuideCharacterObj;
    [SerializeField]
    private GameObject blackJacketMaleGuideCharacterObj;
    [SerializeField]
    private GameObject vroidMaleGuideCharacterObj;
    [SerializeField]
    private GameObject vroidFemaleGuideCharacterObj;
    [SerializeField]
    private GameObject cartoonishMaleGuideCharacterObj;
    [SerializeField]
    private GameObject cartoonishFemaleGuideCharacterObj;
    [SerializeField]
    private GameObject viversePodGuideCharacterObj;

    [Header("Lobby/GS x Male/Female data")]
    [SerializeField]
    private GameObject lobbyMaleCharacterObj;
    [SerializeField]
    private GameObject lobbyFemaleCharacterObj;
    [SerializeField]
    private GameObject gsMaleCharacterObj;
    [SerializeField]
    private GameObject gsFemaleCharacterObj;

    private const string GREETING_TRIGGER = "request_greet";

    private GameObject inworldConnectController;

    /// <summary>
    /// Utterance ids of the last and current text packets, used to tell when the player begins a
    /// new utterance.
    /// </summary>
    private string previousUtteranceId;
    private string currentUtteranceId;

    /// <summary>
    /// Microphone window settings: samples per second, seconds held, and the derived sample count
    /// that the positions below wrap against.
    /// </summary>
    private int m_AudioRate = 16000;
    private int m_BufferSeconds = 10;
    private int m_BufferSize;
    private const int k_SizeofInt16 = 2;
    private byte[] m_ByteBuffer;
    private float[] m_FloatBuffer;
    /// <summary>
    /// Start and end sample positions of the chunk being sent; nPosition is kept between calls so
    /// the next chunk starts where this one ended.
    /// </summary>
    private int m_LastPosition;
    private int nPosition;

    private bool isInit;

    private IEnumerator initInworldEnumerator;

    private GameObject guideObj;
    private GameObject voiceCommandObj;
    private InworldCharacter guideCharacter;
    private InworldCharacter voiceCommandCharacter;
    private InworldCharacter currentCharacter;

    /// <summary>
    /// Sizes the sample buffers before any audio arrives, e.g. 10 s × 16000 Hz = 160000 float
    /// samples and 320000 bytes for their Int16 form.
    /// </summary>
    private void Awake()
    {
        m_BufferSize = m_BufferSeconds * m_AudioRate;
        m_ByteBuffer = new byte[m_BufferSize * k_SizeofInt16];
        m_FloatBuffer = new float[m_BufferSize];
    }

    /// <summary>
    /// Removes this controller's handlers from the Inworld controller, but only when the callback
    /// reports an actual destroy.
    /// </summary>
    private void OnControllerDestroying(bool isDestroy)
    {
        if (isDestroy)
        {
            InworldController.Instance.OnPacketReceived -= OnPacketEvents;
            InworldController.Instance.OnStateChanged -= OnStateChanged;
            InworldController.Instance.OnControllerDestroying -= OnControllerDestroying;
        }
    }

    /// <summary>
    /// Rebuilds the Inworld setup: drops any earlier connect controller and guide object, creates
    /// new ones for the current mode, then hands off to the coroutine that waits for Inworld.
    /// </summary>
    internal override void Init()
    {
        Debug.Log("[AssistantController][Init][Entry]");
        if (inworldConnectControllerPrefab == null)
        {
            Debug.LogError($"[AssistantController][Init] {nameof(inworldConnectControllerPrefab)} == null");
        }

        // A pending initialisation coroutine is stopped so two of them don't run at once.
        if (initInworldEnumerator != null)
        {
            StopCoroutine(initInworldEnumerator);
            initInworldEnumerator = null;
        }

        if (inworldConnectController != null)
        {
            Destroy(inworldConnectController);
        }

        inworldConnectController = Instantiate(inworldConnectControllerPrefab);

        if (AssistantManager.instance.IsVoiceCommandMode)
        {
            voiceCommandObj = Instantiate(voiceCommandCharacterObj);
            voiceCommandCharacter = voiceCommandObj.GetComponent<InworldCharacter>();
        }

        if (AssistantManager.instance.CurrentAssistantNpcSetting != null)
        {
            if (guideObj != null)
            {
                Destroy(guideObj);
            }

            // A selection saved for the room token overrides the manager's current NPC type; -1
            // means nothing was saved.
            var curNpc = AssistantManager.instance.CurrentUsingNpcCharacterType;
            Debug.Log("[AssistantController][Init] curNpc before checking saved data: " + curNpc);
            var savedNpcData = AssistantManager.instance.LoadSavedSelectedNpcDataByRoomToken();
            Debug.Log($"[{TAG}][Init] savedNpcData: {savedNpcData}");
            if (savedNpcData != -1)
            {
                curNpc = (AssistantManager.NpcCharacterType)savedNpcData;
            }
            // Male NPC types share the GS male prefab and female types the GS female prefab; any
            // other type logs an error and returns before the coroutine starts.
            switch (curNpc)
            {
                case AssistantManager.NpcCharacterType.DefaultMale:
                case AssistantManager.NpcCharacterType.BlackJacketMale:
                case AssistantManager.NpcCharacterType.CartoonishMale:
                    guideObj = Instantiate(gsMaleCharacterObj);
                    Debug.Log("[AssistantController][Init] Create guide obj: gsMaleCharacterObj.");
                    break;
                case AssistantManager.NpcCharacterType.DefaultFemale:
                case AssistantManager.NpcCharacterType.CartoonishFemale:
                case AssistantManager.NpcCharacterType.ViversePod:
                    guideObj = Instantiate(gsFemaleCharacterObj);
                    Debug.Log("[AssistantController][Init] Create guide obj: gsFemaleCharacterObj.");
                    break;
                default:
                    Debug.LogError("[AssistantController][Init] Unsupport assistant type!");
                    return;
            }

            guideCharacter = guideObj.GetComponent<InworldCharacter>();
        }

        StartCoroutine(InitInworldController());

        Debug.Log("[AssistantController][Init][Leave]");
    }

    /// <summary>
    /// Sends the microphone audio recorded since the previous call. The first call only records the
    /// start position, because the end position then equals it. Later calls read from the last end
    /// position (modulo the buffer size) up to micPos.
    /// </summary>
    internal override void StartConversation(AudioClip mic, int micPos, bool isFirstGetAudio)
    {
        int channelCount = mic.channels;

        if (InworldController.Instance.CurrentCharacter == null)
        {
            Debug.Log($"[AssistantController][StartConversation] add InworldController CurrentCharacter.");
            InworldController.Instance.CurrentCharacter = currentCharacter;
        }

        if (isFirstGetAudio)
        {
            // On the first call of an active voice-command or guide conversation, the character's
            // first trigger is sent as the greeting.
            if (AssistantManager.instance.IsVoiceCommandStart || AssistantManager.instance.IsGuideStart)
            {
                if (currentCharacter.Data.triggers[0] != null)
                {
                    Debug.Log("[AssistantController][StartConversation] Send Greeting Trigger. " + currentCharacter.Data.triggers[0]);
                    currentCharacter.SendTrigger(currentCharacter.Data.triggers[0], null);
                }
            }

            nPosition = micPos;
            m_LastPosition = micPos;
        }
        else
        {
            m_LastPosition = nPosition % m_BufferSize;
            nPosition = micPos;
        }

        // Handles a wrap of the microphone position. For example, with last = 159000 and micPos =
        // 500, this chunk ends at 160000, so 1000 samples are sent. The next call starts at 160000
        // % 160000 = 0 and then sends samples 0 to the new micPos.
        if (nPosition < m_LastPosition)
        {
            nPosition = m_BufferSize;
        }

        if (nPosition <= m_LastPosition)
        {
            return;
        }

        var nSize = nPosition - m_LastPosition;

        // GetData fills the float buffer starting at the last position; only the first nSize ×
        // channels values are converted and sent.
        if (!mic.GetData(m_FloatBuffer, m_LastPosition))
        {
            Debug.LogError("[AssistantController][StartConversation] mic can't GetData().");
            return;
        }

        if (m_FloatBuffer == null)
        {
            Debug.LogError("[AssistantController][StartConversation] m_FloatBuffer is null");
            return;
        }

        try
        {
            // A conversion exception is logged, and the method continues with whatever the byte
            // buffer already holds.
            WavUtility.ConvertAudioClipDataToInt16ByteArray(m_FloatBuffer, nSize * channelCount, m_ByteBuffer);
        }
        catch (Exception e)
        {
            Debug.LogError("[AssistantController][StartConversation] Exception: " + e.Message);
        }

        if (m_ByteBuffer == null)
        {
            Debug.LogError("[AssistantController][StartConversation] m_ByteBuffer is null");
            return;
        }

        // A chunk whose interleaved sample count exceeds either buffer is dropped without being
        // sent.
        if (nSize * channelCount > m_FloatBuffer.Length)
        {
            Debug.LogError("[AssistantController][StartConversation] nSize * channels is greater than the length of m_FloatBuffer");
            Debug.Log("[AssistantController][StartConversation] nSize * channels: " + (nSize * channelCount));
            Debug.Log("[AssistantController][StartConversation] m_FloatBuffer Size: " + (m_FloatBuffer.Length));
            return;
        }

        if (nSize * channelCount > m_ByteBuffer.Length)
        {
            Debug.LogError("[AssistantController][StartConversation] nSize * channels is greater than the length of m_ByteBuffer");
            return;
        }

        if (m_ByteBuffer == null)
        {
            Debug.Log("[AssistantController][StartConversation] m_ByteBuffer is null");
        }

        // Byte size of the chunk. For example, 1600 mono samples (0.1 s at 16 kHz) give 3200
        // bytes. The 102400-byte limit allows up to 51200 mono samples, about 3.2 s, per send.
        var dataSize = nSize * channelCount * k_SizeofInt16;
        const int maxPacketSize = 102400;
        if (dataSize > maxPacketSize)
        {
            Debug.LogError($"[{TAG}][StartConversation] Data packet size of {dataSize} exceeds allowed limit of {maxPacketSize} bytes");
            return;
        }

        // Copies only the converted prefix of the byte buffer into the protobuf payload.
        var audioData = global::Google.Protobuf.ByteString.CopyFrom(m_ByteBuffer, 0, nSize * channelCount * k_SizeofInt16);

        if (audioData == null)
        {
            Debug.Log("[AssistantController][StartConversation] audioData is null");
        }

        InworldController.Instance.SendAudioData(audioData);
    }

    /// <summary>
    /// On connect, voice command takes precedence over guide. When neither has started, the method
    /// returns without reconnecting. A guide start with no NPC setting keeps the previous current
    /// character. Disconnect requests go to the asynchronous disconnect.
    /// </summary>
    internal override void SessionConnect(bool isConnect)
    {
        if (isConnect)
        {
            if (AssistantManager.instance.IsVoiceCommandStart)
            {
                currentCharacter = voiceCommandCharacter;
            }
            else if (AssistantManager.instance.IsGuideStart)
            {
                if (AssistantManager.instance.CurrentAssistantNpcSetting != null)
                {
                    currentCharacter = guideCharacter;
                }
            }
            else
            {
                Debug.Log("[AssistantController][SessionConnect] all voicecommand and guide don't start");
                return;
            }
            Debug.Log($"[AssistantController][SessionConnect] currentCharacter: {currentCharacter.BrainName}");

            InworldController.Instance.CurrentCharacter = currentCharacter;
            InworldController.Instance.Reconnect();
        }
        else
        {
            DisconnectSession();
        }
    }

    internal override void Clear()
    {
    }

    /// <summary>
    /// Waits for the Inworld controller instance and its init flag before touching it, because Init
    /// can run before the Inworld side exists.
    /// </summary>
    private IEnumerator InitInworldController()
    {
        Debug.Log("[AssistantController][InitInworldController][Entry]");
        yield return new WaitUntil(() => InworldController.Instance != null);
        yield return new WaitUntil(() => InworldController.IsInworldInited);

        // In voice-command mode the voice-command character is registered and becomes the default
        // current character; the guide is only registered here, and SessionConnect assigns it
        // later.
        InworldController.Player = inworldConnectController;
        if (AssistantManager.instance.IsVoiceCommandMode)
        {
            voiceCommandCharacter.RegisterLiveSession();
            currentCharacter = voiceCommandCharacter;
        }

        if (AssistantManager.instance.IsGuideMode &&
            AssistantManager.instance.CurrentAssistantNpcSetting != null)
        {
            guideCharacter.RegisterLiveSession();
        }

        InworldController.Instance.CurrentCharacter = currentCharacter;

        // Handlers are attached only after the characters are registered, so packets are filtered
        // against the character chosen above.
        InworldController.Instance.OnControllerDestroying += OnControllerDestroying;
        InworldController.Instance.OnStateChanged += OnStateChanged;
        InworldController.Instance.OnPacketReceived += OnPacketEvents;

        // When no conversation has been requested yet, the session just set up is disconnected,
        // and SessionConnect reconnects it later.
        if (!AssistantManager.instance.IsStartConversation)
        {
            DisconnectSession();
        }

        isInit = true;
        initInworldEnumerator = null;
    }

    /// <summary>
    /// A lost connection is turned into a stop-conversation event, so the rest of the app ends the
    /// conversation; other states are only logged.
    /// </summary>
    private void OnStateChanged(ControllerStates states)
    {
        Debug.Log("[AssistantController][OnStateChanged][Entry]");
        if (states == ControllerStates.Err_LostConnection)
        {
            Debug.LogError("[AssistantController][OnStateChanged] Inworld lostConnect.");
            EventBus.TriggerEvent(new StopAssistantConversationEvent(true, Hand.RIGHT));
        }
        Debug.Log("[AssistantController][OnStateChanged][Leave]");
    }

    /// <summary>
    /// Passes on only packets whose source or target id matches the current character. The Unity
    /// bool check also rejects a destroyed character object.
    /// </summary>
    private void OnPacketEvents(InworldPacket packet)
    {
        Debug.Log("[AssistantController][OnPacketEvents][Entry]");
        if (!currentCharacter)
        {
            Debug.Log("[AssistantController][OnPacketEvents] InworldCharacter == null.");
            return;
        }

        if (packet.Routing.Target.Id != currentCharacter.ID &&
            packet.Routing.Source.Id != currentCharacter.ID)
        {
            Debug.Log("[AssistantController][OnPacketEvents] Packet Routing ID != InworldCharacter ID.");
            return;
        }

        // Text goes to the message queues, and audio chunks are passed on as raw bytes; other
        // packet kinds are ignored.
        switch (packet)
        {
            case TextEvent textPacket:
                Debug.Log("[AssistantController][OnPacketEvents] Receive text packet type.");
                SaveTextQueues(textPacket);
                break;
            case AudioChunk audioPacket:
                Debug.Log("[AssistantController][OnPacketEvents] Receive audio packet type.");
                EventBus.TriggerEvent(new SaveAudioResponseEvent(audioPacket.Chunk.ToByteArray()));
                break;
            default:
                Debug.Log("[AssistantController][OnPacketEvents] Receive other packet type.");
                break;
        }

        Debug.Log("[AssistantController][OnPacketEvents][Leave]");
    }

    /// <summary>
    /// Sorts text packets by speaker. Several player packets that share one utterance id create one
    /// new message, and each of them updates its question text. Agent text is saved as the answer.
    /// </summary>
    private void SaveTextQueues(TextEvent textEvent)
    {
        Debug.Log("[AssistantController][SaveTextQueues][Entry]");
        Debug.Log("[AssistantController][SaveTextQueues] Text Response");
        currentUtteranceId = textEvent.PacketId.UtteranceId;

        if (textEvent.Routing.Source.IsPlayer())
        {
            if (!currentUtteranceId.Equals(previousUtteranceId))
            {
                EventBus.TriggerEvent(new CreateNewMessageEvent());
            }

            EventBus.TriggerEvent(new SaveQuestionTextResponseEvent(currentUtteranceId, textEvent.Text));
            // Both branches record the utterance id, so an agent reply in between means the
            // player's next utterance starts a new message.
            previousUtteranceId = currentUtteranceId;
            return;
        }
        else if (textEvent.Routing.Source.IsAgent())
        {
            Debug.Log($"[AssistantController][SaveTextQueues] Text Response: {textEvent.Text}");
            EventBus.TriggerEvent(new SaveAnswerTextResponseEvent(textEvent.Text));
            previousUtteranceId = currentUtteranceId;
        }
        Debug.Log("[AssistantController][SaveTextQueues][Leave]");
    }

    /// <summary>
    /// async void: callers continue at once without waiting for the disconnect to finish.
    /// </summary>
    private async void DisconnectSession()
    {
        Debug.Log("[AssistantController][DisconnectSession][Entry]");
        await InworldController.Instance.Disconnect();
        Debug.Log("[AssistantController][DisconnectSession][Leave]");
    }
}
