/*
 * Drives the assistant's chat panels, guide avatar and reply audio in response to EventBus events.
 * Start reads the device mode and, unless it is NONE, builds the voice-command and/or guide chat
 * panels, then spawns the guide character, whose load callback moves the guide panel next to it. A
 * start-conversation event picks which panel's ChatUIPCViewerController becomes current, positions
 * and shows that panel, then runs a polling coroutine over the shared ResponseInfo queues:
 * questions first, then answer texts, then one audio clip at a time once the previous clip has
 * finished. Save events only enqueue into ResponseInfo, while stop, new-message and
 * solution-change events clear those queues and stop audio. The T and R keys tear down the panels,
 * audio objects and avatar and rebuild them for the next or previous NPC character.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.Utilities;
using VRMeeting.Assistant;
using CommonComponent;
using System.Collections;
using System;
using VRMeeting.Events.Assistant;
using VRMeeting;
using VRAvatar.AvatarCreator;
using VRMeeting.Npc.Event;
using VRMeeting.Npc;
using System.Collections.Generic;

public class AssistantUIController : MonoBehaviour
{
    protected const string TAG = "AssistantUIController";

    /// <summary>
    /// Prefab for the guide panel. InitChatPanel instantiates a fresh copy each time it runs, so
    /// every NPC switch gets a new panel.
    /// </summary>
    [SerializeField] private GameObject guideChatUIViewerPC;
    [SerializeField] private GameObject voiceCommandChatUIViewerPC;
    /// <summary>
    /// The AudioSource and the AssistantAudioController are both read from the same instance of
    /// this prefab, so it is expected to carry both.
    /// </summary>
    [SerializeField] private GameObject voiceCommandAudioSourcePrefab;
    [SerializeField] private GameObject loadingCircle;

    /// <summary>
    /// Groups the guide assistant's objects: the panel, its controller, the spawned character and
    /// the AudioSource found on that character. The avatar and audio source stay null until an
    /// avatar load callback fills them in.
    /// </summary>
    private class GuideUIContent
    {
        public GameObject chatPanel {get; set;}
        public ChatUIPCViewerController chatUIPCViewerController {get; set;}
        public GameObject avatar {get; set;}
        public AudioSource audioSource { get; set; }
    }

    /// <summary>
    /// Groups the voice-command objects. There is no avatar here; the audio source lives on an
    /// object instantiated from voiceCommandAudioSourcePrefab.
    /// </summary>
    private class VoiceCommandUIContent
    {
        public GameObject chatPanel {get;set;}
        public ChatUIPCViewerController chatUIPCViewerController { get; set; }
        public AudioSource audioSource { get; set; }
        public AssistantAudioController assistantAudioController { get; set; }
    }

    /// <summary>
    /// Local pose given to the guide panel while it is briefly parented to the character; it is
    /// then unparented and keeps the resulting world pose. For a character at the origin facing +Z,
    /// the panel lands at world (-1.3, 1.5, 0.5), turned 180 degrees about Y.
    /// </summary>
    private Vector3 ChatPanelToAvatarOffset = new Vector3(-1.3f, 1.5f, 0.5f);
    private Vector3 ChatPanelToAvatarRotation = new Vector3(0f,180f,0f);

    private static readonly float AVATAR_PC_HEIGHT_OFFSET = 1.619259f;
    private static readonly float AVATAR_VR_HEIGHT_OFFSET = 0.997327f;
    /// <summary>
    /// Added to the head height in VR mode to place the voice-command panel, replacing the height
    /// that comes from the gaze direction.
    /// </summary>
    private static readonly float CHATPANEL_VR_HEIGHT_OFFSET = 0.30f;

    private GuideUIContent guideUIContent = new GuideUIContent();
    private VoiceCommandUIContent voiceCommandUIContent = new VoiceCommandUIContent();

    /// <summary>
    /// Controller of whichever panel the last start event chose. It stays null until the first
    /// StartAssistantConversationEvent, so the error, wait, solution-change and solution-name paths
    /// expect a conversation to have been started.
    /// </summary>
    private ChatUIPCViewerController currentChatUIController;
    /// <summary>
    /// True while the active assistant's audio source is missing or silent. CheckAudioSourceState
    /// refreshes it every frame only while a conversation is started; after a stop it keeps its
    /// last value.
    /// </summary>
    public bool IsStopPlayAudio
    {
        get { return isStopPlayAudio; }
        set { isStopPlayAudio = value; }
    }
    private bool isStopPlayAudio = true;

    /// <summary>
    /// Shared queues of questions, answer texts and answer audio, filled by the save events and
    /// drained by StartShowUIResponse.
    /// </summary>
    private ResponseInfo responseInfo;

    /// <summary>
    /// Used when no selection has been saved for the room; the switch keys and the guide settings
    /// overwrite it.
    /// </summary>
    private AssistantManager.NpcCharacterType currentNpc = AssistantManager.NpcCharacterType.AltatroPod;

    private VRMeeting.DeviceModeType deviceModeType;
    /// <summary>
    /// Set by the start event and cleared by the stop event; CheckAudioSourceState only runs its
    /// checks while this is true.
    /// </summary>
    private bool isStartAssistantConversation = false;
    /// <summary>
    /// Pose computed by UpdateUITransform and applied to the voice-command panel when a
    /// conversation starts.
    /// </summary>
    private Vector3 voiceCommandChatPanelPosition = new Vector3();
    private Vector3 voiceCommandChatPanelRotation = new Vector3();
    private Vector3 voiceCommandAudioSourcePosition = new Vector3();
    /// <summary>
    /// Handles to the running coroutines, kept so each can be stopped on its own; null means that
    /// coroutine is not running.
    /// </summary>
    private IEnumerator showChatResponseEnumerator;
    private IEnumerator startAssistantConversationEnumerator;

    /// <summary>
    /// When the manager reports no device mode, Start returns before InitUI, so no panel, audio
    /// object or character is created.
    /// </summary>
    private void Start()
    {
        Debug.Log($"[{TAG}][Start][Entry]");
        responseInfo = new ResponseInfo();
        deviceModeType = AssistantManager.instance.GetDeviceModeType;
        if (deviceModeType == VRMeeting.DeviceModeType.NONE)
        {
            Debug.LogError($"[{TAG}][Start] Error: Can't find device type.");
            return;
        }

        InitUI();
        Debug.Log($"[{TAG}][Start][Leave]");
    }

    private void OnDestroy()
    {
        Debug.Log($"[{TAG}][OnDestroy][Entry]");
        // Stops both coroutines and nulls their handles before the component goes away.
        if (null != showChatResponseEnumerator)
        {
            StopCoroutine(showChatResponseEnumerator);
            showChatResponseEnumerator = null;
        }

        if (null != startAssistantConversationEnumerator)
        {
            StopCoroutine(startAssistantConversationEnumerator);
            startAssistantConversationEnumerator = null;
        }
        Debug.Log($"[{TAG}][OnDestroy][Leave]");
    }

    /// <summary>
    /// Polls audio state every frame; T steps to the next NPC character and R to the previous one.
    /// </summary>
    private void Update()
    {
        CheckAudioSourceState();
        if (Input.GetKeyDown(KeyCode.T))
        {
            SwitchNpcNext();
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            SwitchNpcPrevious();
        }
    }

    /// <summary>
    /// Each subscription here has a matching unsubscription in OnDisable, so a disabled controller
    /// ignores every assistant event; keep the two lists in step.
    /// </summary>
    private void OnEnable()
    {
        EventBus.StartListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
        EventBus.StartListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
        EventBus.StartListeningEvent<SaveAnswerTextResponseEvent>(OnSaveAnswerTextResponseEvent);
        EventBus.StartListeningEvent<SaveQuestionTextResponseEvent>(OnSaveQuestionTextResponseEvent);
        EventBus.StartListeningEvent<SaveAudioResponseEvent>(OnSaveAudioResponseEvent);
        EventBus.StartListeningEvent<CreateNewMessageEvent>(OnCreateNewMessageEvent);
        EventBus.StartListeningEvent<ErrorResponseEvent>(OnErrorResponseEvent);
        EventBus.StartListeningEvent<WaitResponseStatusEvent>(OnWaitResponseStatusEvent);
        EventBus.StartListeningEvent<ChangeAssistantSolutionEvent>(OnChangeAssistantSolutionEvent);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
        EventBus.StopListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
        EventBus.StopListeningEvent<SaveAnswerTextResponseEvent>(OnSaveAnswerTextResponseEvent);
        EventBus.StopListeningEvent<SaveQuestionTextResponseEvent>(OnSaveQuestionTextResponseEvent);
        EventBus.StopListeningEvent<SaveAudioResponseEvent>(OnSaveAudioResponseEvent);
        EventBus.StopListeningEvent<CreateNewMessageEvent>(OnCreateNewMessageEvent);
        EventBus.StopListeningEvent<ErrorResponseEvent>(OnErrorResponseEvent);
        EventBus.StopListeningEvent<WaitResponseStatusEvent>(OnWaitResponseStatusEvent);
        EventBus.StopListeningEvent<ChangeAssistantSolutionEvent>(OnChangeAssistantSolutionEvent);
    }

    #region EventBus events
    /// <summary>
    /// Cancels a start coroutine still in progress so two starts do not both position a panel and
    /// launch a response loop. The controller is chosen before the coroutine starts because the
    /// coroutine and the response loop write through currentChatUIController.
    /// </summary>
    private void OnStartAssistantConversationEvent(StartAssistantConversationEvent theEvent)
    {
        if (null != startAssistantConversationEnumerator)
        {
            StopCoroutine(startAssistantConversationEnumerator);
            startAssistantConversationEnumerator = null;
        }

        if (theEvent.isVoiceCommand)
        {
            Debug.Log($"[{TAG}][OnStartAssistantConversationEvent] VoiceCommand Assistant UI Start.");
            currentChatUIController = voiceCommandUIContent.chatUIPCViewerController;
        }
        else
        {
            Debug.Log($"[{TAG}][OnStartAssistantConversationEvent] Guide Assistant UI Start.");
            currentChatUIController = guideUIContent.chatUIPCViewerController;
        }

        isStartAssistantConversation = true;

        // The coroutine sets this field back to null itself once it finishes.
        startAssistantConversationEnumerator = OnStartAssistantConversationEvent();
        StartCoroutine(startAssistantConversationEnumerator);
    }

    /// <summary>
    /// ResetChatUI stops the coroutines, drops queued responses, hides and clears the panel named
    /// by the event's flag, and stops that assistant's audio.
    /// </summary>
    private void OnStopAssistantConversationEvent(StopAssistantConversationEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnStopAssistantConversationEvent][Entry]");
        ResetChatUI(theEvent.isVoiceCommand);
        isStartAssistantConversation = false;
        Debug.Log($"[{TAG}][OnStopAssistantConversationEvent][Leave]");
    }

    /// <summary>
    /// Only queues the question with its id; StartShowUIResponse displays it on a later pass, so
    /// nothing appears while the response loop is not running.
    /// </summary>
    private void OnSaveQuestionTextResponseEvent(SaveQuestionTextResponseEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnSaveQuestionTextResponseEvent][Entry]");
        responseInfo.EnqueueQuestionText(theEvent.uId, theEvent.textContent);
        Debug.Log($"[{TAG}][OnSaveQuestionTextResponseEvent][Leave]");
    }

    private void OnSaveAnswerTextResponseEvent(SaveAnswerTextResponseEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnSaveAnswerTextResponseEvent][Entry]");
        // Queued behind any pending questions; the response loop shows all questions before answer
        // texts.
        responseInfo.EnqueueAnswerText(theEvent.textContent);
        Debug.Log($"[{TAG}][OnSaveAnswerTextResponseEvent][Leave]");
    }

    private void OnSaveAudioResponseEvent(SaveAudioResponseEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnSaveAudioResponseEvent][Entry]");
        // Raw bytes are queued here and parsed as WAV only when DisplayAndPlayResponse takes them.
        responseInfo.EnqueueAnswerAudio(theEvent.audioContent);
        Debug.Log($"[{TAG}][OnSaveAudioResponseEvent][Leave]");
    }

    /// <summary>
    /// Drops questions, answers and audio left from the previous message and silences the current
    /// reply, so stale content is not shown alongside the new message.
    /// </summary>
    private void OnCreateNewMessageEvent(CreateNewMessageEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnCreateNewMessageEvent][Entry]");

        ClearResponseData();
        ResetAvatarAnimationAndStopAudio();
        Debug.Log($"[{TAG}][OnCreateNewMessageEvent][Leave]");
    }

    private void OnErrorResponseEvent(ErrorResponseEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnErrorResponseEvent][Entry]");
        // Writes through currentChatUIController, which must already be set by a start event.
        currentChatUIController.DisplayErrorResponse();
        Debug.Log($"[{TAG}][OnErrorResponseEvent][Leave]");
    }

    private void OnWaitResponseStatusEvent(WaitResponseStatusEvent theEvent)
    {
        Debug.Log($"[{TAG}][OnWaitResponseStatusEvent][Entry]");
        // The event's flag chooses between showing and hiding the wait indicator on the current
        // panel.
        if (theEvent.isShow)
        {
            currentChatUIController.DisplayWaitResponse();
        }
        else
        {
            currentChatUIController.HideWaitResponse();
        }
        Debug.Log($"[{TAG}][OnWaitResponseStatusEvent][Leave]");
    }

    /// <summary>
    /// Resets queues and audio, then wipes the current panel and shows its greeting, so the new
    /// solution starts from an empty chat.
    /// </summary>
    private void OnChangeAssistantSolutionEvent(ChangeAssistantSolutionEvent theEvent)
    {
        ClearResponseData();
        ResetAvatarAnimationAndStopAudio();
        currentChatUIController.Clear();
        currentChatUIController.DisplayGreeting();
    }
    #endregion 

    /// <summary>
    /// Does nothing until a guide avatar exists, so the key has no effect outside guide mode or
    /// while a character is still loading. Every panel, audio object and the avatar are destroyed;
    /// Unity removes them only at the end of the frame, so they still exist while the stop event
    /// below is raised. The selection is saved and the assistant controller reinitialised before
    /// panels are rebuilt, and the panel is rebuilt before the character because the load callbacks
    /// reposition guideUIContent.chatPanel.
    /// </summary>
    private void SwitchNpcNext()
    {
        if (null == guideUIContent.avatar)
        {
            return;
        }
        if (voiceCommandUIContent.chatPanel != null)
        {
            Destroy(voiceCommandUIContent.chatPanel);
        }
        if (voiceCommandUIContent.audioSource != null)
        {
            Destroy(voiceCommandUIContent.audioSource.gameObject);
        }
        if (guideUIContent.chatPanel != null)
        {
            Destroy(guideUIContent.chatPanel);
        }
        if (guideUIContent.audioSource != null)
        {
            Destroy(guideUIContent.audioSource.gameObject);
        }
        if (guideUIContent.avatar != null)
        {
            Destroy(guideUIContent.avatar);
        }
        // OnStopAssistantConversationEvent, given false, targets the guide panel and sends
        // NpcResetToStartEvent.
        EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
        ChangeToNextNpc();
        AssistantManager.instance.SaveCurSelectedNpcDataByRoomToken(currentNpc);
        AssistantManager.instance.ReInitAssistantController();
        InitChatPanel();
        SwitchAvatarAndAudioSource(currentNpc);
    }

    /// <summary>
    /// Same teardown and rebuild as SwitchNpcNext, stepping through the character list backwards.
    /// </summary>
    private void SwitchNpcPrevious()
    {
        if (null == guideUIContent.avatar)
        {
            return;
        }
        if (voiceCommandUIContent.chatPanel != null)
        {
            Destroy(voiceCommandUIContent.chatPanel);
        }
        if (voiceCommandUIContent.audioSource != null)
        {
            Destroy(voiceCommandUIContent.audioSource.gameObject);
        }
        if (guideUIContent.chatPanel != null)
        {
            Destroy(guideUIContent.chatPanel);
        }
        if (guideUIContent.audioSource != null)
        {
            Destroy(guideUIContent.audioSource.gameObject);
        }
        if (guideUIContent.avatar != null)
        {
            Destroy(guideUIContent.avatar);
        }
        EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
        ChangeToPreviousNpc();
        AssistantManager.instance.SaveCurSelectedNpcDataByRoomToken(currentNpc);
        AssistantManager.instance.ReInitAssistantController();
        InitChatPanel();
        SwitchAvatarAndAudioSource(currentNpc);
    }

    /// <summary>
    /// Cycles BlackJacketMale, CartoonishMale, CartoonishFemale, AltatroPod, then back to
    /// BlackJacketMale. DefaultMale, DefaultFemale and any type not listed all move to
    /// BlackJacketMale. The result is written back to the manager.
    /// </summary>
    private void ChangeToNextNpc()
    {
        switch (currentNpc)
        {
            case AssistantManager.NpcCharacterType.DefaultMale:
            case AssistantManager.NpcCharacterType.DefaultFemale:
                currentNpc = AssistantManager.NpcCharacterType.BlackJacketMale;
                break;
            case AssistantManager.NpcCharacterType.BlackJacketMale:
                currentNpc = AssistantManager.NpcCharacterType.CartoonishMale;
                break;
            case AssistantManager.NpcCharacterType.CartoonishMale:
                currentNpc = AssistantManager.NpcCharacterType.CartoonishFemale;
                break;
            case AssistantManager.NpcCharacterType.CartoonishFemale:
                currentNpc = AssistantManager.NpcCharacterType.AltatroPod;
                break;
            case AssistantManager.NpcCharacterType.AltatroPod:
                currentNpc = AssistantManager.NpcCharacterType.BlackJacketMale;
                break;
            default:
                currentNpc = AssistantManager.NpcCharacterType.BlackJacketMale;
                break;
        }
        AssistantManager.instance.CurrentUsingNpcCharacterType = currentNpc;
        Debug.Log($"[{TAG}][ChangeToNextNpc] Changed AssistantManager.instance.CurrentUsingNpcCharacter: {AssistantManager.instance.CurrentUsingNpcCharacterType.ToString()}");
    }

    /// <summary>
    /// Reverse of ChangeToNextNpc: CartoonishFemale goes to CartoonishMale, BlackJacketMale wraps
    /// to AltatroPod. DefaultMale and DefaultFemale go to AltatroPod, while any type not listed
    /// goes to BlackJacketMale.
    /// </summary>
    private void ChangeToPreviousNpc()
    {
        switch (currentNpc)
        {
            case AssistantManager.NpcCharacterType.DefaultMale:
            case AssistantManager.NpcCharacterType.DefaultFemale:
                currentNpc = AssistantManager.NpcCharacterType.AltatroPod;
                break;
            case AssistantManager.NpcCharacterType.BlackJacketMale:
                currentNpc = AssistantManager.NpcCharacterType.AltatroPod;
                break;
            case AssistantManager.NpcCharacterType.CartoonishMale:
                currentNpc = AssistantManager.NpcCharacterType.BlackJacketMale;
                break;
            case AssistantManager.NpcCharacterType.CartoonishFemale:
                currentNpc = AssistantManager.NpcCharacterType.CartoonishMale;
                break;
            case AssistantManager.NpcCharacterType.AltatroPod:
                currentNpc = AssistantManager.NpcCharacterType.CartoonishFemale;
                break;
            default:
                currentNpc = AssistantManager.NpcCharacterType.BlackJacketMale;
                break;
        }
        AssistantManager.instance.CurrentUsingNpcCharacterType = currentNpc;
        Debug.Log($"[{TAG}][ChangeToNextNpc] Changed AssistantManager.instance.CurrentUsingNpcCharacter: {AssistantManager.instance.CurrentUsingNpcCharacterType.ToString()}");
    }

    /// <summary>
    /// The panels are created before the character because the character's load callback moves the
    /// guide panel.
    /// </summary>
    private void InitUI()
    {
        Debug.Log($"[{TAG}][InitUI][Entry]");
        InitChatPanel();

        int savedNpcType = AssistantManager.instance.LoadSavedSelectedNpcDataByRoomToken();
        // -1 means nothing is saved for this room and the default stays; any other value is cast
        // straight to the enum.
        if (savedNpcType != -1)
        {
            currentNpc = (AssistantManager.NpcCharacterType)savedNpcType;
            AssistantManager.instance.CurrentUsingNpcCharacterType = currentNpc;
        }
        SwitchAvatarAndAudioSource(currentNpc);
        Debug.Log($"[{TAG}][InitUI][Leave]");
    }

    /// <summary>
    /// Both modes can be active together, giving two panels. Each panel starts hidden and is shown
    /// only by the start coroutine. The guide panel is created only when guide NPC settings exist.
    /// </summary>
    private void InitChatPanel()
    {
        Debug.Log($"[{TAG}][InitChatPanel][Entry]");
        if (AssistantManager.instance.IsVoiceCommandMode)
        {
            voiceCommandUIContent.chatPanel = Instantiate(voiceCommandChatUIViewerPC);
            // A missing controller is only logged; the code continues and the controller field
            // ends up null.
            if (voiceCommandUIContent.chatPanel.GetComponent<ChatUIPCViewerController>() == null)
            {
                Debug.Log($"[AssistantUIController] voiceCommandUIContent.chatPanel.GetComponent<ChatUIPCViewerController>() == null");
            }
            voiceCommandUIContent.chatUIPCViewerController = voiceCommandUIContent.chatPanel.GetComponent<ChatUIPCViewerController>();

            voiceCommandUIContent.chatPanel.SetActive(false);
        }

        if (AssistantManager.instance.IsGuideMode && AssistantManager.instance.CurrentAssistantNpcSetting != null)
        {
            guideUIContent.chatPanel = Instantiate(guideChatUIViewerPC);
            guideUIContent.chatUIPCViewerController = guideUIContent.chatPanel.GetComponent<ChatUIPCViewerController>();
            guideUIContent.chatPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Same spawning as SwitchAvatarAndAudioSource, but the character type comes from the current
    /// guide settings and is written back to currentNpc and the manager.
    /// </summary>
    private void InitAvatarAndAudioSource()
    {
        Debug.Log($"[{TAG}][InitAvatarAndAudioSource][Entry]");
        if (AssistantManager.instance.IsVoiceCommandMode)
        {
            GameObject audioObject = Instantiate(voiceCommandAudioSourcePrefab);
            voiceCommandUIContent.audioSource = audioObject.GetComponent<AudioSource>();
            voiceCommandUIContent.assistantAudioController = audioObject.GetComponent<AssistantAudioController>();
        }

        if (AssistantManager.instance.IsGuideMode)
        {
            AssistantNpcSettings npcSetting = AssistantManager.instance.CurrentAssistantNpcSetting;
            if (npcSetting != null)
            {
                Debug.Log($"[{TAG}][InitAvatarAndAudioSource] Init Guide Assistant, npc character: {npcSetting.NpcCharacterType}");
                currentNpc = npcSetting.NpcCharacterType;
                AssistantManager.instance.CurrentUsingNpcCharacterType = currentNpc;
                // Types below 100 are passed as an integer to the avatar creator and finish in
                // OnAvatarLoaded; 100 and above go to the non-human generator, whose inline
                // callback does the same panel placement without adding an NPC controller.
                if ((int)npcSetting.NpcCharacterType < 100)
                {
                    VRMeetingAvatarCreatorManager.instance.GenerateNpcAvatar((int)npcSetting.NpcCharacterType, npcSetting.GuidePosition, npcSetting.GuideRotation, OnAvatarLoaded, OnAvatarLoadFailed);
                }
                else
                {
                    AssistantManager.instance.GenerateNonHumanNpcCharacter(npcSetting.NpcCharacterType, npcSetting.GuidePosition, npcSetting.GuideRotation,
                        (GameObject characterObj) =>
                        {
                            Debug.Log($"[{TAG}][InitAvatarAndAudioSource] avatarBase init success: {npcSetting.NpcCharacterType}");
                            guideUIContent.avatar = characterObj;
                            guideUIContent.audioSource = characterObj.GetComponent<AudioSource>();
                            // Parent, set the local pose, then unparent: the panel gets a pose
                            // relative to the character but does not follow it afterwards.
                            guideUIContent.chatPanel.transform.SetParent(characterObj.transform);
                            guideUIContent.chatPanel.transform.localPosition = ChatPanelToAvatarOffset;
                            guideUIContent.chatPanel.transform.localEulerAngles = ChatPanelToAvatarRotation;
                            guideUIContent.chatPanel.transform.SetParent(null);
                        },
                        () =>
                        {
                            Debug.LogError($"[{TAG}][InitAvatarAndAudioSource] Generate npc character failed: {npcSetting.NpcCharacterType}");
                        });
                }
            }
        }
    }

    /// <summary>
    /// Spawns the voice-command audio object and, in guide mode, the character of the given type at
    /// the guide position and rotation from the current NPC settings. No guide character is created
    /// when those settings are null.
    /// </summary>
    private void SwitchAvatarAndAudioSource(AssistantManager.NpcCharacterType npcCharacterType)
    {
        Debug.Log($"[{TAG}][SwitchAvatarAndAudioSource][Entry]");

        if (AssistantManager.instance.IsVoiceCommandMode)
        {
            // A new audio object is instantiated on every call; the switch methods destroy the
            // previous one before calling this.
            GameObject audioObject = Instantiate(voiceCommandAudioSourcePrefab);
            voiceCommandUIContent.audioSource = audioObject.GetComponent<AudioSource>();
            voiceCommandUIContent.assistantAudioController = audioObject.GetComponent<AssistantAudioController>();
        }

        if (AssistantManager.instance.IsGuideMode)
        {
            Debug.Log($"[{TAG}][SwitchAvatarAndAudioSource] Init Guide Assistant, npc character: {npcCharacterType}");
            AssistantNpcSettings npcSetting = AssistantManager.instance.CurrentAssistantNpcSetting;
            if (npcSetting != null)
            {
                // Same split as in InitAvatarAndAudioSource: below 100 goes to the avatar creator,
                // 100 and above to the non-human generator.
                if ((int)npcCharacterType < 100)
                {
                    VRMeetingAvatarCreatorManager.instance.GenerateNpcAvatar((int)npcCharacterType, npcSetting.GuidePosition, npcSetting.GuideRotation, OnAvatarLoaded, OnAvatarLoadFailed);
                }
                else
                {
                    AssistantManager.instance.GenerateNonHumanNpcCharacter(npcCharacterType, npcSetting.GuidePosition, npcSetting.GuideRotation,
                        (GameObject characterObj) =>
                        {
                            Debug.Log($"[{TAG}][SwitchAvatarAndAudioSource] avatarBase init success: {npcCharacterType}");
                            guideUIContent.avatar = characterObj;
                            guideUIContent.audioSource = characterObj.GetComponent<AudioSource>();
                            guideUIContent.chatPanel.transform.SetParent(characterObj.transform);
                            guideUIContent.chatPanel.transform.localPosition = ChatPanelToAvatarOffset;
                            guideUIContent.chatPanel.transform.localEulerAngles = ChatPanelToAvatarRotation;
                            guideUIContent.chatPanel.transform.SetParent(null);
                        },
                        () =>
                        {
                            Debug.LogError($"[{TAG}][SwitchAvatarAndAudioSource] Generate npc character failed: {npcSetting.NpcCharacterType}");
                        });
                }
            }
        }
    }

    /// <summary>
    /// Callback for characters built by the avatar creator: records the avatar and its AudioSource,
    /// adds VRMeetingNpcController, and places the guide panel with the same parent-then-unparent
    /// step as the non-human path.
    /// </summary>
    private void OnAvatarLoaded(AvatarBase avatarBase)
    {
        Debug.Log($"[{TAG}][OnAvatarLoaded] avatarBase init success.");
        guideUIContent.avatar = avatarBase.gameObject;
        guideUIContent.audioSource = avatarBase.gameObject.GetComponent<AudioSource>();

        guideUIContent.avatar.AddComponent<VRMeetingNpcController>();
        guideUIContent.chatPanel.transform.SetParent(avatarBase.gameObject.transform);
        guideUIContent.chatPanel.transform.localPosition = ChatPanelToAvatarOffset;
        guideUIContent.chatPanel.transform.localEulerAngles = ChatPanelToAvatarRotation;
        guideUIContent.chatPanel.transform.SetParent(null);
    }

    /// <summary>
    /// Only logs; the avatar and audio source stay null, so the switch keys stay inactive.
    /// </summary>
    private void OnAvatarLoadFailed(string errorMsg)
    {
        Debug.LogError($"[{TAG}][OnAvatarLoadFailed] errorMsg: {errorMsg}");
    }

    /// <summary>
    /// Waits for UpdateUITransform so the voice-command pose is fresh before the panel is moved.
    /// The voice-command branch is checked first if both assistants report started. Any earlier
    /// response loop is stopped before a new one starts, so at most one loop reads responseInfo at
    /// a time.
    /// </summary>
    private IEnumerator OnStartAssistantConversationEvent()
    {
        yield return UpdateUITransform();
        if (AssistantManager.instance.IsVoiceCommandStart)
        {
            // the UI always follows the user, has no avatar.
            voiceCommandUIContent.chatPanel.transform.localPosition = voiceCommandChatPanelPosition;
            voiceCommandUIContent.chatPanel.transform.localRotation = Quaternion.Euler(voiceCommandChatPanelRotation);
            currentChatUIController.DisplayGreeting();
            voiceCommandUIContent.chatPanel.SetActive(true);
        }
        else if (AssistantManager.instance.IsGuideStart)
        {
            // The guide panel shows the guide assistant type as its solution name rather than a
            // greeting.
            currentChatUIController.UpdateSolutionName(AssistantManager.instance.GetGuideAssistantType.ToString());
            guideUIContent.chatPanel.SetActive(true);
        }

        if (null != showChatResponseEnumerator)
        {
            StopCoroutine(showChatResponseEnumerator);
            showChatResponseEnumerator = null;
        }
        showChatResponseEnumerator = StartShowUIResponse();
        StartCoroutine(showChatResponseEnumerator);
        startAssistantConversationEnumerator = null;
    }

    /// <summary>
    /// Places the panel two units ahead of the head along the eye's forward direction. With the
    /// head at (0, 1.6, 0) looking level along +Z, the panel goes to (0, 1.6, 2) with yaw 180; in
    /// VR mode its height becomes 1.6 + 0.30 = 1.9. Leaves the stored pose untouched when voice
    /// commands are not started.
    /// </summary>
    private IEnumerator UpdateUITransform()
    {
        if (!AssistantManager.instance.IsVoiceCommandStart)
        {
            yield break;
        }

        Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
        Vector3 uiPosition = headPosition + VRSystem.instance.HmdManager.CameraEyeObj.transform.forward * 2.0f;
        // Adding 180 degrees to the head's yaw turns the panel to face the user.
        float y = VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y + 180f;
        Vector3 uiRotation = new Vector3(0, y, 0);
        voiceCommandChatPanelRotation = uiRotation;
        // In VR the height follows the head plus a fixed offset, so looking up or down does not
        // raise or lower the panel.
        if (deviceModeType == DeviceModeType.VRMODE)
        {
            voiceCommandChatPanelPosition = new Vector3(uiPosition.x, (headPosition.y + CHATPANEL_VR_HEIGHT_OFFSET), uiPosition.z);
        }
        else
        {
            voiceCommandChatPanelPosition = uiPosition;
        }
    }

    /// <summary>
    /// Runs until stopped from outside; each pass handles at most one queued item, in order of
    /// priority.
    /// </summary>
    private IEnumerator StartShowUIResponse()
    {
        Debug.Log($"[{TAG}][ShowUIResponse][Entry]");
        while (true)
        {
            // Yields a frame while every queue is empty, so the loop polls once per frame.
            if (!responseInfo.IsAnyResponseAvailable)
            {
                yield return null;
            }
            else if (responseInfo.GetQuestionTextResponseCount() > 0)
            {
                // Questions come before any answer. This branch and the text branch do not yield,
                // so all queued questions and texts are shown within the same frame before audio
                // is considered.
                ResponseInfo.QuestionInfo question = responseInfo.TryDequeueQuestionText();
                Debug.Log($"[{TAG}][ShowUIResponse] Display Question Content: {question.QuestionText}");
                Debug.Log($"[{TAG}][ShowUIResponse] Display Question ID: {question.QuestionId}");
                currentChatUIController.DisplayQuestionContent(question.QuestionId, question.QuestionText);
                // Raised once for each question shown.
                EventBus.TriggerEvent(new VoiceSentToServerEvent());
            }
            else if (responseInfo.GetAnswerTextResponseCount() > 0)
            {
                string chatContent = responseInfo.TryDequeueAnswerText();
                // A null or empty answer text is dropped without touching the panel.
                if(String.IsNullOrEmpty(chatContent))
                {
                    Debug.Log($"[{TAG}][DisplayAndPlayResponse] chatContent is null.");
                }
                else
                {
                    currentChatUIController.DisplayChatUIContent(chatContent);
                }
            }
            else
            {
                // Audio is handled last and one clip per pass: the loop waits until the current
                // clip ends, plays the next one, then yields a frame.
                yield return WaitForAudioToFinishPlaying();
                DisplayAndPlayResponse();
                yield return null;
            }
        }
    }

    /// <summary>
    /// Returns at once when neither assistant reports started.
    /// </summary>
    private IEnumerator WaitForAudioToFinishPlaying()
    {
        Debug.Log($"[{TAG}][WaitForAudioToFinishPlaying][Entry]");
        if (AssistantManager.instance.IsVoiceCommandStart)
        {
            yield return new WaitUntil(() => !voiceCommandUIContent.audioSource.isPlaying);
        }
        else if (AssistantManager.instance.IsGuideStart)
        {
            yield return new WaitUntil(() => !guideUIContent.audioSource.isPlaying);
        }
        Debug.Log($"[{TAG}][WaitForAudioToFinishPlaying][Leave]");
    }

    /// <summary>
    /// A null clip means nothing was queued and nothing plays. The bytes are parsed as WAV data;
    /// guide replies go to the NPC by event, and voice-command replies play through the
    /// AssistantAudioController.
    /// </summary>
    private void DisplayAndPlayResponse()
    {
        Debug.Log($"[{TAG}][DisplayAndPlayResponse][Entry]");
        // display and play chat audio
        byte[] chatAudio = responseInfo.TryDequeueAnswerAudio();
        if (chatAudio == null)
        {
            Debug.Log($"[{TAG}][DisplayAndPlayResponse] chatAudio is null.");
            return;
        }

        AudioClip audioClip = WaveFile.ParseWAV("chatAudio", chatAudio);
        if (AssistantManager.instance.IsGuideStart)
        {
            EventBus.TriggerEvent(new NpcReceiveAudioClipEvent(audioClip));
        }
        else if (AssistantManager.instance.IsVoiceCommandStart)
        {
            voiceCommandUIContent.assistantAudioController.PlayAudioSource(audioClip);
        }
        Debug.Log($"[{TAG}][DisplayAndPlayResponse][Leave]");
    }

    /// <summary>
    /// The coroutines are stopped first so the response loop cannot take or show items while the
    /// queues and the panel are being cleared.
    /// </summary>
    private void ResetChatUI(bool isVoiceCommand)
    {
        Debug.Log($"[{TAG}][ResetChatUI][Entry]");
        StopResponseCoroutine();
        ClearResponseData();
        ClearChatUI(isVoiceCommand);
        ClearAudioSource(isVoiceCommand);
        Debug.Log($"[{TAG}][ResetChatUI][Leave]");
    }

    /// <summary>
    /// Stops both the start coroutine and the response loop and nulls their handles, so a later
    /// start begins from scratch.
    /// </summary>
    private void StopResponseCoroutine()
    {
        Debug.Log($"[{TAG}][StopShowUIEnumerator][Entry]");
        if (null != startAssistantConversationEnumerator)
        {
            StopCoroutine(startAssistantConversationEnumerator);
            startAssistantConversationEnumerator = null;
        }

        if (null != showChatResponseEnumerator)
        {
            StopCoroutine(showChatResponseEnumerator);
            showChatResponseEnumerator = null;
        }
        Debug.Log($"[{TAG}][StopShowUIEnumerator][Leave]");
    }

    private void ClearResponseData()
    {
        Debug.Log($"[{TAG}][ClearResponseState][Entry]");
        responseInfo.Clear();
        Debug.Log($"[{TAG}][ClearResponseState][Leave]");
    }

    /// <summary>
    /// The flag decides which panel is hidden, but the clear goes to whichever controller is
    /// current.
    /// </summary>
    private void ClearChatUI(bool isVoiceCommand)
    {
        Debug.Log($"[{TAG}][ClearChatUI][Entry]");
        //reset chat ui
        if (isVoiceCommand)
        {
            voiceCommandUIContent.chatPanel.SetActive(false);
        }
        else
        {
            guideUIContent.chatPanel.SetActive(false);
        }

        if (null != currentChatUIController)
        {
            currentChatUIController.Clear();
        }
        Debug.Log($"[{TAG}][ClearChatUI][Leave]");
    }

    /// <summary>
    /// Chooses the audio to stop from the flag it is given, whereas
    /// ResetAvatarAnimationAndStopAudio asks the manager which assistant is started.
    /// </summary>
    private void ClearAudioSource(bool isVoiceCommand)
    {
        Debug.Log($"[{TAG}][ClearAudioSource][Entry]");

        if (isVoiceCommand)
        {
            voiceCommandUIContent.assistantAudioController.StopAudioSource();
        }
        else
        {
            EventBus.TriggerEvent(new NpcResetToStartEvent());
        }
        Debug.Log($"[{TAG}][ClearAudioSource][Leave]");
    }

    /// <summary>
    /// Guide mode resets the NPC by event; voice-command mode stops the audio controller. Nothing
    /// happens when neither is started.
    /// </summary>
    private void ResetAvatarAnimationAndStopAudio()
    {
        Debug.Log($"[{TAG}][ResetAvatarAnimationAndStopAudio][Entry]");
        if (AssistantManager.instance.IsGuideStart)
        {
            EventBus.TriggerEvent(new NpcResetToStartEvent());
        }
        else if (AssistantManager.instance.IsVoiceCommandStart)
        {
            voiceCommandUIContent.assistantAudioController.StopAudioSource();
        }
        Debug.Log($"[{TAG}][ResetAvatarAnimationAndStopAudio][Leave]");
    }

    /// <summary>
    /// Reads each pair of bytes as a signed 16-bit sample in the platform's byte order and scales
    /// it to about -1..1, so the byte count must be even. On a little-endian machine the bytes
    /// 0x00, 0x40 give 16384, which becomes 0.5.
    /// </summary>
    private float[] ConvertByteToFloat(byte[] bytes)
    {
        float[] floats = new float[bytes.Length / 2];
        for (int i = 0; i < bytes.Length; i += 2)
        {
            short value = System.BitConverter.ToInt16(bytes, i);
            floats[i / 2] = value / 32768f;
        }
        return floats;
    }

    /// <summary>
    /// Refreshes the guide panel's solution name only while the guide assistant is started.
    /// </summary>
    public void UpdateSolutionName()
    {
        if (AssistantManager.instance.IsGuideStart)
        {
            currentChatUIController.UpdateSolutionName(AssistantManager.instance.GetGuideAssistantType.ToString());
        }
    }

    /// <summary>
    /// Shows the wait-for-solution state only while the guide assistant is started.
    /// </summary>
    public void DisplayWaitSolution()
    {
        Debug.Log($"[{TAG}][DisplayWaitSolution][Entry]");
        if (AssistantManager.instance.IsGuideStart)
        {
            currentChatUIController.DisplayWaitSolution();
        }
        Debug.Log($"[{TAG}][DisplayWaitSolution][Leave]");
    }

    /// <summary>
    /// A missing audio source counts as stopped. Only the assistant the manager reports as started
    /// is checked, voice commands first.
    /// </summary>
    private void CheckAudioSourceState()
    {
        if (isStartAssistantConversation)
        {
            if (AssistantManager.instance.IsVoiceCommandStart)
            {
                if (voiceCommandUIContent.audioSource == null || !voiceCommandUIContent.audioSource.isPlaying)
                {
                    IsStopPlayAudio = true;
                }
                else
                {
                    IsStopPlayAudio = false;
                }
            }
            else if (AssistantManager.instance.IsGuideStart)
            {
                if (guideUIContent.audioSource == null || !guideUIContent.audioSource.isPlaying)
                {
                    IsStopPlayAudio = true;
                }
                else
                {
                    isStopPlayAudio = false;
                }
            }
        }
    }
}
