/*
 * Runs a scrolling assistant chat panel that works in one of two modes, voice command or guide,
 * chosen by Inspector flags. A question becomes a right-hand bubble, keyed by id so that later
 * calls with the same id rewrite it in place. Each answer becomes a new left-hand bubble, and
 * answers can be translated through a helper component before they are shown. A translation
 * request arrives as an event and arms a one-shot flag; the next new question consumes it and
 * decides whether the answers after it are translated. Every added bubble restarts a one-second
 * scroll to the bottom, and Clear removes the current mode's bubbles and resets the status panels.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Assistant;
using VRMeeting.MWC;
using VRMeeting.MWC.ChatUI;

public class ChatUIPCViewerController : MonoBehaviour
{
    protected const string TAG = "ChatUIPCViewerController";

    [SerializeField]
    private RectTransform m_PanelAnchor;

    [Header("UI Expressions")]
    [SerializeField]
    private ChatBubbleController m_LeftBubble;

    [SerializeField]
    private ChatBubbleController m_RightBubble;

    /// <summary>
    /// Question bubbles keyed by message id; Clear empties it, so a reused id gets a fresh bubble
    /// afterwards.
    /// </summary>
    private readonly Dictionary<string, ChatBubbleController> m_PlayerBubbles = new Dictionary<string, ChatBubbleController>(12);

    [SerializeField]
    private GameObject m_Greeting;

    [SerializeField]
    private ScrollRect scrollRect;

    // Response panel
    [SerializeField]
    private GameObject loadingResponse;

    [SerializeField]
    private GameObject errorResponse;

    [SerializeField]
    private GameObject waitResponse;

    // Solution panel
    [SerializeField]
    private GameObject solutionName;

    [SerializeField]
    private GameObject waitSolution;

    [SerializeField]
    private bool isVoiceCommand = false;

    [SerializeField]
    private bool isGuide = false;

    [SerializeField]
    private AiChatUIDefaultQuestionsController defaultQuestionController;

    // smooting parameter of lerping
    private const float smooting = 1f;

    /// <summary>
    /// The running scroll coroutine, if any, so that a new scroll can stop it first; it is reset to
    /// null when the scroll finishes.
    /// </summary>
    private IEnumerator scrollEnumerator;

    private bool isStartTalk = false;

    /// <summary>
    /// Whether answers are currently translated; it is decided only when a new question bubble is
    /// created.
    /// </summary>
    private bool isNeedTranslate = false;

    /// <summary>
    /// One-shot request set by the translate event and cleared by the next new question.
    /// </summary>
    private bool isNextReturnContentNeedsTranslate = false;

    private string translateLangCode = "es";

    void OnEnable()
    {
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Assistant.CreateNewMessageEvent>(OnCreateNewMessageEvent);

        CommonComponent.EventBus.StartListeningEvent<VRMeeting.MWC.ChatUI.InformNextReturnContentNeedsTranslateEvent>(
            OnInformNextReturnContentNeedsTranslateEvent);

        // The default-question list appears only for the two female NPC character types, and is
        // hidden for every other type.
        if (null != defaultQuestionController)
        {
            if (AssistantManager.instance.CurrentUsingNpcCharacterType == AssistantManager.NpcCharacterType.DefaultFemale || AssistantManager.instance.CurrentUsingNpcCharacterType == AssistantManager.NpcCharacterType.CartoonishFemale)
            {
                defaultQuestionController.UserViverseQuestionSet(true);
                defaultQuestionController.gameObject.SetActive(true);
                defaultQuestionController.LoadThenGenQuestions();
            }
            else
            {
                defaultQuestionController.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Assistant.CreateNewMessageEvent>(OnCreateNewMessageEvent);

        CommonComponent.EventBus.StopListeningEvent<VRMeeting.MWC.ChatUI.InformNextReturnContentNeedsTranslateEvent>(
            OnInformNextReturnContentNeedsTranslateEvent);
    }

    void Start()
    {
        if (isVoiceCommand)
        {
            m_Greeting.SetActive(true);
        }

        // This runs after the voice-command check, so if both flags are set the greeting ends up
        // hidden.
        if (isGuide)
        {
            m_Greeting.SetActive(false);
        }
    }

    private void OnCreateNewMessageEvent(VRMeeting.Events.Assistant.CreateNewMessageEvent theEvent)
    {
        // In guide mode a new message leaves the existing conversation on screen.
        if (!isVoiceCommand)
        {
            return;
        }
        Clear();
    }

    public void DisplayQuestionContent(string id, string content)
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent][Entry]");

        if (AssistantManager.instance.IsVoiceCommandAutoGreeting && m_Greeting.activeSelf)
        {
            Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent] Hide Greeting");
            HideGreeting();
        }

        // While a voice command is running the method returns before adding a bubble, but an auto
        // greeting has already been hidden above.
        if (AssistantManager.instance.IsVoiceCommandStart)
        {
            Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent] Voice Command Start, no need to display the question content.");
            return;
        }

        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        if (string.IsNullOrEmpty(content))
        {
            return;
        }

        // On a new id, 12 being only the starting dictionary capacity, a right bubble is created
        // and the translation choice is made. If a translate request is pending, the flag becomes
        // true and the request is used up. Otherwise translation is switched off.
        if (!m_PlayerBubbles.ContainsKey(id))
        {
            m_PlayerBubbles[id] = Object.Instantiate(m_RightBubble, m_PanelAnchor);

            if (isNextReturnContentNeedsTranslate)
            {
                isNeedTranslate = true;
                isNextReturnContentNeedsTranslate = false;
            }
            else
            {
                isNeedTranslate = false;
            }
        }

        // A repeated id lands here directly, so streamed content overwrites the same bubble rather
        // than adding another.
        m_PlayerBubbles[id].Text = content;

        StartLinearlyScrollToBottom();

        Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent][Leave]");
    }

    public void DisplayChatUIContent(string content)
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent][Entry]");

        // While the greeting is visible, answer content is dropped rather than shown.
        if (m_Greeting.activeSelf)
        {
            Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent] This is Greeting, no need to display.");
            return;
        }

        // tanslateText
        Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent] isNeedTranslate : " + isNeedTranslate);
        if (isNeedTranslate)
        {
            // A new helper component is added on every translated answer; its callbacks run later,
            // so this method returns before the bubble exists.
            MwcGoogleTranslateHelper tmpHelper = this.gameObject.AddComponent<MwcGoogleTranslateHelper>();
            if (null != tmpHelper)
            {
                tmpHelper.TranslateText(content, translateLangCode,
                    (string inStr) =>
                    {
                        GoogleTranslateReturnData rData = null;

                        // A JSON parse failure is only logged, and rData stays null, so the code
                        // falls through to the fallback branch.
                        try
                        {
                            rData = JsonUtility.FromJson<GoogleTranslateReturnData>(inStr);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError($"[ChatUIPCViewerController][DisplayChatUIContent] Exception : " + e.Message);
                        }
                        

                        // The first translation is used only when the whole response chain is
                        // present and has at least one entry. In every other case the untranslated
                        // content is shown, so an answer always produces a bubble.
                        if (null != rData &&
                            null != rData.data &&
                            null != rData.data.translations &&
                            0 < rData.data.translations.Length)
                        {
                            var tmpCht = Object.Instantiate(m_LeftBubble, m_PanelAnchor);
                            tmpCht.Text = rData.data.translations[0].translatedText;
                            StartLinearlyScrollToBottom();
                        }
                        else
                        {
                            var tmpCht = Object.Instantiate(m_LeftBubble, m_PanelAnchor);
                            tmpCht.Text = content;
                            StartLinearlyScrollToBottom();
                        }
                    },
                    (string inErr) =>
                    {
                        Debug.LogError($"[ChatUIPCViewerController][DisplayChatUIContent] Translate err : " + inErr);
                        var tmpCht = Object.Instantiate(m_LeftBubble, m_PanelAnchor);
                        tmpCht.Text = content;
                        StartLinearlyScrollToBottom();
                    });
            }
            else
            {
                Debug.LogError($"[ChatUIPCViewerController][DisplayChatUIContent] Add google translate component failed");
                var tmpCht = Object.Instantiate(m_LeftBubble, m_PanelAnchor);
                tmpCht.Text = content;
                StartLinearlyScrollToBottom();
            }
        }
        else
        {
            var tmpCht = Object.Instantiate(m_LeftBubble, m_PanelAnchor);
            tmpCht.Text = content;
            StartLinearlyScrollToBottom();
        }
        Debug.Log($"[ChatUIPCViewerController][DisplayChatUIContent][Leave]");
    }

    public void DisplayErrorResponse()
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayErrorResponse][Entry]");

        errorResponse.SetActive(true);
        // Each call starts its own two-second timer; with overlapping calls the first timer to
        // expire hides the panel.
        StartCoroutine(DisableErrorPanel());

        Debug.Log($"[ChatUIPCViewerController][DisplayErrorResponse][Leave]");
    }

    public void DisplayWaitResponse()
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayWaitResponse][Entry]");

        // The error and wait panels are not shown together; waiting replaces any visible error.
        if (errorResponse.activeSelf)
        {
            errorResponse.SetActive(false);
        }

        waitResponse.SetActive(true);

        Debug.Log($"[ChatUIPCViewerController][DisplayWaitResponse][Leave]");
    }

    public void HideWaitResponse()
    {
        Debug.Log($"[ChatUIPCViewerController][HideWaitResponse][Entry]");
        waitResponse.SetActive(false);
        Debug.Log($"[ChatUIPCViewerController][HideWaitResponse][Leave]");
    }

    public void DisplayWaitSolution()
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayWaitSolution][Entry]");

        if (solutionName.activeSelf)
        {
            solutionName.SetActive(false);
        }

        if (!waitSolution.activeSelf)
        {
            waitSolution.SetActive(true);
        }

        Debug.Log($"[ChatUIPCViewerController][DisplayWaitSolution][Leave]");
    }

    public void DisplayGreeting()
    {
        Debug.Log($"[ChatUIPCViewerController][DisplayGreeting][Entry]");

        // A guide that is running without auto greeting suppresses the greeting. Otherwise it is
        // shown only when voice-command auto greeting is on.
        if (AssistantManager.instance.IsGuideStart && !AssistantManager.instance.IsGuideAutoGreeting)
        {
            return;
        }

        if (!AssistantManager.instance.IsVoiceCommandAutoGreeting)
        {
            return;
        }

        if (!m_Greeting.activeSelf)
        {
            m_Greeting.SetActive(true);
        }
    }

    public void HideGreeting()
    {
        if (AssistantManager.instance.IsVoiceCommandAutoGreeting && m_Greeting.activeSelf)
        {
            m_Greeting.SetActive(false);
        }
    }

    /// <summary>
    /// The name argument is not used; both the wait indicator and the solution-name panel end up
    /// hidden.
    /// </summary>
    public void UpdateSolutionName(string name)
    {
        Debug.Log($"[ChatUIPCViewerController][UpdateSolutionName][Entry]");

        if (waitSolution.activeSelf)
        {
            waitSolution.SetActive(false);
        }

        // Always hide this.
        solutionName?.SetActive(false);

        Debug.Log($"[ChatUIPCViewerController][UpdateSolutionName][Leave]");
    }

    IEnumerator DisableErrorPanel()
    {
        yield return new WaitForSeconds(2f);
        errorResponse.SetActive(false);
    }

    private void StartLinearlyScrollToBottom()
    {
        // Only one scroll runs at a time; a new bubble restarts the one-second glide from the
        // current position.
        if (scrollEnumerator != null)
        {
            StopCoroutine(scrollEnumerator);
        }

        scrollEnumerator = LinearlyScrollMoveToBottom();
        StartCoroutine(scrollEnumerator);
    }

    /// <summary>
    /// Moves toward the bottom over about one second, since smooting is 1 and t equals the elapsed
    /// seconds. Each frame moves the position toward 0 by a fraction t that grows with time. At 60
    /// fps the first frame gives t ≈ 0.017, so a position of 1 becomes about 0.983, and once t
    /// reaches 0.5 each frame halves the remaining distance. The first move comes one frame after
    /// start.
    /// </summary>
    IEnumerator LinearlyScrollMoveToBottom()
    {
        float t = 0f;
        float startTime = 0f;

        while (t < smooting)
        {
            yield return null;
            startTime += Time.deltaTime;
            t = startTime * smooting;

            scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, 0f, t);
        }

        // The loop can stop just short of 0, so the final position is set exactly at the bottom.
        scrollRect.verticalNormalizedPosition = 0f;

        scrollEnumerator = null;
    }

    public void Clear()
    {
        Debug.Log($"[ChatUIPCViewerController][Clear][Entry]");

        // Bubbles are found by their clone names rather than through the dictionary. Destroy is
        // deferred to the end of the frame, so removing children while iterating the transform is
        // fine.
        m_PlayerBubbles.Clear();
        if (m_PanelAnchor.gameObject.transform.childCount != 0)
        {
            foreach (Transform tr in m_PanelAnchor.gameObject.transform)
            {
                // Voice-command mode removes only AI answer clones. Guide mode removes both user
                // and AI message clones, and any other child, such as the greeting, stays.
                if (isVoiceCommand)
                {
                    if (tr.name.StartsWith("VoiceCommandAIMessage(Clone)"))
                    {
                        Destroy(tr.gameObject);
                    }
                }
                else if (isGuide)
                {
                    if (tr.name.StartsWith("MyMessage(Clone)") || tr.name.StartsWith("AIMessage(Clone)"))
                    {
                        Destroy(tr.gameObject);
                    }
                }

            }
        }

        if (errorResponse.activeSelf)
        {
            errorResponse.SetActive(false);
        }

        if (waitResponse.activeSelf)
        {
            waitResponse.SetActive(false);
        }

        Debug.Log($"[ChatUIPCViewerController][Clear][Leave]");
    }

    public void OnClickCloseChatUIButton()
    {
        Debug.Log($"[ChatUIPCViewerController][OnClickCloseChatUIButton][Entry]");

        AssistantManager.instance.IsVoiceCommandStart = false;

        // When user close chat ui, we should re-set it as Right Hand.
        CommonComponent.EventBus.TriggerEvent<StopAssistantConversationEvent>(new StopAssistantConversationEvent(true, Hand.RIGHT));

        Debug.Log($"[ChatUIPCViewerController][OnClickCloseChatUIButton][Leave]");
    }

    private void OnInformNextReturnContentNeedsTranslateEvent(InformNextReturnContentNeedsTranslateEvent inEvent)
    {
        // Stores the target language and arms the one-shot request that the next new question
        // bubble will consume.
        translateLangCode = inEvent.langCode;
        isNextReturnContentNeedsTranslate = true;
    }
}
