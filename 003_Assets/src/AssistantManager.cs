/*
 * Coordinates a voice assistant in the current scene. On each scene load it detects the device
 * mode, creates one assistant controller from one of three solution prefabs and a UI controller,
 * and records which solution the guide uses. Every frame, TriggerConversation reads keys and the
 * left application-menu button, then starts or stops guide and voice-command sessions by raising
 * events on the EventBus. The manager's own handlers for those events pick the current controller,
 * mute local voice chat and stream the recorded microphone clip to that controller from a
 * coroutine. Tab cycles the solution through the ChangeAssistantSolution coroutine, and input
 * polling is suspended while it runs. Public helpers move the user to portal rooms listed in a
 * RoomDatabase asset, spawn pod NPC prefabs and store a per-room NPC choice in PlayerPrefs.
 */
using System.Collections;
using CommonComponent;
using ViverseSuperAppPortalTransitToOtherRoomEvent = VRMeeting.Altatro.Events.ViverseUseSuperAppPortalTransitToOtherRoomEvent;
using LocalMicMuteEvent = VRMeeting.Events.LocalMic.LocalMicMuteEvent;
using LocalMicUnmuteEvent = VRMeeting.Events.LocalMic.LocalMicUnmuteEvent;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRMeeting;
using VRMeeting.Assistant;
using VRMeeting.Events;
using VRMeeting.Events.Assistant;
using VRMeeting.Events.HostControl;
using VRMeeting.UI;
using VRMeeting.Altatro.Portal;

using VRMeeting.NoneVR.UICanvas;

public class AssistantManager : MonoBehaviour
{
    protected const string TAG = "AssistantManager";

    /// <summary>
    /// Real-time seconds between microphone updates in StartGetAudio while voice command or the
    /// Inworld guide is active. At 0.025 s that is at most 40 updates per second, and the rate does
    /// not depend on frame rate or time scale.
    /// </summary>
    private const float PACKET_SEND_INTERVAL = 0.025f;

    /// <summary>
    /// The three solution prefabs below are instantiated by InitSolution and
    /// ChangeAssistantSolution. Each must carry a component implementing IAssistantController,
    /// which GetComponent fetches right after instantiation.
    /// </summary>
    [Header("Assistant Solution")]
    [SerializeField]
    private GameObject inworldAssistant;

    [SerializeField]
    private GameObject solveRelAssistant;

    [SerializeField]
    private GameObject inHouseAssistant;

    /// <summary>
    /// A fresh copy of this prefab is instantiated by Init on every scene load, and its
    /// AssistantUIController replaces the previous reference.
    /// </summary>
    [Header("Assistant UI")]
    [SerializeField]
    private GameObject assistantUIControllerPrefab;

    /// <summary>
    /// Read in Awake to decide whether OnSceneLoaded is subscribed at all. When false, the
    /// scene-load path that builds controllers never runs from this class, and InitSolution also
    /// skips its voice-command branch.
    /// </summary>
    [Header("Voice Command Assistant")]
    [SerializeField]
    private bool isVoiceCommandMode = true;

    [HideInInspector]
    private bool hasVoiceCommandAvatar;

    [HideInInspector]
    private bool isVoiceCommandAutoGreeting = true;

    /// <summary>
    /// The Inspector value is copied in Awake as the baseline. InitSolution restores that baseline
    /// and then forces it to match guideAssistantType, and Tab rotates it at run time.
    /// </summary>
    [SerializeField]
    private AssistantType voiceCommandAssistantType;

    /// <summary>
    /// Guide features also need an AssistantNpcSettings in the loaded scene. Every guide check
    /// tests both this flag and currentAssistantNpcSetting.
    /// </summary>
    [Header("Guide Assistant")]
    [SerializeField]
    private bool isGuideMode = true;

    [HideInInspector]
    private bool hasGuideAvatar = true;

    [HideInInspector]
    private bool isGuideAutoGreeting;

    [SerializeField]
    private AssistantType guideAssistantType;

    /// <summary>
    /// Indexed by the NpcCharacterType value minus 100, so element 0 is the pod type.
    /// GenerateNonHumanNpcCharacter rejects indices outside the array.
    /// </summary>
    [SerializeField]
    private GameObject[] nonHumanNpcCharacterPrefabs;

    [SerializeField]
    private GameObject aiChatPanelPrefab;

    /// <summary>
    /// Values below 100 are not handled by GenerateNonHumanNpcCharacter. AltatroPod shares the
    /// value 100 with ViversePod, so both resolve to the same prefab slot. NotDefined (-1) matches
    /// the value that LoadSavedSelectedNpcDataByRoomToken returns when nothing is stored.
    /// </summary>
    public enum NpcCharacterType
    {
        NotDefined = -1,

        DefaultMale = 0,
        DefaultFemale = 1,

        BlackJacketMale = 2,
        CartoonishMale = 3,
        CartoonishFemale = 4,

        ViversePod = 100,
        AltatroPod = ViversePod
    }

    /// <summary>
    /// Reset to NotDefined on every scene load, then copied from the scene's AssistantNpcSettings
    /// when one exists.
    /// </summary>
    public NpcCharacterType CurrentUsingNpcCharacterType = NpcCharacterType.NotDefined;

    /// <summary>
    /// Non-null only while the loaded scene contains an AssistantNpcSettings. Guide start, Tab
    /// switching and guide setup all require it.
    /// </summary>
    private AssistantNpcSettings currentAssistantNpcSetting;

    /// <summary>
    /// Handle to the running StartGetAudio coroutine. It is stopped and cleared before any restart,
    /// solution change or destroy, so at most one tracked audio loop feeds the controller.
    /// </summary>
    private IEnumerator getAudioEnumerator;

    /// <summary>
    /// Handle to the running ChangeAssistantSolution coroutine, so a new Tab press restarts the
    /// switch instead of running two at once.
    /// </summary>
    private IEnumerator changeSolutionEnumerator;

