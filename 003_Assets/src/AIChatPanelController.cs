/*
 * Drives a chat panel that posts the typed question, together with the running conversation
 * history, to an AI NPC chat service. It plays the spoken reply on the NPC avatar's audio source
 * and appends a question/answer item to a scrolling list. On start it finds the avatar's
 * AudioSource, hooks up submit, clears the list and sends an opening request. OnSubmitClick stores
 * the question and starts the SendChatRequest coroutine, which parses the reply, extends the
 * shared history and scrolls to the new item a frame later. The keyboard methods place a VR
 * keyboard in front of the head and route its keys back to submit or close.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using Newtonsoft.Json;
using Bunny83.SimpleJSON;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;
using VRPrototype.VoiceRecognition.Utilities;
using VRAvatar.Npc;
using VRAvatar.SimpleJSON;

public class AIChatPanelController : MonoBehaviour
{
    [SerializeField]
    private TMP_InputField _inputField;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private GameObject _contentListView;
    [SerializeField]
    private GameObject _aiChatItem;

    [SerializeField]
    private AudioSource _audioSource;

    /// <summary>
    /// Holds the question captured at submit time, because the input field is overwritten with
    /// "waiting..." before the request body is built.
    /// </summary>
    private string mQuestion = "";
    /// <summary>
    /// Alternating user and assistant entries, appended after each successful reply and sent whole
    /// as the history of the next request; nothing here trims it.
    /// </summary>
    private List<object> mHistoryList = new List<object>();

    // the AI NPC service's chat address, as the server setting names it
    internal static string apiUrl = "https://ai-npc.example/api/ai-npc/v1/chat/completions";

 

    /// <summary>
    /// Only root objects of the active scene named "VRM" are checked; when one has an
    /// NpcAvatarController, its AudioSource replaces the serialized one, and with several matches
    /// the last one wins.
    /// </summary>
    void Start()
    {
        foreach (GameObject obj in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
        {
            if (obj.name == "VRM")
            {
                NpcAvatarController npcController = obj.GetComponent<NpcAvatarController>();
                if (npcController != null)
                {
                    _audioSource = npcController.GetComponent<AudioSource>();
                }
            }
        }
        _inputField.onSubmit.AddListener(OnSubmit);
        // Removes any items already under the list content so the panel opens with an empty
        // conversation.
        foreach (Transform child in _contentListView.transform)
        {
          Destroy(child.gameObject);
        }
        // A single space passes the IsNullOrEmpty check in OnSubmitClick, so opening the panel
        // sends one request and adds that reply's item to the list.
        _inputField.text = " ";
        OnSubmitClick();
    }
    /// <summary>
    /// Waits one frame so the layout includes the newly added item; a vertical normalized position
    /// of 0 is the bottom of the scroll view.
    /// </summary>
    IEnumerator ScrollToBottomNextFrame()
    {
            yield return null;
            _scrollRect.verticalNormalizedPosition = 0f;

    }

    /// <summary>
    /// The submitted string is not used; OnSubmitClick reads the input field again.
    /// </summary>
    private void OnSubmit(string text)
    {
        
        OnSubmitClick();
    }

    /// <summary>
    /// Raises both close events before destroying the panel's GameObject.
    /// </summary>
    public void OnCloseBtnClick()
    {
        EventBus.TriggerEvent(new AIChatPanelCloseEvent());
        EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.HostControlPanel));
        Destroy(gameObject);
    }

    /// <summary>
    /// An empty field returns without sending anything.
    /// </summary>
    public void OnSubmitClick()
    {
        if (string.IsNullOrEmpty(_inputField.text))
            return;
        Debug.Log("OnSubmitClick _inputData.text=" + _inputField.text);

        mQuestion = _inputField.text;
        _inputField.text = "waiting...";
        StartCoroutine(SendChatRequest());
    }


    /// <summary>
    /// Works on a local copy of mQuestion; on success the copy is replaced by the server's version
    /// of the question.
    /// </summary>
    IEnumerator SendChatRequest()
    {
        string qustion = mQuestion;
      
        var requestBody = new
        {
            npcId = "YOUR_NPC_ID",
            chatInput = new { content = qustion, mimeType = "text/plain" },
            history = mHistoryList.ToArray(),
            speechConfig = new
            {
                languageCode = VRMeetingDataManager.instance ? VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.preferedLanguage : "en-US",
                audioMimeType = "audio/wav",
            }
        };

        string json = JsonConvert.SerializeObject(requestBody, Formatting.Indented);

        
        using (UnityWebRequest req = new UnityWebRequest(apiUrl, "POST"))
        {
            if (!string.IsNullOrEmpty(json)) 
            {
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(json);
                req.uploadHandler = new UploadHandlerRaw(bodyRaw);
                req.downloadHandler = new DownloadHandlerBuffer();
                req.SetRequestHeader("Content-Type", "application/json");
                req.SetRequestHeader("accept", "application/json");
                req.SetRequestHeader("X-Braribex-Forwarded-For", "vr-ai-npc");
                req.SetRequestHeader("X-BRARIBEX-Account-Id", "YOUR_ACCOUNT_ID");
                // Suspends the coroutine until the request finishes or fails.
                yield return req.SendWebRequest();
                if (req.result == UnityWebRequest.Result.Success)
                {
                    var responseObject = JSON.Parse(req.downloadHandler.text);
                    // lastIndex is the entry count, and the last two entries are read as the user
                    // turn and the assistant turn; with 4 entries, index 2 gives the question and
                    // index 3 gives the answer.
                    int lastIndex = responseObject["data"]["history"].AsArray.Count;
                    qustion = responseObject["data"]["history"][lastIndex - 2]["content"].Value;
                    string answer = responseObject["data"]["history"][lastIndex - 1]["content"].Value;
                    // The reply's outputData is base64 audio that is decoded and parsed as WAV
                    // into a clip named "chatAudio".
                    var base64config = responseObject["data"]["chatOutput"]["outputData"].Value;
                    byte[] audioBytes = System.Convert.FromBase64String(base64config);
                    AudioClip audioClip = WaveFile.ParseWAV("chatAudio", audioBytes);
                    // Audio plays only when an AudioSource was found or assigned; the text is
                    // still shown without one.
                    if (_audioSource != null)
                    {
                        _audioSource.clip = audioClip;
                        _audioSource.loop = false;
                        _audioSource.Play();
                    }
                    // The history stores the texts returned by the server, not the text the user
                    // typed.
                    mHistoryList.Add(new { content = qustion, role = "user" });
                    mHistoryList.Add(new { content = answer, role = "assistant" });

                    Debug.Log("Q:" + qustion + " A:" + answer + " _inputData=" + mQuestion);
                    // The item is created under the list content, so each successful reply adds
                    // one row.
                    GameObject item = Instantiate(_aiChatItem, _contentListView.transform);
                    item.GetComponent<AIChatItemController>().SetText(qustion, answer);
                    StartCoroutine(ScrollToBottomNextFrame());
                }
                else
                {
                    // On failure the history and the list are left unchanged.
                    Debug.LogError("Error: " + req.error);
                }
                // The field is cleared after both success and failure, which replaces the
                // "waiting..." text.
                _inputField.text = "";
            }
        }
    }

    public void OnInputEditBoxClick()
    {
        OpenKeyboard();
    }

    private void OpenKeyboard()
    {
        Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
        // Places the keyboard 0.65 units in front of the head and 0.55 units below it, tilted 50
        // degrees further down in pitch.
        Vector3 keyboardPos = head.position + head.forward * 0.65f + new Vector3(0, -0.55f, 0);
        Vector3 keyboardRot = new Vector3(head.rotation.eulerAngles.x + 50, head.rotation.eulerAngles.y, head.rotation.z);
        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
        // In non-VR mode the keyboard is bound to the input field and Enter submits; otherwise the
        // OUTPUT key only closes the keyboard.
        if (VRSystem.instance.IsNonVRMode)
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(), keyboardPos, Vector3.one * 0.0005f, keyboardRot, CurrentKeyboardPlace.Room, false,
                      OnKeyboardCloseBtnClicked, OnViewerCanvasEnterKeyPressed, null, null, null, false, null);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.RegisterInputField(_inputField);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.TARGET_INPUTFIELD);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnViewerKeyboardInputChange);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetContinueEditAfterEndEdit(true);
        }
        else
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(), keyboardPos, Vector3.one * 0.0005f, keyboardRot, CurrentKeyboardPlace.Room, false,
                    OnKeyboardCloseBtnClicked, OnEnterKeyPressed, OnInputDirty, null, null, false, null);

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
        }
        // Starts each keyboard session with empty keyboard text.
        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText("");
    }

    private void OnKeyboardCloseBtnClicked()
    {
        ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
        ManagerComponent<MultiLanguageKeyboardManager>.Instance.UnRegisterInputField(_inputField);
    }

    /// <summary>
    /// Only the ENTER key sends the question; other key types are ignored.
    /// </summary>
    private void OnViewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
    {
        if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
        {
            Debug.Log("ENTER");
            OnSubmitClick();
        }
    }

    private void OnViewerKeyboardInputChange(string inStr)
    {
        Debug.Log("OnViewerKeyboardInputChange Text:" + inStr);
    }

    /// <summary>
    /// Closes the keyboard without sending; the question goes out only through the input field's
    /// own submit.
    /// </summary>
    private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
    {
        if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
        }
    }

    private void OnKeyboardInputChange(string inStr)
    {
        Debug.Log("OnKeyboardInputChange Text:" + inStr);
    }

    private void OnInputDirty(bool isDirty)
    {
    }
}
