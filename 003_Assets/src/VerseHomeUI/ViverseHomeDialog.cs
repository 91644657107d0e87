/*
 * Drives one pop-up dialog: localized title, content, button and checkbox texts, an icon, extra
 * text rows, and placement in front of the player. Callers fill it through the Set/Active methods,
 * which store the localization keys and format parameters so that ChangeLanguage can rebuild every
 * text from the same keys when the dialog is enabled. Button and checkbox input arrives either
 * from UI click handlers or from EventBus events, which are matched to this instance by instance
 * id. For the two checkbox dialog types, the checkbox choice is saved through
 * VRMeetingDialogManager before the stored confirm or cancel callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events.UI;
using VRMeeting.UI;
using CommonComponent;
using SmartLocalization;
using VRMeeting.Teleport;

namespace VerseHomeUI
{
    public class ViverseHomeDialog : MonoBehaviour
    {
        /// <summary>
        /// Identifier passed to SaveDontShowAgain. It is set by ActiveCheckBox or SetDialogId.
        /// </summary>
        private string dialogId;
        /// <summary>
        /// Decides through IsCheckBoxDialog whether checkbox text, checkbox state and saving are
        /// active. Assign it before any checkbox text is set.
        /// </summary>
        private VRMeetingDialogManager.DialogType dialogType;   

        [Header("Text")]
        public TextMeshProUGUI textTitle;
        public TextMeshProUGUI textSTitle;
        public TextMeshProUGUI textContent;
        public TextMeshProUGUI textURL;
        public TextMeshProUGUI textSkip;
        public TextMeshProUGUI textNext;

        [Header("Main UI")]
        public GameObject nextBtn;
        public GameObject skipBtn;
        public GameObject iconRoot;
        public Image icon;
        public Sprite okIcon;
        public Sprite errorIcon;
        public Sprite warningIcon;
        public Sprite viveBrowserIcon;
        /// <summary>
        /// Last key applied by SetTitleKey. ChangeLanguage re-localizes from this key, so setting
        /// it in the Inspector also gives an initial title.
        /// </summary>
        public string titleKey;
        public string contentKey;
        public string urlKey;
        public string nextKey;
        public string skipKey;

        [SerializeField]
        private TextMeshProUGUI[] additionTextsArray;

        /// <summary>
        /// Extra rows shown in additionTextsArray. Each entry renders itself through OutputString.
        /// </summary>
        public VRMeetingDialogManager.CommonMessageAdditionString[] additionStringDatas;

        private System.Action confirmedCallback;
        private System.Action canceledCallback;
        private System.Action urlCallback;
        /// <summary>
        /// When true, Update repositions the dialog every frame instead of only on enable.
        /// </summary>
        private bool alwaysMoveInFrontOfPlayer;
        /// <summary>
        /// Defaults to 0 until SetInFrontOfPlayerHeight is called.
        /// </summary>
        private float inFrontOfPlayerHeight;

        /// <summary>
        /// Format arguments kept from the last keyed title or content call, so ChangeLanguage can
        /// reformat them after a language switch.
        /// </summary>
        private string[] titleParms;
        private string[] messageParms;

        [SerializeField]
        private GameObject checkedBoxRoot;
        [SerializeField]
        private GameObject checkedBoxObj;
        [SerializeField]
        private GameObject uncheckedBoxObj;
        [SerializeField]
        private TextMeshProUGUI checkBoxText;
        /// <summary>
        /// Distance passed to the front-menu manager. In the desktop branch of MoveInFrontOfPlayer
        /// it is negated and doubled.
        /// </summary>
        private float inFrontOfPlayerDistance = 2.0f;
        /// <summary>
        /// Current checkbox state. It is reset to false on every enable for checkbox dialogs and
        /// sent as the saved value on confirm or cancel.
        /// </summary>
        private bool isChcekBoxChecked = false;
        [SerializeField]
        private GameObject dialogueRoot;

        //Hand tracking
        [SerializeField]
        private Collider[] interactColliderArray;

        /// <summary>
        /// Resolved lazily by SetSortingLayer from the first Canvas in the children.
        /// </summary>
        private Canvas canvas;

        /// <summary>
        /// Stays empty until SetCheckBoxText runs for a checkbox dialog. While empty,
        /// ChangeLanguage leaves the checkbox text alone.
        /// </summary>
        private string checkBoxLocalizationKey = string.Empty;
        //  用於"取消框"、"CheckBox Dialog"檢查框內的文本ID
        private string dontShowAgainLocalizationKey = "STRING_MessageMenu_CheckBox_DontShowAgain";
        //  用於"回家選單"、"Viverse Home Menu"檢查框內的文本ID
        private string rememberSettingLocalizationKey = "STRING_MessageMenu_CheckBox_ApplySetting";

        public VRMeetingDialogManager.DialogType DialogType { get { return dialogType; } }
       
        /// <summary>
        /// Returns null when no addition data is set. Otherwise it returns one rendered string per
        /// entry, in the same order, e.g. two entries give a two-element array.
        /// </summary>
        public string[] AdditionStrings 
        { 
            get
            {
                string[] result = null;
                if (additionStringDatas != null)
                {
                    result = new string[additionStringDatas.Length];
                    for (int i = 0; i < additionStringDatas.Length; i++)
                    {
                        result[i] = additionStringDatas[i].OutputString();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Subscribes once per object lifetime, not per enable. The handlers therefore still
        /// receive events while the dialog is inactive, which is why each of them checks activeSelf
        /// first.
        /// </summary>
        private void Awake()
        {
            EventBus.StartListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StartListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StartListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
        }

        void Start()
        {

        }

        /// <summary>
        /// Mirrors Awake so the bus holds no handlers of a destroyed dialog.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("[ViverseHomeDialog]:OnDestroy: " + gameObject.name);

            EventBus.StopListeningEvent<CommonConfirmMenuClickedEvent>(OnReceiveCommonConfirmMenuClicked);
            EventBus.StopListeningEvent<CommonCancelMenuClickedEvent>(OnReceiveCommonCancelMenuClicked);
            EventBus.StopListeningEvent<CommonCheckBoxSelectedEvent>(OnReceiveCommonCheckBoxSelecte);
        }

        void Update()
        {
            // The follow flag is set by SetDialogue or SetAlwaysMoveInFrontOfPlayer.
            if (alwaysMoveInFrontOfPlayer)
            {
                MoveInFrontOfPlayer();
            }          
        }

        /// <summary>
        /// Runs on every activation, including from Open. It announces focus, shows the backdrop,
        /// refreshes all texts for the current language, places the dialog, and clears the checkbox
        /// so each showing starts unchecked.
        /// </summary>
        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent("ViverseHomeDialog"));
            BackdropUiManager.instance.ShowBackdropUi(3079);
            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            
            ChangeLanguage();
            MoveInFrontOfPlayer();
            if (IsCheckBoxDialog())
            {
                SetCheckBoxValue(false);
            }
        }
        /// <summary>
        /// Reverses the focus, backdrop and overlay calls made in OnEnable.
        /// </summary>
        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent("ViverseHomeDialog"));
            BackdropUiManager.instance.HideBackdropUi();
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Re-applies every stored key: title and content with their saved parameters, both
        /// buttons, the checkbox text and the addition rows. A key that was never set is skipped,
        /// so any text set directly through a *Text method stays unchanged.
        /// </summary>
        public virtual void ChangeLanguage()
        {
            if (!string.IsNullOrEmpty(titleKey))
            {
                SetTitleKey(titleKey, titleParms);
            }
            if (!string.IsNullOrEmpty(contentKey))
            {
                SetContentKey(contentKey, messageParms);
            }
            if (!string.IsNullOrEmpty(skipKey))
            {
                SetCancelBtnKey(skipKey);
            }
            if (!string.IsNullOrEmpty(nextKey))
            {
                SetConfirmBtnKey(nextKey);
            }
            Debug.Log("[ViverseHomeDialog][ChangeLanguage] checkBoxLocalizationKey: " + checkBoxLocalizationKey);
            if (!string.IsNullOrEmpty(checkBoxLocalizationKey))
            {
                SetCheckBoxText(checkBoxLocalizationKey);
            }
            SetAdditionTexts();
        }

        /// <summary>
        /// Sets texts and callbacks in one call, with follow mode on by default. It passes no
        /// format parameters, so the title and content parameters stored from earlier calls are
        /// overwritten with null.
        /// </summary>
        public void SetDialogue(string sTitleKey, string sContentKey, string sConfirmBtnKey, string sCancelBtnKey, System.Action confirmCallback, System.Action cancelCallback, bool isAlwaysMoveInFrontOfPlayer = true)
        {
            SetTitleKey(sTitleKey);
            SetContentKey(sContentKey);
            SetConfirmBtnKey(sConfirmBtnKey);
            SetCancelBtnKey(sCancelBtnKey);
            confirmedCallback = confirmCallback;
            canceledCallback = cancelCallback;
            alwaysMoveInFrontOfPlayer = isAlwaysMoveInFrontOfPlayer;
        }

        /// <summary>
        /// With parameters, the localized text is formatted only when it contains "{0}". Otherwise
        /// it is shown as is, though the parameters are still kept. For a null or empty key, or a
        /// missing textTitle, the title is cleared instead.
        /// </summary>
        public void SetTitleKey(string sTitleKey, string[] inTitleParms = null)
        {
            if (textTitle != null && !string.IsNullOrEmpty(sTitleKey))
            {
                if (inTitleParms != null)
                {
                    titleParms = inTitleParms;
                    string messageStr = LanguageManager.Instance.GetTextValue(sTitleKey);
                    if (messageStr.Contains("{0}"))
                    {
                        textTitle.text = string.Format(messageStr, inTitleParms);
                    }
                    else
                    {
                        textTitle.text = messageStr;
                    }
                   
                }
                else
                {
                    textTitle.text = LanguageManager.Instance.GetTextValue(sTitleKey);
                }
                // Stored only on success, so ChangeLanguage repeats exactly this key.
                titleKey = sTitleKey;
                
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetTitleKey : textTitle is null. Clear title text.");
                SetTitleText("");
            }
        }

        public void SetTitleText(string sTitle)
        {
            if (textTitle != null)
            {
                textTitle.text = sTitle;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetTitleText : textTitle is null");
            }
        }
        public string GetTitleText()
        {
            if (textTitle != null)
            {
                return textTitle.text;
            }
            return "";
        }

        /// <summary>
        /// Not stored for ChangeLanguage, so this subtitle keeps the language it was set in.
        /// </summary>
        public void SetSTitleKey(string sSTitleKey)
        {
            if (textSTitle != null && !string.IsNullOrEmpty(sSTitleKey))
            {
                textSTitle.text = LanguageManager.Instance.GetTextValue(sSTitleKey);
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetSTitleKey : textSTitle is null");
            }
        }

        public void SetSTitleText(string sContent)
        {
            if (textSTitle != null)
            {
                textSTitle.text = sContent;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetSTitleText : textSTitle is null");
            }
        }

        /// <summary>
        /// The parameters are replaced on every call, so a later call without them makes
        /// ChangeLanguage show the content unformatted. string.Format needs every {n} index in the
        /// text to be lower than the number of parameters.
        /// </summary>
        public void SetContentKey(string sContentKey, string[] msgParms = null)
        {
            if (textContent != null && !string.IsNullOrEmpty(sContentKey))
            {
                string messageStr = LanguageManager.Instance.GetTextValue(sContentKey);
                messageParms = msgParms;
                if (messageParms == null || messageParms.Length == 0) { textContent.text = messageStr; }
                else { textContent.text = string.Format(messageStr, messageParms); }
                contentKey = sContentKey;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetContentKey : textContent is null");
            }
        }

        public void SetContentText(string sContent)
        {
            if (textContent != null)
            {
                textContent.text = sContent;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetContentText : textContent is null");
            }
        }

        public string GetContentText()
        {
            if (textContent != null)
            {
                return textContent.text;
            }
            return "";
        }

        /// <summary>
        /// Like the subtitle, the URL key is not kept, so a language change does not refresh it.
        /// </summary>
        public void SetUrlKey(string sUrlKey)
        {
            if (textURL != null && !string.IsNullOrEmpty(sUrlKey))
            {
                textURL.text = LanguageManager.Instance.GetTextValue(sUrlKey);
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetURLKey : textURL is null");
            }
        }

        /// <summary>
        /// Passing null or an empty array hides every addition row.
        /// </summary>
        public void SetAdditionString(VRMeetingDialogManager.CommonMessageAdditionString[] datas = null)
        {
            additionStringDatas = datas;
            SetAdditionTexts();
        }

        public void SetConfirmBtnKey(string sConfirmBtnKey)
        {
            if (textNext != null && !string.IsNullOrEmpty(sConfirmBtnKey))
            {
                textNext.text = LanguageManager.Instance.GetTextValue(sConfirmBtnKey);
                nextKey = sConfirmBtnKey;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetConfirmBtnKey : textNext is null");
            }
        }

        public void SetConfirmBtnText(string sText)
        {
            if (textNext != null)
            {
                textNext.text = sText;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetConfirmBtnText : textNext is null");
            }
        }

        /// <summary>
        /// The cancel text is the "skip" button. Its key is kept for ChangeLanguage.
        /// </summary>
        public void SetCancelBtnKey(string sCancelBtn)
        {
            if (textSkip != null && !string.IsNullOrEmpty(sCancelBtn))
            {
                textSkip.text = LanguageManager.Instance.GetTextValue(sCancelBtn);
                skipKey = sCancelBtn;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: SetCancelBtnKey : textSkip is null");
            }
        }

        public void SetConfirmCallback(System.Action confirmCallback)
        {
            confirmedCallback = confirmCallback;
        }

        public void SetCancelCallback(System.Action cancelCallback)
        {
            canceledCallback = cancelCallback;
        }

        public void SetUrlCallback(System.Action URLCallback)
        {
            urlCallback = URLCallback;
        }

        public void SetAlwaysMoveInFrontOfPlayer(bool isAlwaysMoveInFrontOfPlayer)
        {
            alwaysMoveInFrontOfPlayer = isAlwaysMoveInFrontOfPlayer;
        }

        public void SetInFrontOfPlayerDistance(float fDis)
        {
            inFrontOfPlayerDistance = fDis;
        }

        public void SetInFrontOfPlayerHeight(float fHeight)
        {
            inFrontOfPlayerHeight = fHeight;
        }

        /// <summary>
        /// Waits one frame before applying, so these values land after the positioning work started
        /// in the current frame. Note that localPosition is parent-relative while eulerAngles is in
        /// world space. StartCoroutine needs the object to be active.
        /// </summary>
        public void SetTransform(Vector3 localPos, Vector3 eulerAngles)
        {
            StartCoroutine(SetTransformCorutine(localPos, eulerAngles));
        }

        private IEnumerator SetTransformCorutine(Vector3 localPos, Vector3 eulerAngles)
        {
            yield return null;

            gameObject.transform.localPosition = localPos;
            gameObject.transform.eulerAngles = eulerAngles;
        }
     
        public GameObject GetNextBtn()
        {
            return nextBtn;
        }

        public GameObject GetSkipBtn()
        {
            return skipBtn;
        }

        /// <summary>
        /// Hiding skip while next is still visible centers the content and the lone confirm button.
        /// Hiding both sets the root's minimum height to 300. Showing skip again does not undo
        /// either layout change.
        /// </summary>
        public void ActiveSkipBtn(bool bActive)
        {
            if (skipBtn != null)
            {
                skipBtn.SetActive(bActive);
                // After SetActive this check equals !bActive.
                if (!skipBtn.activeSelf)
                {
                    if( (nextBtn != null) && nextBtn.activeSelf)
                    {
                        //只有confirm
                        if (dialogueRoot != null && dialogueRoot.GetComponent<VerticalLayoutGroup>() != null)
                        {
                            dialogueRoot.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperCenter;
                        }
                        if(nextBtn.GetComponent<HorizontalLayoutGroup>() != null)
                        {
                            nextBtn.GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                            nextBtn.GetComponent<HorizontalLayoutGroup>().padding.left = 0;
                        }
                    }
                    else
                    {
                        // Cancel foucs exisiting, set dialog min height
                        Debug.Log("[ViverseHomeDialog]: ActiveSkipBtn : All buttons disabled. Reduce dialog size.");
                        if (dialogueRoot != null && dialogueRoot.GetComponent<LayoutElement>() != null)
                        {
                            dialogueRoot.GetComponent<LayoutElement>().minHeight = 300;
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: ActiveSkipBtn : skipBtn is null");
            }
        }

        /// <summary>
        /// Only handles the case where both buttons are hidden, using the same 300 minimum height
        /// as ActiveSkipBtn.
        /// </summary>
        public void ActiveNextBtn(bool bActive)
        {
            if (nextBtn != null)
            {
                nextBtn.SetActive(bActive);
                if (!nextBtn.activeSelf)
                {
                    if (skipBtn != null && !skipBtn.activeSelf)
                        {
                        // Cancel foucs exisiting, set dialog min height
                        Debug.LogError("[ViverseHomeDialog]: ActiveNextBtn : All buttons disabled. Reduce dialog size.");
                        if (dialogueRoot != null && dialogueRoot.GetComponent<LayoutElement>() != null)
                        {
                            dialogueRoot.GetComponent<LayoutElement>().minHeight = 300;
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: ActiveNextBtn : nextBtn is null");
            }
        }

        public void ActiveURL(bool bActive)
        {
            if (textURL != null)
            {
                textURL.gameObject.SetActive(bActive);
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: EnableURL : textURL is null");
            }
        }
        
        /// <summary>
        /// Order matters here. SetDialogType runs first so that IsCheckBoxDialog passes. It also
        /// sets the type's default checkbox text, which the given sCheckBoxKey then replaces. A
        /// type other than the two checkbox types leaves the text unchanged.
        /// </summary>
        public void ActiveCheckBox(string sDialogueID, string sCheckBoxKey, VRMeetingDialogManager.DialogType theType)
        {
            if (checkedBoxRoot != null)
            {
                dialogId = sDialogueID;
                SetDialogType(theType);
                checkedBoxRoot.SetActive(true);
                if (uncheckedBoxObj != null)
                {
                    uncheckedBoxObj.SetActive(true);
                }
                if (checkedBoxObj != null)
                {
                    checkedBoxObj.SetActive(false);
                }
                SetCheckBoxText(sCheckBoxKey);
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: ActiveCheckBox : checkedBoxRoot is null");
            }
        }

        public void ActiveTtile(bool bActive)
        {
            if (textTitle != null)
            {
                textTitle.gameObject.SetActive(bActive);
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: ActiveTtile : textTitle is null");
            }
        }

        /// <summary>
        /// An icon type not listed here leaves both the root and the sprite as they were. If the
        /// matching sprite is missing, the root is shown with the previous sprite.
        /// </summary>
        public void ActiveIcon(VRMeetingDialogManager.DialogIconType dialogIconType)
        {
            if (iconRoot != null)
            {
                if (dialogIconType == VRMeetingDialogManager.DialogIconType.None)
                {
                    iconRoot.SetActive(false);
                }
                else if (dialogIconType == VRMeetingDialogManager.DialogIconType.Ok)
                {
                    iconRoot.SetActive(true);
                    if (icon != null && okIcon != null)
                    {
                        icon.sprite = okIcon;
                    }
                }
                else if (dialogIconType == VRMeetingDialogManager.DialogIconType.Error)
                {
                    iconRoot.SetActive(true);
                    if (icon != null && errorIcon != null)
                    {
                        icon.sprite = errorIcon;
                    }
                }
                else if (dialogIconType == VRMeetingDialogManager.DialogIconType.Warning)
                {
                    iconRoot.SetActive(true);
                    if (icon != null && warningIcon != null)
                    {
                        icon.sprite = warningIcon;
                    }
                }
                else if (dialogIconType == VRMeetingDialogManager.DialogIconType.ViveBrowser)
                {
                    iconRoot.SetActive(true);
                    if (icon != null && viveBrowserIcon != null)
                    {
                        icon.sprite = viveBrowserIcon;
                    }
                }
            }
        }

        /// <summary>
        /// Uses activeSelf, so it reports the root's own flag even while a parent is inactive.
        /// </summary>
        public bool IsIconVisible()
        {
            if (iconRoot != null && iconRoot.activeSelf == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void AlignContentToMiddle()
        {
            if (dialogueRoot != null)
            {
                dialogueRoot.GetComponent<VerticalLayoutGroup>().childAlignment = TextAnchor.UpperCenter;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog]: AlignContentToMiddle : dialogueRoot is null");
            }
        }

        /// <summary>
        /// Does nothing if the root has no LayoutElement.
        /// </summary>
        public void SetLayoutWidth(float fWidth)
        {
            if (dialogueRoot != null && dialogueRoot.GetComponent<LayoutElement>() != null)
            {
                dialogueRoot.GetComponent<LayoutElement>().preferredWidth = fWidth;
            }
        }

        /// <summary>
        /// Both checkbox dialog types save the choice with "DialogOptionOk". The confirm callback
        /// runs only after the save call returns.
        /// </summary>
        public void OnClickConfirm()
        {
            if (IsCheckBoxDialog())
            {
                Debug.Log("[ViverseHomeDialog][OnClickConfirm] Save dialog setting to server. Dialog id: " + dialogId + ", option: DialogOptionOk");
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, isChcekBoxChecked, "DialogOptionOk");
            }
            confirmedCallback?.Invoke();

        }

        /// <summary>
        /// Only ViverseConfirmCancelWithCheckBoxOption saves on cancel, with "DialogOptionCancel".
        /// ViverseConfirmWithCheckBox cancels without saving.
        /// </summary>
        public void OnClickCancel()
        {
            if (dialogType == VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption)
            {
                Debug.Log("[ViverseHomeDialog][OnClickCancel] Save dialog setting to server. Dialog id: " + dialogId + ", option: DialogOptionCancel");
                VRMeetingDialogManager.instance.SaveDontShowAgain(dialogId, isChcekBoxChecked, "DialogOptionCancel");
            }
            canceledCallback?.Invoke();
        }

        public void OnClickURL()
        {
            urlCallback?.Invoke();
        }

        /// <summary>
        /// The first Canvas found is cached, so later calls reuse it.
        /// </summary>
        public void SetSortingLayer(int sortingOrder_)
        {
            if (canvas == null)
            {
                canvas = GetComponentInChildren<Canvas>();
            }
            if (canvas)
            {
                Debug.Log("[ViverseHomeDialog][SetSortingLayer] Set canvas.sortingOrder to " + sortingOrder_);
                canvas.sortingOrder = sortingOrder_;
            }
            else
            {
                Debug.LogError("[ViverseHomeDialog][SetSortingLayer] canvas not found");
            }
        }

        /// <summary>
        /// The negated, doubled distance is used only when the 2D menu is open and the app runs in
        /// non-VR mode. Every other combination uses the plain values, e.g. distance 2 passes 2
        /// there and -4 in desktop mode.
        /// </summary>
        private void MoveInFrontOfPlayer()
        {
            if (!VRMeeting2DMenuManager.IsOpen || !VRSystem.instance.IsNonVRMode)
            {
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, inFrontOfPlayerDistance, inFrontOfPlayerHeight);
            }
            else
            {
                //For desktop mode, fix VIVERSE Home's distance to camera
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, -inFrontOfPlayerDistance * 2f, inFrontOfPlayerHeight);
            }
        }

        /// <summary>
        /// Activation triggers OnEnable (focus, texts, placement) before the viewer is notified.
        /// </summary>
        public void Open()
        {
            if (gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
            }
            NotifyViewerOpenUi();
        }

        public void NotifyViewerOpenUi()
        {
            EventBus.TriggerEvent(new OpenViverseViewerCommonMenuEvent(this));
        }

        public void NotifyViewerCloseUi()
        {
            EventBus.TriggerEvent(new CloseViverseViewerCommonMenuEvent(this));
        }

        /// <summary>
        /// The viewer is notified before deactivation, and OnDisable runs during SetActive(false).
        /// The completion callback then runs synchronously, even if the dialog was already
        /// inactive.
        /// </summary>
        public void Close(System.Action closeCompleteCallback = null)
        {
            NotifyViewerCloseUi();
            if (gameObject.activeSelf == true)
            {
                gameObject.SetActive(false);
            }
            closeCompleteCallback?.Invoke();
        }
        public void SetDialogId(string dialogId)
        {
            this.dialogId = dialogId;
        }
        public string GetDialogId()
        {
            return dialogId;
        }
        /// <summary>
        /// Only the two checkbox types set a default checkbox text: the remember-setting key for
        /// the cancel variant and the don't-show-again key for the confirm variant. Other types
        /// just record the type.
        /// </summary>
        public void SetDialogType(VRMeetingDialogManager.DialogType dialogType)
        {
            this.dialogType = dialogType;
            switch (dialogType)
            {
                case VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption:
                    SetCheckBoxText(rememberSettingLocalizationKey); //在"回家選單"中使用，可記住設定至伺服器，此時"不再提醒"的文本ID為"STRING_MessageMenu_CheckBox_ApplySetting"
                    break;
                case VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox:
                    SetCheckBoxText(dontShowAgainLocalizationKey);
                    break;
            }
        }

        /// <summary>
        /// Toggles the state only for checkbox dialogs, so clicks on other dialog types change
        /// nothing.
        /// </summary>
        public void OnCheckBoxClicked()
        {
            if (IsCheckBoxDialog())
            {
                SetCheckBoxValue(!isChcekBoxChecked);
            }
        }

        /// <summary>
        /// Keeps the flag and both checkbox visuals in step. Exactly one of the two objects is
        /// shown.
        /// </summary>
        private void SetCheckBoxValue(bool isChecked)
        {
            isChcekBoxChecked = isChecked;
            checkedBoxObj.SetActive(isChecked);
            uncheckedBoxObj.SetActive(!isChecked);
        }

        /// <summary>
        /// Moves the checkbox among its siblings, which changes where the layout group places it.
        /// </summary>
        public void AdjustCheckBoxOrder(int nIndex)
        {
            if (checkedBoxRoot != null)
            {
                checkedBoxRoot.transform.SetSiblingIndex(nIndex);
            }
            else
            {
                Debug.LogWarning("[ViverseHomeDialog]:[AdjustCheckBoxOrder]: checkedBoxRoot is null");
            }
            
        }

        /// <summary>
        /// Set checkbox checked state text.
        /// Checked state is true:
        ///     Text is "Do not show again" for CheckBoxDialog,
        ///     Text is "Remember setting?" for ViverseHomeMenu.
        /// Check state is false:
        ///     Texts are same as above
        /// </summary>
        public void SetCheckBoxText(string localizationKey)
        {
            Debug.Log("[ViverseHomeDialog][SetCheckBoxText][Enter]");
            // Ignored unless the dialog type is a checkbox type, so SetDialogType must come first.
            if (IsCheckBoxDialog())
            {
                // Record text localization key
                checkBoxLocalizationKey = localizationKey;
                var value = SmartLocalization.LanguageManager.Instance.GetTextValue(localizationKey);
                Debug.Log("[ViverseHomeDialog][SetCheckBoxText] value: " + value);
                // Falls back to the raw key when localization returns nothing, so the row is never
                // left blank.
                if (string.IsNullOrEmpty(value))
                {
                    checkBoxText.text = localizationKey;
                }
                else
                {
                    checkBoxText.text = value;
                }
            }
            Debug.Log("[ViverseHomeDialog][SetCheckBoxText][Leave]");
        }

        /// <summary>
        /// All rows are hidden first, then the first min(rows, datas) rows are filled and shown.
        /// For example, with 3 rows and 2 entries, rows 0 and 1 show text and row 2 stays hidden.
        /// Surplus entries are dropped.
        /// </summary>
        private void SetAdditionTexts()
        {
            Debug.Log("[ViverseHomeDialog][SetAdditionTexts][Enter]");
            if (additionTextsArray != null && additionTextsArray.Length > 0)
            {
                for (int i = 0; i < additionTextsArray.Length; i++)
                {
                    if (additionTextsArray[i].gameObject.activeSelf)
                    {
                        additionTextsArray[i].gameObject.SetActive(false);
                    }
                }
            }
            if (additionStringDatas != null && additionStringDatas.Length > 0 && additionTextsArray != null && additionTextsArray.Length > 0)
            {
                int len = (additionTextsArray.Length > additionStringDatas.Length ) ? additionStringDatas.Length : additionTextsArray.Length;
                for (int i = 0; i < len; i++)
                {
                    additionTextsArray[i].text = additionStringDatas[i].OutputString();
                    if (!additionTextsArray[i].gameObject.activeSelf)
                    {
                        additionTextsArray[i].gameObject.SetActive(true);
                    }
                }
            }
            Debug.Log("[ViverseHomeDialog][SetAdditionTexts][Leave]");
        }

        private bool IsCheckBoxDialog()
        {
            if (dialogType == VRMeetingDialogManager.DialogType.ViverseConfirmWithCheckBox || dialogType == VRMeetingDialogManager.DialogType.ViverseConfirmCancelWithCheckBoxOption)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Hand Recognition UI setting
        /// </summary>
        public void SetupHandTrackingUI() 
        {
            for (int i = 0; i < interactColliderArray.Length; i++) 
            {
                if (interactColliderArray[i] != null) 
                {
                    interactColliderArray[i].gameObject.AddComponent<HandTrackingUIItem>().UIType = HandTrackingTeleportController.HandTrackingUIType.Tutorial;
                }
            }
        }

        /// <summary>
        /// Every dialog receives every confirm event. Only the one whose instance id equals the
        /// event's VrViverseCommonMenu acts, and only while active.
        /// </summary>
        public void OnReceiveCommonConfirmMenuClicked(CommonConfirmMenuClickedEvent nowEvent)
        {
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[ViverseHomeDialog] Don't handle this confirm event, due to the object is deactive");
                return;
            }
            if (nowEvent.menuController != null && nowEvent.menuController.VrViverseCommonMenu != null && nowEvent.menuController.VrViverseCommonMenu.GetInstanceID() == GetInstanceID())
            {
                OnClickConfirm();
            }
        }

        public void OnReceiveCommonCancelMenuClicked(CommonCancelMenuClickedEvent nowEvent)
        {
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[ViverseHomeDialog] Don't handle this cancel event, due to the object is deactive");
                return;
            }
            if (nowEvent.menuController != null && nowEvent.menuController.VrViverseCommonMenu != null && nowEvent.menuController.VrViverseCommonMenu.GetInstanceID() == GetInstanceID())
            {
                OnClickCancel();
            }
        }

        /// <summary>
        /// Uses the event's explicit isChecked value instead of toggling, and only for checkbox
        /// dialog types.
        /// </summary>
        public void OnReceiveCommonCheckBoxSelecte(CommonCheckBoxSelectedEvent nowEvent)
        {
            if (!gameObject.activeSelf)
            {
                Debug.LogWarning("[ViverseHomeDialog] Don't handle this cancel event, due to the object is deactive");
                return;
            }
            if (nowEvent.menuController != null && nowEvent.menuController.VrViverseCommonMenu != null && nowEvent.menuController.VrViverseCommonMenu.GetInstanceID() == GetInstanceID() && IsCheckBoxDialog())
            {
                SetCheckBoxValue(nowEvent.isChecked);
            }
        }

    }
}