    /// <summary>
    /// Stays NONE until the first OnSceneLoaded. While NONE, TriggerConversation ignores all input.
    /// </summary>
    private DeviceModeType deviceModeType = DeviceModeType.NONE;

    /// <summary>
    /// Mirrors the local mic mute events. When true, StartConversation leaves the voice-chat mute
    /// state untouched.
    /// </summary>
    private bool isMute;

    private bool isClickToConversation;

    /// <summary>
    /// True from a start event until a stop event or app resume. StartGetAudio loops only while it
    /// stays true.
    /// </summary>
    private bool isStartConversation;


    /// <summary>
    /// Set just before a Tab switch is raised and cleared at the end of ChangeAssistantSolution.
    /// While true, Update does not poll input.
    /// </summary>
    private bool isChangeSolution;

    /// <summary>
    /// The guide and voice-command session flags are treated as exclusive: TriggerConversation
    /// refuses to toggle one while the other is true.
    /// </summary>
    private bool isGuideStart;

    private bool isVoiceCommandStart;

    /// <summary>
    /// Inspector baselines captured in Awake. InitSolution restores them on every scene load, so a
    /// type rotated with Tab does not carry into the next scene.
    /// </summary>
    private AssistantType initVoiceCommandAssistantType;

    private AssistantType initGuideAssistantType;

    /// <summary>
    /// Recorded clip cached by StartGetAudio and fetched again only while null.
    /// </summary>
    private AudioClip mic;

    /// <summary>
    /// Last solution object instantiated. Each new instantiation overwrites the reference.
    /// </summary>
    private GameObject solutionAssistantObj;

    /// <summary>
    /// After InitSolution matches a known guide type, exactly one of these three flags is true.
    /// They choose the guide controller in OnStartAssistantConversationEvent and the send pacing in
    /// StartGetAudio.
    /// </summary>
    private bool isInworldGuide;

    private bool isSolveRelGuide;

    private bool isInHouseGuide;
    /// <summary>
    /// Found lazily by MutePhotonAudio on first use and cached afterwards.
    /// </summary>
    private VRMeetingVoiceChatManager vrMeetingVoiceChatManager;
    /// <summary>
    /// Controller that receives SessionConnect and audio. It is reassigned by InitSolution, by
    /// start events and by ChangeAssistantSolution.
    /// </summary>
    private IAssistantController currentAssistantController;
    private AssistantUIController assistantUIController;

    /// <summary>
    /// Per-solution controller cache. InitSolution keeps only the one it creates and nulls the
    /// other two, and ChangeAssistantSolution reuses a cached controller or instantiates a new one.
    /// </summary>
    private IAssistantController inworldAssistantController;

    private IAssistantController solveRelAssistantController;

    private IAssistantController inHouseAssistantController;

    private static AssistantManager _instance;

    /// <summary>
    /// Loaded from Resources in Start. TransitToRoom looks up rooms by name in its PortalRooms.
    /// </summary>
    private RoomDatabase roomDatabase;

    public bool IsGuideStart
    {
        get => isGuideStart;
        set => isGuideStart = value;
    }

    public bool IsVoiceCommandStart
    {
        get => isVoiceCommandStart;
        set => isVoiceCommandStart = value;
    }

    /// <summary>
    /// Lazy singleton lookup. The first access searches the scene with FindObjectOfType and caches
    /// the hit. If nothing is found it logs an error and returns null, and later accesses search
    /// again.
    /// </summary>
    public static AssistantManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AssistantManager)) as AssistantManager;

                if (_instance == null)
                {
                    Debug.LogError("AssistantManager " +
                       "There need to be one active AssistantManager script on a GameObject in your scene.");
                }
            }

            return _instance;
        }
    }

    public bool IsStartConversation
    {
        get => isStartConversation;
    }

    public bool IsVoiceCommandMode { get => isVoiceCommandMode; }
    public bool IsGuideMode { get => isGuideMode; }
    public bool IsVoiceCommandAutoGreeting { get => isVoiceCommandAutoGreeting; }
    public bool IsGuideAutoGreeting { get => isGuideAutoGreeting; }
    public DeviceModeType GetDeviceModeType
    {
        get => deviceModeType;
    }
    public AssistantType GetVoiceCommandAssistantType
    {
        get => voiceCommandAssistantType;
    }

    public AssistantType GetGuideAssistantType
    {
        get => guideAssistantType;
    }

    public AssistantUIController AssistantUIController
    {
        get => assistantUIController;
    }

    public AssistantNpcSettings CurrentAssistantNpcSetting { get => currentAssistantNpcSetting; }

    /// <summary>
    /// The sceneLoaded subscription is tied to isVoiceCommandMode here, and OnDestroy removes it
    /// under the same test.
    /// </summary>
    private void Awake()
    {
        if (isVoiceCommandMode)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        // Keeping the Inspector types lets InitSolution undo Tab rotations on each scene load.
        initVoiceCommandAssistantType = voiceCommandAssistantType;
        initGuideAssistantType = guideAssistantType;
    }
    private void Start()
    {

        // The asset path is relative to a Resources folder. A missing asset is only logged here,
        // and TransitToRoom later logs and relies on it.
        roomDatabase = Resources.Load<RoomDatabase>("AssistantRoomDatas/RoomDatabase");
        if (roomDatabase == null)
        {
            Debug.LogError($"[AssistantManager][Start] roomDatabase could not be loaded.");
        }
    }
    /// <summary>
    /// Each registration here has a matching removal in OnDisable, so a disabled manager receives
    /// no assistant, mic, portal or pause callbacks.
    /// </summary>
    private void OnEnable()
    {
        EventBus.StartListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
        EventBus.StartListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
        EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
        EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);
        EventBus.StartListeningEvent<ChangeAssistantSolutionEvent>(OnChangeAssistantSolutionEvent);
        EventBus.StartListeningEvent<ViverseSuperAppPortalTransitToOtherRoomEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomEvent);
        // Registered with the AssistantManager priority, and removed with the same priority and
        // callback in OnDisable.
        VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.AssistantManager, OnAppPause);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<StartAssistantConversationEvent>(OnStartAssistantConversationEvent);
        EventBus.StopListeningEvent<StopAssistantConversationEvent>(OnStopAssistantConversationEvent);
        EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
        EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);
        EventBus.StopListeningEvent<ChangeAssistantSolutionEvent>(OnChangeAssistantSolutionEvent);
        EventBus.StopListeningEvent<ViverseSuperAppPortalTransitToOtherRoomEvent>(OnViverseUseSuperAppPortalTransitToOtherRoomEvent);
        VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.AssistantManager, OnAppPause);
    }

    /// <summary>
    /// A pending solution switch suspends input so Tab, Space or Z cannot start or stop sessions
    /// against a controller that is being replaced.
    /// </summary>
    private void Update()
    {
        if (isChangeSolution)
        {
            return;
        }
        TriggerConversation();
    }

    private void OnDestroy()
    {
        Debug.Log($"[AssistantManager][OnDestroy] Entry");
        if (isVoiceCommandMode)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        // Ends the audio loop so it no longer calls into a controller after this object is gone.
        if (getAudioEnumerator != null)
        {
            StopCoroutine(getAudioEnumerator);
            getAudioEnumerator = null;
        }
        Debug.Log($"[AssistantManager][OnDestroy] Leave");
    }

    /// <summary>
    /// Spawns a pod-style NPC from the enum value. For example, ViversePod (100) gives index 0 and
    /// instantiates the first prefab, while DefaultFemale (1) gives -99 and calls only
    /// OnGenerateFailed. The new object is not parented, it is placed at the given position with
    /// Euler rotation, and it is handed to the caller through OnGenerateSucceed.
    /// </summary>
    public void GenerateNonHumanNpcCharacter(NpcCharacterType npcCharacter, Vector3 position, Vector3 rotation,
        System.Action<GameObject> OnGenerateSucceed, System.Action OnGenerateFailed)
    {
        var index = (int)npcCharacter - 100;
        if ((index < 0) || (index >= nonHumanNpcCharacterPrefabs.Length))
        {
            OnGenerateFailed?.Invoke();
            return;
        }
        var gameObject = Instantiate<GameObject>(nonHumanNpcCharacterPrefabs[index]);
        gameObject.transform.position = position;
        gameObject.transform.eulerAngles = rotation;
        OnGenerateSucceed?.Invoke(gameObject);        
    }

    /// <summary>
    /// Order matters here. The NPC setting is found first because InitSolution tests it for guide
    /// mode, and the device type is set before Init so input polling is enabled once controllers
    /// exist.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("[AssistantManager][OnSceneLoaded] change scene to: " + scene.name);

        currentAssistantNpcSetting = null;
        CurrentUsingNpcCharacterType = NpcCharacterType.NotDefined;
        // Uses whichever AssistantNpcSettings FindObjectOfType returns; a scene without one
        // disables guide features.
        var anNpcSetting = FindObjectOfType<AssistantNpcSettings>();

        if (anNpcSetting != null)
        {
            currentAssistantNpcSetting = anNpcSetting;
            CurrentUsingNpcCharacterType = currentAssistantNpcSetting.NpcCharacterType;
        }
        GetDeviceType();
        Init();
        ResetCheatingHotKeyPressed();
    }


    /// <summary>
    /// Chooses the controller for the session. For voice command, SolveRel and InHouse map to their
    /// controllers and any other type falls back to the Inworld controller. For a guide, the first
    /// true guide flag decides, and if none is set the previous controller stays.
    /// </summary>
    private void OnStartAssistantConversationEvent(StartAssistantConversationEvent theEvent)
    {
        if (!isStartConversation)
        {
            isStartConversation = true;
        }

        if (theEvent.isVoiceCommand)
        {
            currentAssistantController = voiceCommandAssistantType == AssistantType.SolveRel ? solveRelAssistantController
                : voiceCommandAssistantType == AssistantType.InHouse ? inHouseAssistantController : inworldAssistantController;
        }
        else
        {
            if (isInworldGuide)
            {
                currentAssistantController = inworldAssistantController;
            }
            else if (isSolveRelGuide)
            {
                currentAssistantController = solveRelAssistantController;
            }
            else if (isInHouseGuide)
            {
                currentAssistantController = inHouseAssistantController;
            }
        }
        
        // isStartConversation is always true at this point, so this connects the session and
        // starts streaming audio.
        StartConversation(isStartConversation);
    }

    private void OnStopAssistantConversationEvent(StopAssistantConversationEvent theEvent)
    {
        if (isStartConversation)
        {
            isStartConversation = false;
        }
        
        // Passes false, which stops the audio loop, disconnects the session and unmutes voice chat
        // when the local mic is not muted.
        StartConversation(isStartConversation);
    }

    private void OnLocalMicMuteEvent(VRMeeting.Events.LocalMic.LocalMicMuteEvent theEvent)
    {
        if (!isMute)
        {
            isMute = true;
        }
        Debug.Log($"[{TAG}][OnLocalMicMuteEvent] isMute: {isMute}");
    }

    private void OnLocalMicUnmuteEvent(VRMeeting.Events.LocalMic.LocalMicUnmuteEvent theEvent)
    {
        if (isMute)
        {
            isMute = false;
        }
        Debug.Log($"[{TAG}][OnLocalMicUnmuteEvent] isMute: {isMute}");
    }

    /// <summary>
    /// Stops audio before the switch so no samples reach the outgoing controller. An active guide
    /// session is disconnected from the old controller, and any earlier switch coroutine is stopped
    /// before a new one starts.
    /// </summary>
    private void OnChangeAssistantSolutionEvent(ChangeAssistantSolutionEvent theEvent)
    {
        Debug.Log($"[AssistantManager][OnChangeAssistantSolutionEvent][Entry]");
        if (getAudioEnumerator != null)
        {
            StopCoroutine(getAudioEnumerator);
            getAudioEnumerator = null;
        }

        if (isGuideStart)
        {
            Debug.Log("[AssistantManager][OnChangeAssistantSolutionEvent] currentAssistantController SessionConnect false");
            currentAssistantController.SessionConnect(false);
        }

        if (changeSolutionEnumerator != null)
        {
            StopCoroutine(changeSolutionEnumerator);
            changeSolutionEnumerator = null;
        }

        changeSolutionEnumerator = ChangeAssistantSolution();
        StartCoroutine(changeSolutionEnumerator);
    }

    /// <summary>
    /// Ends whichever session is running before a portal transit. The guide is checked first, and
    /// its flag is cleared before the stop event is raised.
    /// </summary>
    private void OnViverseUseSuperAppPortalTransitToOtherRoomEvent(ViverseSuperAppPortalTransitToOtherRoomEvent inEvent)
    {
        if (isGuideStart)
        {
            isGuideStart = false;
            EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
        }
        else if (isVoiceCommandStart)
        {
            isVoiceCommandStart = false;
            EventBus.TriggerEvent(new StopAssistantConversationEvent(true, Hand.RIGHT));
        }
    }

    /// <summary>
    /// Acts only on resume, when isPause is false. Any running conversation is stopped with the
    /// event matching its kind, and all session flags are then cleared directly.
    /// </summary>
    private void OnAppPause(bool isPause)
    {
        Debug.Log($"[{TAG}][OnAppPause] isPause={isPause}");
        if (isPause)
        {
            return;
        }
        if (isStartConversation)
        {
            if (isGuideStart)
            {
                EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
            }
            else if (isVoiceCommandStart)
            {
                EventBus.TriggerEvent(new StopAssistantConversationEvent(true, Hand.RIGHT));
            }
            isClickToConversation = false;
            isStartConversation = false;
            isGuideStart = false;
            isVoiceCommandStart = false;
        }
    }

    /// <summary>
    /// Non-VR mode on a phone or iPad maps to ANDROIDMODE, other non-VR platforms to VIEWERMODE,
    /// and VR to VRMODE. Any value other than NONE enables TriggerConversation.
    /// </summary>
    private void GetDeviceType()
    {
        if (VRSystem.instance.IsNonVRMode)
        {
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone ||
                VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
            {
                deviceModeType = DeviceModeType.ANDROIDMODE;
            }
            else
            {
                deviceModeType = DeviceModeType.VIEWERMODE;
            }
        }
        else
        {
            deviceModeType = DeviceModeType.VRMODE;
        }

        Debug.Log($"[{TAG}][GetDeviceType] deviceModeType: {deviceModeType}");
    }
    /// <summary>
    /// Set by DelayThenTriggerConversationCoroutine and consumed by the next TriggerConversation
    /// that passes the readiness checks, where it acts like a Z press.
    /// </summary>
    private bool isNeedAutoStart = false;

    Coroutine delayThenTriggerConversationCoroutine;

    /// <summary>
    /// Restarts the delay so only one auto-start is pending at a time.
    /// </summary>
    public void DelayThenTriggerConversation(float inDelay)
    {
        if (delayThenTriggerConversationCoroutine != null)
        {
            StopCoroutine(delayThenTriggerConversationCoroutine);
            delayThenTriggerConversationCoroutine = null;
        }

        delayThenTriggerConversationCoroutine = StartCoroutine(DelayThenTriggerConversationCoroutine(inDelay));
    }

    /// <summary>
    /// Counts scaled Time.deltaTime, so time scale stretches the delay. For example, inDelay 2 at
    /// 60 fps needs about 120 frames. With inDelay 0 or less the loop never runs and the flag is
    /// raised at once during StartCoroutine.
    /// </summary>
    private IEnumerator DelayThenTriggerConversationCoroutine(float inDelay)
    {
        Debug.Log($"[{TAG}][DelayThenTriggerConversationCoroutine] inDelay: {inDelay}");
        float autoStartDelayTimer = 0f;

        while (autoStartDelayTimer < inDelay)
        {
            autoStartDelayTimer += Time.deltaTime;

            yield return null;
        }

        this.isNeedAutoStart = true;
        Debug.Log("[AssistantManager][DelayThenTriggerConversationCoroutine] Raised isNeedAutoStart flag ");
    }

    /// <summary>
    /// Checks input in a fixed order: the device guard, F12, Tab, a gate on any start input,
    /// controller and UI readiness, then Z, menu or auto-start for the guide, and finally Space for
    /// voice command. When several keys are pressed in the same frame, the earlier check wins.
    /// </summary>
    private void TriggerConversation()
    {
        if (deviceModeType == DeviceModeType.NONE)
        {
            return;
        }

        // F12 skips the controller and UI readiness checks. The panel is positioned in front of
        // the player after a one-second delay and announced on the EventBus.
        if (Input.GetKeyDown(KeyCode.F12))
        {
            Debug.Log("[AssistantManager][TriggerConversation] press F12 to launch aiChatMenuPrefab");
            var obj = Instantiate(aiChatPanelPrefab);
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(obj.transform, 1f);
            EventBus.TriggerEvent(new AIChatPanelOpenEvent(obj));
            return;
        }

        // Tab switches the solution only while a guide session is running. isChangeSolution is set
        // before the event is raised, so Update stops polling until ChangeAssistantSolution
        // finishes.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Debug.Log("[AssistantManager][TriggerConversation] trigger Tab.");
            if (isGuideMode && currentAssistantNpcSetting != null)
            {
                if (!isGuideStart)
                {
                    return;
                }
                isChangeSolution = true;
                EventBus.TriggerEvent(new ChangeAssistantSolutionEvent());
            }
            return;
        }

        // Returns unless auto-start is pending or Space, Z or the left application-menu button
        // release happened this frame.
        if (!isNeedAutoStart && !Input.GetKeyDown(KeyCode.Space) && !Input.GetKeyDown(KeyCode.Z) &&
            !VRSystem.instance.Input.GetPressUp(ButtonId.APPLICATION_MENU, Hand.LEFT))
        {
            return;
        }

        if (currentAssistantController == null)
        {
            Debug.LogError("[AssistantManager][TriggerConversation] currentAssistantController isn't init.");
            return;
        }

        if (!currentAssistantController.IsInit)
        {
            Debug.LogError("[AssistantManager][TriggerConversation] currentAssistantController.IsInit is false.");
            return;
        }

        if (assistantUIController == null)
        {
            Debug.LogError("[AssistantManager][TriggerConversation] assistantUIController isn't init.");
            return;
        }

        // Z, the left menu button or auto-start toggles the guide. Any pending delay is cancelled
        // first, so a manual press also consumes a later auto-start. Without guide mode or NPC
        // settings the input is used up and nothing happens.
        if (isNeedAutoStart || Input.GetKeyDown(KeyCode.Z) || VRSystem.instance.Input.GetPressUp(ButtonId.APPLICATION_MENU, Hand.LEFT))
        {
            Debug.Log("[AssistantManager][TriggerConversation] trigger Z or autoStart.");
            if (delayThenTriggerConversationCoroutine != null)
            {
                StopCoroutine(delayThenTriggerConversationCoroutine);
                delayThenTriggerConversationCoroutine = null;
            }
            isNeedAutoStart = false;
            if (isGuideMode && currentAssistantNpcSetting != null)
            {
                if (isVoiceCommandStart)
                {
                    Debug.Log("[AssistantManager][TriggerConversation] Voice Command Assistant is Start.");
                    return;
                }
                isGuideStart = !isGuideStart;
                if (isGuideStart)
                {
                    Debug.Log($"[{TAG}][TriggerConversation] isGuideStart: {isGuideStart}");
                    EventBus.TriggerEvent(new StartAssistantConversationEvent(false, Hand.RIGHT));
                }
                else
                {
                    Debug.Log($"[{TAG}][TriggerConversation] isGuideStart: {isGuideStart}");
                    EventBus.TriggerEvent(new StopAssistantConversationEvent(false, Hand.RIGHT));
                }
            }
            return;
        }
        // Reached only for Space. Space toggles the voice-command session unless a guide session
        // is running.
        Debug.Log("[AssistantManager][TriggerConversation] trigger Space.");
        if (isGuideStart)
        {
            Debug.Log("[AssistantManager][TriggerConversation] Guide Assistant is Start.");
            return;
        }
        isVoiceCommandStart = !isVoiceCommandStart;

        if (isVoiceCommandStart)
        {
            Debug.Log($"[{TAG}][TriggerConversation] isVoiceCommandStart: {isVoiceCommandStart}");
            EventBus.TriggerEvent(new StartAssistantConversationEvent(true, Hand.RIGHT));
        }
        else
        {
            Debug.Log($"[{TAG}][TriggerConversation] isVoiceCommandStart: {isVoiceCommandStart}");
            EventBus.TriggerEvent(new StopAssistantConversationEvent(true, Hand.RIGHT));
        }
    }

    private bool isCheatingHotKeyPressed = false;

    /// <summary>
    /// Called on every scene load to clear the flag.
    /// </summary>
    private void ResetCheatingHotKeyPressed()
    {
        isCheatingHotKeyPressed = false;
    }

    /// <summary>
    /// The solution is set up before the UI is instantiated, so the new UI controller is created
    /// after controllers exist for this scene.
    /// </summary>
    private void Init()
    {
        Debug.Log($"[AssistantManager][Init] Entry");
        InitSolution();
        var controller = Instantiate(assistantUIControllerPrefab);
        assistantUIController = controller.GetComponent<AssistantUIController>();
    }

    /// <summary>
    /// Both assistant types are first restored from the Awake baselines, and the voice-command type
    /// is then forced to the guide type. For example, voice Inworld with guide SolveRel makes both
    /// SolveRel.
    /// </summary>
    private void InitSolution()
    {
        voiceCommandAssistantType = initVoiceCommandAssistantType;
        guideAssistantType = initGuideAssistantType;

        Debug.Log($"[{TAG}][Init] voiceCommandAssistantType: {voiceCommandAssistantType}");
        Debug.Log($"[{TAG}][Init] guideAssistantType: {guideAssistantType}");
        if (voiceCommandAssistantType != guideAssistantType)
        {
            voiceCommandAssistantType = guideAssistantType;
        }

        // In voice-command mode exactly one solution prefab is instantiated and initialised, and
        // the other two cached controllers are nulled. The choice is saved under the
        // voiceCommandAssistantType key.
        IAssistantController assistantController = null;
        if (isVoiceCommandMode)
        {
            if (voiceCommandAssistantType == AssistantType.Inworld)
            {
                Debug.Log($"[AssistantManager][Init] create Inworld assistant.");
                PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
                PlayerPrefs.Save();
                solutionAssistantObj = Instantiate(inworldAssistant);
                assistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                inworldAssistantController = assistantController;
                solveRelAssistantController = null;
                inHouseAssistantController = null;
            }
            else if (voiceCommandAssistantType == AssistantType.SolveRel)
            {
                Debug.Log($"[AssistantManager][Init] create SolveRel assistant.");
                PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
                PlayerPrefs.Save();
                solutionAssistantObj = Instantiate(solveRelAssistant);
                assistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                solveRelAssistantController = assistantController;
                inworldAssistantController = null;
                inHouseAssistantController = null;
            }
            else if (voiceCommandAssistantType == AssistantType.InHouse)
            {
                Debug.Log($"[AssistantManager][Init] create InHouse assistant.");
                PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
                PlayerPrefs.Save();
                solutionAssistantObj = Instantiate(inHouseAssistant);
                assistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                inHouseAssistantController = assistantController;
                inworldAssistantController = null;
                solveRelAssistantController = null;
            }
            else
            {
                Debug.LogError($"[AssistantManager][Init] Not suppported solution");
                // An unsupported type returns here, which also skips the guide setup below.
                return;
            }

            if (null != assistantController)
            {
                assistantController.Init();
            }
            currentAssistantController = assistantController;
        }

        // Guide setup only records flags and the saved guide type. It uses the controller created
        // above, which matches because both types were made equal.
        if (isGuideMode && currentAssistantNpcSetting != null)
        {
            if (guideAssistantType == AssistantType.Inworld)
            {
                Debug.Log($"[AssistantManager][Init] aleardy create Inworld assistant.");
                PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
                PlayerPrefs.Save();
                isInworldGuide = true;
                isSolveRelGuide = false;
                isInHouseGuide = false;
            }
            else if (guideAssistantType == AssistantType.SolveRel)
            {
                Debug.Log($"[AssistantManager][Init] create SolveRel assistant.");
                PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
                PlayerPrefs.Save();
                isInworldGuide = false;
                isSolveRelGuide = true;
                isInHouseGuide = false;
            }
            else if (guideAssistantType == AssistantType.InHouse)
            {
                Debug.Log($"[AssistantManager][Init] create InHouse assistant.");
                PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
                PlayerPrefs.Save();
                isInworldGuide = false;
                isSolveRelGuide = false;
                isInHouseGuide = true;
            }
            else
            {
                Debug.Log($"[AssistantManager][Init] CurrentAssistantTAG can't match assistant solution: Inworld or SolveRel.");
            }
        }
    }

    /// <summary>
    /// Stops any old audio loop first. It mutes local voice chat while a session runs and unmutes
    /// it when the session stops, but only when the local mic is not muted. It then connects or
    /// disconnects the controller and starts a fresh audio loop when starting.
    /// </summary>
    private void StartConversation(bool isStart)
    {
        Debug.Log($"[AssistantManager][StartConversation] Entry");
        
        Debug.Log($"[{TAG}][StartConversation] isStartConversation: {isStart}");
        if (getAudioEnumerator != null)
        {
            StopCoroutine(getAudioEnumerator);
            getAudioEnumerator = null;
        }
        if (!isMute)
        {
            MutePhotonAudio(isStart);
        }
        // Requires currentAssistantController to be non-null, which a start event or InitSolution
        // normally ensures.
        currentAssistantController.SessionConnect(isStart);
        if (isStart)
        {
            getAudioEnumerator = StartGetAudio();
            StartCoroutine(getAudioEnumerator);
        }

        Debug.Log($"[AssistantManager][StartConversation] Leave");
    }

    /// <summary>
    /// Yields one frame and then loops while isStartConversation is true. The first call that has a
    /// clip passes isFirstGetAudio true, and later calls pass false. Voice command and the Inworld
    /// guide are paced at PACKET_SEND_INTERVAL in real time, while the SolveRel and InHouse guides
    /// are paced every frame.
    /// </summary>
    private IEnumerator StartGetAudio()
    {
        Debug.Log($"[AssistantManager][StartGetAudio] Entry");
        bool isFirstGetAudio = true;
        yield return null;
        while (isStartConversation)
        {
            // The recorder's write position is read each pass, before the clip is fetched, and
            // sent with the clip so the controller can locate new samples.
            int position = CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.GetWritingPositionInSamples();

            if (isFirstGetAudio)
            {
                mic = CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.GetRecordedClip();

                if (mic != null)
                {
                    currentAssistantController.StartConversation(mic, position, isFirstGetAudio);

                    isFirstGetAudio = false;
                }
            }
            else
            {
                if (mic == null)
                {
                    mic = CommonComponent.MicrophoneRecording.MicrophoneRecordingManager.GetRecordedClip();
                }

                if (mic != null)
                {
                    currentAssistantController.StartConversation(mic, position, isFirstGetAudio);
                }
            }

            if (isVoiceCommandStart || isInworldGuide)
            {
                yield return new WaitForSecondsRealtime(PACKET_SEND_INTERVAL);
            }
            else if(isSolveRelGuide || isInHouseGuide)
            {
                yield return null;
            }
        }
        Debug.Log($"[AssistantManager][StartGetAudio] Leave");
    }

    /// <summary>
    /// Rotates the guide type Inworld to SolveRel, SolveRel to InHouse, and InHouse to Inworld,
    /// then rotates the voice-command type the same way. Because InitSolution made them equal, both
    /// usually land on the same type. For example, both Inworld become SolveRel, and the voice
    /// block reuses the controller the guide block just created. currentAssistantController ends as
    /// the voice block's pick.
    /// </summary>
    private IEnumerator ChangeAssistantSolution()
    {
        Debug.Log($"[AssistantManager][ChangeAssistantSolution][Entry]");
        if (!isGuideMode)
        {
            Debug.Log("[AssistantManager][ChangeAssistantSolution] isGuideMode is false.");
            yield break;
        }

        if (currentAssistantNpcSetting == null)
        {
            Debug.Log("[AssistantManager][ChangeAssistantSolution] is not in GalleryRoom or isMeetingRoom.");
            yield break;
        }

        // Shows the waiting state and yields a frame before any prefab is instantiated.
        assistantUIController.DisplayWaitSolution();

        yield return null;

        if (guideAssistantType == AssistantType.Inworld)
        {
            Debug.Log("[AssistantManager][ChangeAssistantSolution] solution change to solveRel");
            guideAssistantType = AssistantType.SolveRel;
            PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
            PlayerPrefs.Save();
            isInworldGuide = false;
            isSolveRelGuide = true;
            isInHouseGuide = false;
            if (solveRelAssistantController != null)
            {
                currentAssistantController = solveRelAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = solveRelAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                solveRelAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = solveRelAssistantController;
                currentAssistantController.Init();
            }
            
        }
        else if (guideAssistantType == AssistantType.SolveRel)
        {
            guideAssistantType = AssistantType.InHouse;
            PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
            PlayerPrefs.Save();
            isInworldGuide = false;
            isSolveRelGuide = false;
            isInHouseGuide = true;
            if (inHouseAssistantController != null)
            {
                currentAssistantController = inHouseAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = inHouseAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                inHouseAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = inHouseAssistantController;
                currentAssistantController.Init();
            }
            
        }
        else if (guideAssistantType == AssistantType.InHouse)
        {
            guideAssistantType = AssistantType.Inworld;
            PlayerPrefs.SetInt("GuideAssistantType", (int)guideAssistantType);
            PlayerPrefs.Save();
            isInworldGuide = true;
            isSolveRelGuide = false;
            isInHouseGuide = false;
            if (inworldAssistantController != null)
            {
                currentAssistantController = inworldAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = inworldAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                inworldAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = inworldAssistantController;
                currentAssistantController.Init();
            }
            
        }
        else
        {
            Debug.Log("[AssistantManager][ChangeAssistantSolution] currentAssistantTAG can't match assistant technology.");
            yield break;
        }

        if (voiceCommandAssistantType == AssistantType.Inworld)
        {
            Debug.Log("[AssistantManager][ChangeAssistantSolution] solution change to solveRel");
            voiceCommandAssistantType = AssistantType.SolveRel;
            PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
            PlayerPrefs.Save();
            if (solveRelAssistantController != null)
            {
                currentAssistantController = solveRelAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = solveRelAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                solveRelAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = solveRelAssistantController;
                // A controller reused from the cache keeps its state, and a newly instantiated one
                // is initialised only if it is not already initialised.
                if(!currentAssistantController.IsInit)
                {
                    currentAssistantController.Init();
                }
                    
            }
        }
        else if (voiceCommandAssistantType == AssistantType.SolveRel)
        {
            voiceCommandAssistantType = AssistantType.InHouse;
            PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
            PlayerPrefs.Save();
            if (inHouseAssistantController != null)
            {
                currentAssistantController = inHouseAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = inHouseAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                inHouseAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = inHouseAssistantController;
                if (!currentAssistantController.IsInit)
                {
                    currentAssistantController.Init();
                }
            }
        }
        else if (voiceCommandAssistantType == AssistantType.InHouse)
        {
            voiceCommandAssistantType = AssistantType.Inworld;
            PlayerPrefs.SetInt("voiceCommandAssistantType", (int)voiceCommandAssistantType);
            PlayerPrefs.Save();
            if (inworldAssistantController != null)
            {
                currentAssistantController = inworldAssistantController;
            }
            else
            {
                var prefabSolutionAssistantObj = inworldAssistant;
                solutionAssistantObj = Instantiate(prefabSolutionAssistantObj);
                inworldAssistantController = solutionAssistantObj.GetComponent<IAssistantController>();
                currentAssistantController = inworldAssistantController;
                if(!currentAssistantController.IsInit)
                {
                    currentAssistantController.Init();
                }
                    
            }
        }

        // Waits a frame, then until the chosen controller reports IsInit, so the restarted guide
        // session never connects to a controller that is not ready.
        yield return null;

        yield return new WaitUntil(() => currentAssistantController.IsInit);

        // Restores a guide session that OnChangeAssistantSolutionEvent disconnected, now on the
        // new controller with a new audio loop.
        if (isGuideStart)
        {
            currentAssistantController.SessionConnect(true);
            getAudioEnumerator = StartGetAudio();
            StartCoroutine(getAudioEnumerator);
        }

        assistantUIController.UpdateSolutionName();

        // Clearing the flag lets Update poll input again, and clearing the handle marks no switch
        // as running.
        isChangeSolution = false;
        changeSolutionEnumerator = null;
    }

    /// <summary>
    /// Calls Init again on the current controller, if any, without creating or switching
    /// controllers.
    /// </summary>
    public void ReInitAssistantController()
    {
        Debug.Log($"[AssistantManager][ReInitAssistantController] Entry");
        if (currentAssistantController != null)
        {
            Debug.Log($"[AssistantManager][ReInitAssistantController] currentAssistant controller init");
            currentAssistantController.Init();
        }
        Debug.Log($"[AssistantManager][ReInitAssistantController] Leave");
    }

    /// <summary>
    /// MuteLocalPlayer receives true when a session starts and false when it stops. If no
    /// VRMeetingVoiceChatManager exists the step is only logged, and the lookup is repeated on
    /// later calls until one is found.
    /// </summary>
    private void MutePhotonAudio(bool isStart)
    {
        Debug.Log("[AssistantManager][MutePhotonAudio] Entry");
        if (vrMeetingVoiceChatManager == null)
        {
            vrMeetingVoiceChatManager = FindObjectOfType<VRMeetingVoiceChatManager>();
        }
        if (vrMeetingVoiceChatManager == null)
        {
            Debug.Log("[InworldAudioCapture][OnIsStartTalk_Changed] vrMeetingVoiceChatManager is null");
        }
        else
        {
            Debug.Log($"[{TAG}][OnIsStartTalk_Changed] MuteLocalPlayer set : {isStart}");
            vrMeetingVoiceChatManager.MuteLocalPlayer(isStart);
        }
        Debug.Log("[AssistantManager][MutePhotonAudio] Leave");
    }

    /// <summary>
    /// Finds a portal room by exact RoomName. If the user is already in that room's token, it
    /// returns before anything else. Otherwise it raises the transit event and stops the
    /// voice-command session. The portal repositioning coroutine starts whether or not the room was
    /// found.
    /// </summary>
    public void TransitToRoom(string roomName)
    {
        Debug.Log("[AssistantManager][TransitToRoom][Entry]");
        if (roomDatabase == null)
        {
            Debug.LogError($"[AssistantManager][TransitToRoom] roomDatabase is null.");
        }
         if (roomDatabase.PortalRooms == null)
        {
            Debug.LogError($"[AssistantManager][TransitToRoom] roomDatabase.PortalRooms is null.");
        }
         var roomInfo = roomDatabase.PortalRooms.Find(room => room.RoomName == roomName);

        if (roomInfo != null)
        {
            Debug.Log($"[AssistantManager][TransitToRoom] Transit to {roomInfo.RoomName}.");
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token == roomInfo.RoomToken)
            {
                Debug.LogError($"[AssistantManager][TransitToRoom] User is already in target meeting room, no need to transit.");
                return;
            }
            var model = new ViverseSuperAppPortalModel()
            {
                RoomId = roomInfo.RoomId,
                RoomToken = roomInfo.RoomToken,
                Password = roomInfo.Password,
                sceneKey = roomInfo.SceneKey
            };

            // In non-VR mode the portal model also carries a fixed open position and a 180-degree
            // yaw.
            if (VRSystem.instance.IsNonVRMode)
            {
                model.OpenOnPosition = new Vector3(-15.44f, 0.83f, 61.81f);
                model.OpenOnRotation = new Vector3(0f, 180f, 0f);
            }

            EventBus.TriggerEvent(new ViverseSuperAppPortalTransitToOtherRoomEvent(model, null));
            IsVoiceCommandStart = false;
            EventBus.TriggerEvent(new StopAssistantConversationEvent(true, Hand.RIGHT));
        }
        else
        {
            Debug.LogError($"[AssistantManager][TransitToRoom] roomInfo is null.");
        }

        StartCoroutine(UpdateAppPortalTransform());
        Debug.Log("[AssistantManager][TransitToRoom][Leave]");
    }

    /// <summary>
    /// Maps the current room token to the next room name, with each pair of tokens leading to the
    /// same room. Any token not listed falls to the default case and goes to GsRoomUSC. It does
    /// nothing when there is no session data.
    /// </summary>
    public void GotoNextGsRoom()
    {
        if (VRMeetingDataManager.instance.SessionData == null) return;
        switch (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
        {
            case "<GS_ROOM_TOKEN_1>":
            case "<GS_ROOM_TOKEN_2>":
                TransitToRoom("GsRoom");
                break;
            case "<GS_ROOM_TOKEN_3>":
            case "<GS_ROOM_TOKEN_4>":
                TransitToRoom("GsRoomFatPolice");
                break;
            case "<GS_ROOM_TOKEN_5>":
            case "<GS_ROOM_TOKEN_6>":
                TransitToRoom("GsRoomBraribex14F");
                break;
            default:
            case "<GS_ROOM_TOKEN_7>":
            case "<GS_ROOM_TOKEN_8>":
                TransitToRoom("GsRoomUSC");
                break;

        }
    }

    /// <summary>
    /// Polls every frame until an object with Unity's clone name for the portal prefab exists, then
    /// moves it to the point GetTransform computes. If the portal never appears, the coroutine
    /// keeps waiting.
    /// </summary>
    private IEnumerator UpdateAppPortalTransform()
    {
        Debug.Log("[AssistantManager][UpdateAppPortalTransform][Entry]");
        yield return new WaitUntil(() => GameObject.Find("ViverseSuperAppPortal(Clone)") != null);
        var go = GameObject.Find("ViverseSuperAppPortal(Clone)");
        var (avatarSpawnPos, avatarSpawnRot) = GetTransform();
        Debug.Log($"[{TAG}][UpdateAppPortalTransform] avatarSpawnPos: {avatarSpawnPos}, avatarSpawnRot: {avatarSpawnRot}");

        go.transform.position = avatarSpawnPos;
        go.transform.rotation = Quaternion.Euler(avatarSpawnRot);

        Debug.Log("[AssistantManager][UpdateAppPortalTransform][Leave]");
    }

    /// <summary>
    /// Places the point 2 m along the eye camera's forward vector from the head, with yaw only for
    /// rotation. For example, a head at (0, 1.6, 0) looking level along +Z gives (0, 1.6, 2) and a
    /// rotation of (0, 0, 0). Looking down lowers the point, because forward includes pitch.
    /// </summary>
    private (Vector3, Vector3) GetTransform()
    {
        Vector3 pos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position
                                  + VRSystem.instance.HmdManager.CameraEyeObj.transform.forward * 2f;
        float playerRoty = VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y;
        Vector3 roty = new Vector3(0, playerRoty, 0);

        return (pos, roty);
    }

    /// <summary>
    /// Stores the enum's integer value under a key of the fixed prefix plus the current room token,
    /// so each room remembers its own NPC. It does nothing without session or room data.
    /// </summary>
    public void SaveCurSelectedNpcDataByRoomToken(NpcCharacterType inNpc)
    {
        if (VRMeetingDataManager.instance.SessionData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null) return;
        string theKey = "MWC2025-" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        PlayerPrefs.SetInt(theKey, (int)inNpc);
        PlayerPrefs.Save();
        Debug.Log("[AssistantManager][SaveCurSelectedNpcDataByRoomToken] Save key : " + theKey + ", value : " + inNpc.ToString());
    }

    /// <summary>
    /// Returns -1, which equals NotDefined, both when session or room data is missing and when no
    /// value is stored for this room's key.
    /// </summary>
    public int LoadSavedSelectedNpcDataByRoomToken()
    {
        if (VRMeetingDataManager.instance.SessionData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null) return -1;
        string theKey = "MWC2025-" + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        var sceneNum = PlayerPrefs.GetInt(theKey, -1);
        Debug.Log("[AssistantManager][LoadSavedSelectedNpcDataByRoomToken] Load key : " + theKey + ", value : " + sceneNum);

        return sceneNum;
    }

    public void ShowQrCodeUi()
    {
        Debug.Log("[AssistantManager][ShowQrCodeUi][Enter]");
        // Searches the 2D menu manager's children for the canvas controller on each call.
        var controller = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
        if (null != controller)
        {
            controller.ShowMwc2025QrCodeUi();
        }
        else
        {
            Debug.LogError("[{TAG}][ShowQrCodeUi] Unable to find OnlineRoomStateCanvasController");
        }
        
        Debug.Log("[AssistantManager][ShowQrCodeUi][Leave]");
    }

    public IAssistantController GetCurrentAssistantController()
    {
        return currentAssistantController;
    }
}
