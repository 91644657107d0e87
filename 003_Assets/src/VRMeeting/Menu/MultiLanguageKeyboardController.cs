/*
 * Runs one on-screen keyboard built from eight sub-keyboards (ENG, SYMBOLS, UMLAUTS, VOT, CHT,
 * CHS, VIEWER_CANVAS and TARGET_INPUTFIELD), and shows one of them at a time through
 * currentKeyboardController. OnEnable and OpenKeyboard go through OpenSpecificKeyboard, which
 * hides every sub-keyboard, picks one and opens it fresh. Language changes arrive as
 * SwitchKeyboardLanguageEvent on the EventBus and go through SwitchKeyboardLanguage, which moves
 * the text, cursor and mode flags from the outgoing sub-keyboard to the incoming one. The fields
 * currentUsedKeyboard and previousUsedKeyboard are shared by both paths: the first names the
 * layout shown now, and the second names the layout to return to after a temporary layout. Most
 * public members forward to the current sub-keyboard or to the control-button bar, and many of
 * them only log when no sub-keyboard has been picked yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UOT;
using CommonComponent;
using VRMeeting.Events.Eye;
using VRMeeting.Events.MultiLanguageKeyboard;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Most public calls need a sub-keyboard to be chosen first. The first OnEnable, or any
    /// OpenKeyboard call, does that.
    /// </summary>
    public class MultiLanguageKeyboardController : MonoBehaviour
    {
        /// <summary>
        /// OpenKeyboard and CloseKeyboard toggle this root, and IsKeyboardVisible reads its
        /// activeSelf.
        /// </summary>
        [SerializeField] private GameObject keyboardRoot;
        /// <summary>
        /// Shown only while the enter key is held, through SetEnterKeyPressed.
        /// </summary>
        [SerializeField] private GameObject inputFieldHighlight;
        /// <summary>
        /// Hidden by the lobby and create-room-description control layouts, and shown by the
        /// in-room and virtual-desktop ones.
        /// </summary>
        [SerializeField] private GameObject dragableRoot;
        /// <summary>
        /// Toggled together with the control bar. OpenSpecificKeyboard hides both for the two IME
        /// layouts, but SetCurrentKeyboard hides them only for VIEWER_CANVAS.
        /// </summary>
        [SerializeField] private GameObject backgroundObject;

        /// <summary>
        /// sub keyboard
        /// </summary>
        [SerializeField] private ENKeyboardController enKeyboardController;
        [SerializeField] private SymbolsKeyboardController symbolsKeyboardController;
        [SerializeField] private UmlautKeyboardController umlautKeyboardController;
        [SerializeField] private VOTKeyboardController votKeyboardController;
        [SerializeField] private CHTKeyboardController chtKeyboardController;
        [SerializeField] private CHSKeyboardController chsKeyboardController;
        [SerializeField] private ViewerCanvasKeyboardController viewerCanvasKeyboardController;
        [SerializeField] private TargetInputFieldKeyboardController targetInputFieldKeyboardController;
        [SerializeField] private KeyboardControlBtnController controlBtnController;
        /// <summary>
        /// The single visible sub-keyboard. It stays null until the first OpenSpecificKeyboard,
        /// which is why most public methods check it before forwarding.
        /// </summary>
        private MultiLanguageKeyboardBaseController currentKeyboardController;

        /// <summary>
        /// Visible in the inspector, but every open or switch overwrites it, so the inspector value
        /// only matters before the first open.
        /// </summary>
        [SerializeField] private KeyboardLanguageType currentUsedKeyboard = KeyboardLanguageType.ENG;
        /// <summary>
        /// Return target for PREVIOUS and for OpenCurrentKeyboard. OpenSpecificKeyboard updates it
        /// for ENG, UMLAUTS, CHT, CHS and the fallback, and leaves it alone for SYMBOLS, VOT and
        /// the IME layouts.
        /// </summary>
        [SerializeField] private KeyboardLanguageType previousUsedKeyboard = KeyboardLanguageType.ENG;

        /// <summary>
        /// Pushed to the current sub-keyboard on every open and every switch, so any limit set on a
        /// sub-keyboard directly is overwritten the next time it opens.
        /// </summary>
        private int maxStringLength = 200;
        /// <summary>
        /// Registration order decides priority when the TARGET_INPUTFIELD sub-keyboard is bound to
        /// a field. RegisterInputField keeps out null entries and duplicates.
        /// </summary>
        private List<TMP_InputField> targetInputFieldList = new List<TMP_InputField>();

        public KeyboardLanguageType CurrentUsedKeyboardType { get { return currentUsedKeyboard; } }
        /// <summary>
        /// Returns the first registered field that is non-null and whose own GameObject is active.
        /// It tests activeSelf, so a field under an inactive parent still qualifies. For example,
        /// the list [A inactive, B active, C active] gives B. It returns null when the list is
        /// empty or no entry qualifies.
        /// </summary>
        private TMP_InputField theInputFieldFirstPriority
        {
            get
            {
                if (targetInputFieldList.Count > 0)
                {
                    foreach (TMP_InputField tempInputField in targetInputFieldList)
                    {
                        if (tempInputField != null && tempInputField.gameObject.activeSelf)
                        {
                            return tempInputField;
                        }
                    }
                }
                return null;
            }
        }

        #region Global UI System

        /// <summary>
        /// Raised from OnDisable with EventArgs.Empty, after which the switch-language subscription
        /// is dropped.
        /// </summary>
        public System.EventHandler KeyboardClosed;

        /// <summary>
        /// Raised at the very start of OnEnable, before the first sub-keyboard is picked. On the
        /// first enable, handlers therefore see currentKeyboardController still null.
        /// </summary>
        public System.EventHandler KeyboardOpened;

        #endregion

        #region Unity Function

        /// <summary>
        /// Announces the keyboard, subscribes to language switches and wires the empty-input
        /// callbacks, all before opening anything, so the first sub-keyboard opened already reports
        /// to the clear button. Only the first enable opens ENG. Later enables keep the last chosen
        /// sub-keyboard and do not reopen it here.
        /// </summary>
        private void OnEnable()
        {
            if (KeyboardOpened != null)
            {
                KeyboardOpened(this, EventArgs.Empty);
            }

            EventBus.TriggerEvent(new KeyboardEnableEvent());
            // Focus is keyed by this GameObject's name, and OnDisable's MenuLeaveFocusEvent uses
            // the same key.
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            // switch keyboard language 
            EventBus.StartListeningEvent<SwitchKeyboardLanguageEvent>(OnKeyboardLanguageChanged);

            SetCheckInputEmptyCallback();

            if (currentKeyboardController == null)
            {
                OpenSpecificKeyboard(KeyboardLanguageType.ENG);
            }
        }

        /// <summary>
        /// Mirrors OnEnable. Unsubscribing here keeps a disabled keyboard from acting on
        /// SwitchKeyboardLanguageEvent.
        /// </summary>
        private void OnDisable()
        {
            if (KeyboardClosed != null)
            {
                KeyboardClosed(this, EventArgs.Empty);
            }

            EventBus.TriggerEvent(new KeyboardDisableEvent());
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.StopListeningEvent<SwitchKeyboardLanguageEvent>(OnKeyboardLanguageChanged);
        }

        #endregion

        /// <summary>
        /// Deactivates all eight sub-keyboard GameObjects, so exactly one is active after
        /// OpenSpecificKeyboard turns its choice back on.
        /// </summary>
        private void HideAllKeyboard()
        {
            enKeyboardController.gameObject.SetActive(false);
            symbolsKeyboardController.gameObject.SetActive(false);
            umlautKeyboardController.gameObject.SetActive(false);
            votKeyboardController.gameObject.SetActive(false);
            chtKeyboardController.gameObject.SetActive(false);
            chsKeyboardController.gameObject.SetActive(false);
            viewerCanvasKeyboardController.gameObject.SetActive(false);
            targetInputFieldKeyboardController.gameObject.SetActive(false);
        }

        /// <summary>
        /// Full open path for OnEnable and OpenKeyboard. It hides every sub-keyboard, sets up the
        /// control bar, picks the sub-keyboard and layout state, then activates and opens it.
        /// Unlike SwitchKeyboardLanguage, it carries over no text, cursor or private/dirty flags.
        /// </summary>
        private void OpenSpecificKeyboard(KeyboardLanguageType targetLanguageKeyboard)
        {
            Debug.Log(string.Format("[MultiLanguageKeyboardController][OpenSpecificKeyboard] targetLanguageKeyboard:{0}", targetLanguageKeyboard));

            HideAllKeyboard();
            
            // The clear button starts visible for every layout; only the VOT case below turns it
            // off.
            controlBtnController.SetClearStringBtnActive(true);
            // Both IME layouts are drawn without the control bar and background, and every other
            // layout shows them.
            bool controlBarIsVisible = (targetLanguageKeyboard != KeyboardLanguageType.VIEWER_CANVAS
                                        && targetLanguageKeyboard != KeyboardLanguageType.TARGET_INPUTFIELD);
            controlBtnController.SetControlBarActive(controlBarIsVisible);
            SetGameObjectActive(backgroundObject, controlBarIsVisible);

            switch (targetLanguageKeyboard)
            {
                case KeyboardLanguageType.ENG:
                    currentUsedKeyboard = KeyboardLanguageType.ENG;
                    // Language layouts record themselves as the return target. SYMBOLS, VOT and
                    // the IME layouts do not, so leaving them later returns to the last language
                    // layout.
                    previousUsedKeyboard = currentUsedKeyboard;
                    currentKeyboardController = enKeyboardController;
                    break;
                case KeyboardLanguageType.SYMBOLS:
                    currentUsedKeyboard = KeyboardLanguageType.SYMBOLS;
                    currentKeyboardController = symbolsKeyboardController;
                    break;
                case KeyboardLanguageType.UMLAUTS:
                    currentUsedKeyboard = KeyboardLanguageType.UMLAUTS;
                    previousUsedKeyboard = currentUsedKeyboard;
                    currentKeyboardController = umlautKeyboardController;
                    break;
                case KeyboardLanguageType.VOT:
                    currentUsedKeyboard = KeyboardLanguageType.VOT;
                    currentKeyboardController = votKeyboardController;
                    controlBtnController.SetClearStringBtnActive(false);
                    break;
                case KeyboardLanguageType.CHT:
                    currentUsedKeyboard = KeyboardLanguageType.CHT;
                    previousUsedKeyboard = currentUsedKeyboard;
                    currentKeyboardController = chtKeyboardController;
                    break;
                case KeyboardLanguageType.CHS:
                    currentUsedKeyboard = KeyboardLanguageType.CHS;
                    previousUsedKeyboard = currentUsedKeyboard;
                    currentKeyboardController = chsKeyboardController;
                    break;
                // CURRENT is not a layout of its own. It reopens the recorded layout through
                // OpenCurrentKeyboard and returns early, because that path runs its own
                // OpenSpecificKeyboard and common tail.
                case KeyboardLanguageType.CURRENT:
                    OpenCurrentKeyboard();
                    return;
                case KeyboardLanguageType.VIEWER_CANVAS:
                    currentUsedKeyboard = KeyboardLanguageType.VIEWER_CANVAS;
                    currentKeyboardController = viewerCanvasKeyboardController;
                    // The IME layouts switch input-method handling on as soon as they are picked.
                    currentKeyboardController.ActiveIME(true);
                    break;
                case KeyboardLanguageType.TARGET_INPUTFIELD:
                    currentUsedKeyboard = KeyboardLanguageType.TARGET_INPUTFIELD;
                    // Binds the highest-priority registered field at open time. The binding is
                    // null when no registered field is active.
                    targetInputFieldKeyboardController.TargetInputField = theInputFieldFirstPriority;
                    currentKeyboardController = targetInputFieldKeyboardController;
                    currentKeyboardController.ActiveIME(true);
                    break;
                // Any value not listed, PREVIOUS included, falls back to ENG and records ENG as
                // the return target.
                default:
                    currentUsedKeyboard = KeyboardLanguageType.ENG;
                    previousUsedKeyboard = currentUsedKeyboard;
                    currentKeyboardController = enKeyboardController;
                    break;
            }

            // Common tail for every case except CURRENT: activate, enable the enter key, apply the
            // 200-character limit, then Open.
            currentKeyboardController.gameObject.SetActive(true);
            currentKeyboardController.SetEnterKeyEnabled(true);
            currentKeyboardController.MaxStringLength = maxStringLength;
            currentKeyboardController.Open();
        }

        #region Keyboard Language And Callback Function

        /// <summary>
        /// A switch to the layout already named as current is ignored, so the sub-keyboard is not
        /// closed and reopened for nothing.
        /// </summary>
        private void OnKeyboardLanguageChanged(SwitchKeyboardLanguageEvent theEvent)
        {
            Debug.LogFormat("[MultiLanguageKeyboardController] : Switch keyboard from {0} to {1}, with cursor index : {2}",
                                    theEvent.currentUsedKeyboard, theEvent.targetLanguageKeyboard, theEvent.cursorIndex);

            if (theEvent.targetLanguageKeyboard == theEvent.currentUsedKeyboard)
            {
                return;
            }

            SwitchKeyboardLanguage(theEvent.currentUsedKeyboard, theEvent.targetLanguageKeyboard, theEvent.cursorIndex, theEvent.isPrivate, theEvent.isInputDirty, theEvent.isShowPrivateText, theEvent.isWhiteSpaceButtonEnabled, theEvent.isShowInputTextField);
        }

        /// <summary>
        /// Closes the outgoing sub-keyboard and opens the incoming one, writing in the text read
        /// from the outgoing one plus the cursor and flags passed as arguments. The parameter
        /// currentUsedKeyboard shadows the field of the same name, and the field changes only
        /// inside SetCurrentKeyboard. currentKeyboardController must already be set, because its
        /// text is read without a check.
        /// </summary>
        private void SwitchKeyboardLanguage(KeyboardLanguageType currentUsedKeyboard, KeyboardLanguageType targetLanguageKeyboard, uint previousCursorPos, bool isPrivate, bool isInputDirty, bool isShowPrivateText, bool isWhiteSpaceButtonEnabled, bool isShowInputTextField)
        {
            Debug.Log(string.Format("[MultiLanguageKeyboardController][SwitchKeyboardLanguage] currentUsedKeyboard:{0} isPrivate:{1}", currentUsedKeyboard, isPrivate));

            string currentInputTextFieldString = "";

            // Hide Previous keyboard
            SetPreviousKeyboard(currentUsedKeyboard);
            // Captured from the outgoing sub-keyboard before Close and deactivation, then written
            // into the incoming one further down.
            currentInputTextFieldString = currentKeyboardController.GetCurrentText();
            currentKeyboardController.Close();
            currentKeyboardController.gameObject.SetActive(false);
            // Resets the clear button, which the VOT open path can hide, because
            // SetCurrentKeyboard never touches it.
            controlBtnController.SetClearStringBtnActive(true);

            // Show Target Keyborad
            SetCurrentKeyboard(targetLanguageKeyboard, currentUsedKeyboard);

            // Open runs before the carried-over state is applied, so the privacy, visibility, text
            // and dirty values set below are the final ones.
            currentKeyboardController.gameObject.SetActive(true);
            currentKeyboardController.MaxStringLength = maxStringLength;
            currentKeyboardController.Open();
            currentKeyboardController.SetPrivate(isPrivate);
            currentKeyboardController.SetIsShowPrivateText(isShowPrivateText);
            currentKeyboardController.SetIsShowInputTextField(isShowInputTextField);
            controlBtnController.SetPrivateMode(isPrivate);
            // Text and cursor are applied in one call; the cursor index is the one the outgoing
            // layout reported.
            currentKeyboardController.SetInputStringAndCursorIndex(currentInputTextFieldString, previousCursorPos);
            // Set after the text so the carried-over dirty flag is the final value, whatever
            // setting the text did to it.
            currentKeyboardController.IsDirty = isInputDirty;
            currentKeyboardController.SetWhiteSpaceButtonEnabled(isWhiteSpaceButtonEnabled);
        }

        /// <summary>
        /// Reopens the recorded layout. For ENG, CHT, CHS and UMLAUTS, opening is all it does. For
        /// any other layout it opens that layout and then switches at once to previousUsedKeyboard,
        /// carrying the text, cursor and flags read back from the sub-keyboard just opened. For
        /// example, recorded SYMBOLS with previous CHT opens SYMBOLS, then switches to CHT.
        /// </summary>
        private void OpenCurrentKeyboard()
        {
            if (currentUsedKeyboard != KeyboardLanguageType.ENG 
                && currentUsedKeyboard != KeyboardLanguageType.CHT 
                && currentUsedKeyboard != KeyboardLanguageType.CHS 
                && currentUsedKeyboard != KeyboardLanguageType.UMLAUTS)
            {
                OpenKeyboard(currentUsedKeyboard);
                SwitchKeyboardLanguage(currentUsedKeyboard, previousUsedKeyboard, currentKeyboardController.GetCursorPosition(), currentKeyboardController.GetIsPrivate(), currentKeyboardController.IsDirty, currentKeyboardController.IsShowPrivateText(), currentKeyboardController.IsWhiteSpaceButtonEnabled(), currentKeyboardController.IsShowInputTextField());
            }
            else
            {
                OpenKeyboard(currentUsedKeyboard);
            }
        }

        /// <summary>
        /// Records the outgoing layout as the return target only when it is UMLAUTS or sorts at or
        /// below CHS in the enum's order. Any other outgoing layout leaves previousUsedKeyboard
        /// unchanged.
        /// </summary>
        private void SetPreviousKeyboard(KeyboardLanguageType currentUsedLanguageKeyboard)
        {
            if (currentUsedLanguageKeyboard <= KeyboardLanguageType.CHS || currentUsedLanguageKeyboard == KeyboardLanguageType.UMLAUTS)
            {
                previousUsedKeyboard = currentUsedLanguageKeyboard;
            }
        }

        /// <summary>
        /// Picks the incoming sub-keyboard, sets currentUsedKeyboard, and sets the change-language
        /// and voice buttons for it. The two IME cases leave those buttons as they were.
        /// </summary>
        private void SetCurrentKeyboard(KeyboardLanguageType targetLanguageKeyboard, KeyboardLanguageType currentUsedLanguageKeyboard)
        {
            // On this path only VIEWER_CANVAS hides the control bar and background.
            bool controlBarIsVisible = (targetLanguageKeyboard != KeyboardLanguageType.VIEWER_CANVAS);
            controlBtnController.SetControlBarActive(controlBarIsVisible);
            SetGameObjectActive(backgroundObject, controlBarIsVisible);

            switch (targetLanguageKeyboard)
            {
                case KeyboardLanguageType.ENG:
                    currentUsedKeyboard = KeyboardLanguageType.ENG;
                    currentKeyboardController = enKeyboardController;
                    controlBtnController.SetChangeLanguageBtnEnabled(true);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
                case KeyboardLanguageType.SYMBOLS:
                    currentUsedKeyboard = KeyboardLanguageType.SYMBOLS;
                    currentKeyboardController = symbolsKeyboardController;
                    // The symbols sub-keyboard is given the outgoing layout as its go-back type.
                    symbolsKeyboardController.SetGoBackKeyboardType(currentUsedLanguageKeyboard);
                    // Language switching and voice are both off while symbols are shown.
                    controlBtnController.SetChangeLanguageBtnEnabled(false);
                    controlBtnController.SetVoiceBtnEnabled(false);
                    break;
                case KeyboardLanguageType.UMLAUTS:
                    currentUsedKeyboard = KeyboardLanguageType.UMLAUTS;
                    currentKeyboardController = umlautKeyboardController;
                    // Reached directly, umlauts keep voice but lose language switching. Reached
                    // through PREVIOUS below, they get both enabled.
                    controlBtnController.SetChangeLanguageBtnEnabled(false);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
                case KeyboardLanguageType.VOT:
                    currentUsedKeyboard = KeyboardLanguageType.VOT;
                    currentKeyboardController = votKeyboardController;
                    controlBtnController.SetChangeLanguageBtnEnabled(false);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
                case KeyboardLanguageType.CHT:
                    currentUsedKeyboard = KeyboardLanguageType.CHT;
                    currentKeyboardController = chtKeyboardController;
                    controlBtnController.SetChangeLanguageBtnEnabled(true);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
                case KeyboardLanguageType.CHS:
                    currentUsedKeyboard = KeyboardLanguageType.CHS;
                    currentKeyboardController = chsKeyboardController;
                    controlBtnController.SetChangeLanguageBtnEnabled(true);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
                // PREVIOUS resolves to the recorded return layout. SwitchKeyboardLanguage has
                // already run SetPreviousKeyboard by this point, so an outgoing language layout
                // becomes its own return target. Any recorded value other than ENG, CHT, CHS or
                // UMLAUTS falls back to ENG.
                case KeyboardLanguageType.PREVIOUS:
                    if (previousUsedKeyboard == KeyboardLanguageType.ENG)
                    {
                        currentUsedKeyboard = KeyboardLanguageType.ENG;
                        currentKeyboardController = enKeyboardController;
                        controlBtnController.SetChangeLanguageBtnEnabled(true);
                        controlBtnController.SetVoiceBtnEnabled(true);
                    }
                    else if (previousUsedKeyboard == KeyboardLanguageType.CHT)
                    {
                        currentUsedKeyboard = KeyboardLanguageType.CHT;
                        currentKeyboardController = chtKeyboardController;
                        controlBtnController.SetChangeLanguageBtnEnabled(true);
                        controlBtnController.SetVoiceBtnEnabled(true);
                    }
                    else if (previousUsedKeyboard == KeyboardLanguageType.CHS)
                    {
                        currentUsedKeyboard = KeyboardLanguageType.CHS;
                        currentKeyboardController = chsKeyboardController;
                        controlBtnController.SetChangeLanguageBtnEnabled(true);
                        controlBtnController.SetVoiceBtnEnabled(true);
                    }
                    else if (previousUsedKeyboard == KeyboardLanguageType.UMLAUTS)
                    {
                        currentUsedKeyboard = KeyboardLanguageType.UMLAUTS;
                        currentKeyboardController = umlautKeyboardController;
                        controlBtnController.SetChangeLanguageBtnEnabled(true);
                        controlBtnController.SetVoiceBtnEnabled(true);
                    }
                    else
                    {
                        currentUsedKeyboard = KeyboardLanguageType.ENG;
                        currentKeyboardController = enKeyboardController;
                        controlBtnController.SetChangeLanguageBtnEnabled(true);
                        controlBtnController.SetVoiceBtnEnabled(true);
                    }
                    break;
                // The IME layouts leave the change-language and voice buttons untouched.
                case KeyboardLanguageType.VIEWER_CANVAS:
                    currentUsedKeyboard = KeyboardLanguageType.VIEWER_CANVAS;
                    currentKeyboardController = viewerCanvasKeyboardController;
                    currentKeyboardController.ActiveIME(true);
                    break;
                case KeyboardLanguageType.TARGET_INPUTFIELD:
                    currentUsedKeyboard = KeyboardLanguageType.TARGET_INPUTFIELD;
                    targetInputFieldKeyboardController.TargetInputField = theInputFieldFirstPriority;
                    currentKeyboardController = targetInputFieldKeyboardController;
                    currentKeyboardController.ActiveIME(true);
                    break;
                // Any value not listed, CURRENT included, falls back to ENG with both buttons
                // enabled.
                default:
                    currentUsedKeyboard = KeyboardLanguageType.ENG;
                    currentKeyboardController = enKeyboardController;
                    controlBtnController.SetChangeLanguageBtnEnabled(true);
                    controlBtnController.SetVoiceBtnEnabled(true);
                    break;
            }
        }

        /// <summary>
        /// Computes the layout the language-select icon proposes. Only ENG, CHT and CHS take part,
        /// mapped to positions 0, 1 and 2, and any other current layout gives ENG. After the
        /// settings check, the positions after the current one are scanned against bits of the
        /// keyboard-language setting. The first hit's position is cast to KeyboardLanguageType;
        /// with no hit, the result is the enum value 0.
        /// </summary>
        private KeyboardLanguageType GetNextAvailableLanguage()
        {
            KeyboardLanguageType theNextLanguage = KeyboardLanguageType.ENG;
            int currentLanguage = 0;
            switch (currentUsedKeyboard)
            {
                case KeyboardLanguageType.ENG:
                    currentLanguage = 0;
                    break;
                case KeyboardLanguageType.CHT:
                    currentLanguage = 1;
                    break;
                case KeyboardLanguageType.CHS:
                    currentLanguage = 2;
                    break;
                default:
                    theNextLanguage = KeyboardLanguageType.ENG;
                    return theNextLanguage;
            }

            //Check Settings
            int keyboardLanguageSetting = PDSSettingsUtils.GetKeyboardLanguage();
            // A setting of 0 has no bits to scan, so the result stays ENG.
            if (keyboardLanguageSetting == 0)
            {
                return theNextLanguage;
            }

            //Detect Next Enabled Keyboard Language
            int next = 0, next_mask = 0, bitIndex = currentLanguage;
            //Find in Right
            for (int i = currentLanguage + 1; i < 3; ++i)
            {
                // The bit tested is bitIndex, which starts at the current position and rises with
                // i. For example, current ENG with setting 1: i=1 tests bit 0, 1 & 1 is 1, so next
                // is 1.
                next_mask = (1 << bitIndex) & keyboardLanguageSetting;
                if (next_mask > 0)
                {
                    next = i;
                    Debug.LogFormat("Detect Next Language {0}", ((KeyboardLanguageType)next).ToString());
                    break;
                }
                bitIndex++;
            }

            theNextLanguage = (KeyboardLanguageType)next;
            Debug.LogFormat("Next language {0}", theNextLanguage.ToString());
            return theNextLanguage;
        }

        /// <summary>
        /// Points the listed sub-keyboards at SetClearInputStringBtnStatus. It runs on every
        /// OnEnable, before any sub-keyboard is opened there.
        /// </summary>
        private void SetCheckInputEmptyCallback()
        {
            symbolsKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            enKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            umlautKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            chtKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            chsKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            viewerCanvasKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
            targetInputFieldKeyboardController.SetCurrentInputEmptyCallback(SetClearInputStringBtnStatus);
        }
        
        /// <summary>
        /// Passes the reported empty flag straight to the clear button's enabled state, without
        /// inverting it.
        /// </summary>
        private void SetClearInputStringBtnStatus(bool isEmpty)
        {
            controlBtnController.SetClearStringBtnEnabled(isEmpty);
        }
        #endregion

        #region Callback to sub keyboard 

        /// <summary>
        /// Only publishes the proposed layout as a KeyboardLanguageSelectEvent and switches nothing
        /// itself.
        /// </summary>
        public void OnLanguageSelectIconClicked()
        {
            EventBus.TriggerEvent(new KeyboardLanguageSelectEvent(GetNextAvailableLanguage()));
        }

        public void SetWhiteSpaceButtonEnabled(bool enabled)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetWhiteSpaceButtonEnabled]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.SetWhiteSpaceButtonEnabled(enabled);
        }

        /// <summary>
        /// Returns 0 before any sub-keyboard is chosen; otherwise returns the current
        /// sub-keyboard's limit, which every open or switch here sets to 200.
        /// </summary>
        public int MaxStringLength()
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][MaxStringLength]: Not assign keyboard controller.");
                return 0;
            }

            return currentKeyboardController.MaxStringLength;
        }

        /// <summary>
        /// No null check, so call this only after a sub-keyboard has been opened.
        /// </summary>
        public void SwitchToUpperCase()
        {
            currentKeyboardController.SwitchToUpperCase();
        }

        public void SetMaxStringLength(int maxStringLength)
        {
        }

        public void SetEnterKeyEnabled(bool enabled)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetEnterKeyEnabled]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.SetEnterKeyEnabled(enabled);
        }

        /// <summary>
        /// Forwards the click to whichever sub-keyboard is current and does not open VOT from here.
        /// </summary>
        public void OnVOTBtnClicked()
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][OnVOTBtnClicked]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.OnSwitchVOTBtnClicked();
        }

        /// <summary>
        /// One callback is registered on each listed sub-keyboard, so key presses reach the caller
        /// whichever of them is visible.
        /// </summary>
        public void SetKeyPressCallback(Action<MultiLanguageKeyboardBaseController.KeyType, string> callback)
        {
            symbolsKeyboardController.SetKeyPressCallback(callback);
            enKeyboardController.SetKeyPressCallback(callback);
            umlautKeyboardController.SetKeyPressCallback(callback);
            chtKeyboardController.SetKeyPressCallback(callback);
            chsKeyboardController.SetKeyPressCallback(callback);
            viewerCanvasKeyboardController.SetKeyPressCallback(callback);
            targetInputFieldKeyboardController.SetKeyPressCallback(callback);
        }

        /// <summary>
        /// Fans the same callback out to all eight sub-keyboards, VOT included.
        /// </summary>
        public void SetInputStringChangedCallback(Action<string> callback)
        {
            symbolsKeyboardController.SetInputStringChangedCallback(callback);
            enKeyboardController.SetInputStringChangedCallback(callback);
            umlautKeyboardController.SetInputStringChangedCallback(callback);
            votKeyboardController.SetInputStringChangedCallback(callback);
            chtKeyboardController.SetInputStringChangedCallback(callback);
            chsKeyboardController.SetInputStringChangedCallback(callback);
            viewerCanvasKeyboardController.SetInputStringChangedCallback(callback);
            targetInputFieldKeyboardController.SetInputStringChangedCallback(callback);
        }

        /// <summary>
        /// Fans the same callback out to all eight sub-keyboards.
        /// </summary>
        public void SetInputDirtyCallback(Action<bool> callback)
        {
            symbolsKeyboardController.SetInputDirtyCallback(callback);
            enKeyboardController.SetInputDirtyCallback(callback);
            umlautKeyboardController.SetInputDirtyCallback(callback);
            votKeyboardController.SetInputDirtyCallback(callback);
            chtKeyboardController.SetInputDirtyCallback(callback);
            chsKeyboardController.SetInputDirtyCallback(callback);
            viewerCanvasKeyboardController.SetInputDirtyCallback(callback);
            targetInputFieldKeyboardController.SetInputDirtyCallback(callback);
        }
        
        /// <summary>
        /// Sets AutoClearInput on each listed sub-keyboard, whether or not it is visible.
        /// </summary>
        public void EnableAutoClearInput(bool enabled)
        {
            symbolsKeyboardController.AutoClearInput = enabled;
            enKeyboardController.AutoClearInput = enabled;
            umlautKeyboardController.AutoClearInput = enabled;
            chtKeyboardController.AutoClearInput = enabled;
            chsKeyboardController.AutoClearInput = enabled;
            viewerCanvasKeyboardController.AutoClearInput = enabled;
            targetInputFieldKeyboardController.AutoClearInput = enabled;
        }

        public void SetProtectedMode(bool isProtectMode)
        {
        }

        /// <summary>
        /// Opens the global settings menu on its Language page, opened manually and spawned to
        /// follow the user.
        /// </summary>
        public void OnSettingBtnClicked()
        {
            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Language, LaunchSettingsMenuMethod.Manually, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser, null, false);
        }

        /// <summary>
        /// Returns string.Empty rather than null when no sub-keyboard is chosen.
        /// </summary>
        public string GetText()
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][GetText]: Not assign keyboard controller.");
                return string.Empty;
            }

            return currentKeyboardController.CurrentInputString;
        }

        /// <summary>
        /// Writes only to the current sub-keyboard. A later switch carries this text over through
        /// GetCurrentText.
        /// </summary>
        public void SetText(string text)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetText]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.CurrentInputString = text;
        }

        /// <summary>
        /// No null check, so call this only after a sub-keyboard has been opened. The control
        /// button is updated before the sub-keyboard.
        /// </summary>
        public void SetPrivateTextVisible(bool isVisible)
        {
            controlBtnController.SetVisible(isVisible);
            currentKeyboardController.SetIsShowPrivateText(isVisible);
            currentKeyboardController.CurrentInputString = currentKeyboardController.CurrentInputString; //Update Input Text Field, call InputStringChanged callback
        }

        /// <summary>
        /// No null check, so call this only after a sub-keyboard has been opened.
        /// </summary>
        public void SetInputTextFieldVisible(bool isVisible)
        {
            currentKeyboardController.SetIsShowInputTextField(isVisible);
        }

        /// <summary>
        /// Turning private mode on disables language switching and voice. Turning it off re-enables
        /// both, even for a layout such as SYMBOLS that had switched them off.
        /// </summary>
        public void SetPrivate(bool isPrivate)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetPrivate]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.SetPrivate(isPrivate);
            controlBtnController.SetPrivateMode(isPrivate);

            if (isPrivate)
            {
                controlBtnController.SetChangeLanguageBtnEnabled(false);
                controlBtnController.SetVoiceBtnEnabled(false);
            }
            else
            {
                controlBtnController.SetChangeLanguageBtnEnabled(true);
                controlBtnController.SetVoiceBtnEnabled(true);
            }
        }

        /// <summary>
        /// Checks for a current sub-keyboard even though only the control bar is changed.
        /// </summary>
        public void SetVoiceBtnEnabled(bool isEnable)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetVoiceBtnEnabled]: Not assign keyboard controller.");
                return;
            }

            controlBtnController.SetVoiceBtnEnabled(isEnable);
        }

        public void SetSettingBtnEnabled(bool isEnable)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetSettingBtnEnabled]: Not assign keyboard controller.");
                return;
            }

            controlBtnController.SetSettingBtnEnabled(isEnable);
        }

        /// <summary>
        /// No null check, so call this only after a sub-keyboard has been opened.
        /// </summary>
        public void OnESCKeyPressed()
        {
            currentKeyboardController.OnESCKeyPressed();
        }

        /// <summary>
        /// The highlight and the sub-keyboard's enter state are set together, so they always match.
        /// </summary>
        public void SetEnterKeyPressed(bool pressed)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetEnterKeyPressed]: Not assign keyboard controller.");
                return;
            }

            inputFieldHighlight.SetActive(pressed);
            currentKeyboardController.SetKeyboardEnterPressed(pressed);
        }

        /// <summary>
        /// Clears only the current sub-keyboard; hidden sub-keyboards keep whatever text they hold.
        /// </summary>
        public void ClearInputText()
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][ClearInputText]: Not assign keyboard controller.");
                return;
            }

            currentKeyboardController.ClearInputString();
        }

        public void SetChangeLanguageBtnEnabled(bool active)
        {
            controlBtnController.SetChangeLanguageBtnEnabled(active);
        }

        #endregion

        #region Open/Close Keyboard

        /// <summary>
        /// Activates the root before choosing the layout. Passing CURRENT reopens the recorded
        /// layout.
        /// </summary>
        public void OpenKeyboard(KeyboardLanguageType targetLanguageKeyboard)
        {
            keyboardRoot.SetActive(true);
            OpenSpecificKeyboard(targetLanguageKeyboard);
        }

        /// <summary>
        /// Only hides the root. The chosen sub-keyboard and its state remain for the next
        /// OpenKeyboard.
        /// </summary>
        public void CloseKeyboard()
        {
            keyboardRoot.SetActive(false);
        }

        /// <summary>
        /// Returns false when the root is unassigned. It reads activeSelf, so a root under an
        /// inactive parent still reports true.
        /// </summary>
        public bool IsKeyboardVisible()
        {
            if (keyboardRoot == null) return false;

            return keyboardRoot.activeSelf;
        }

        #endregion

        #region Callback to controll btn

        /// <summary>
        /// Close-button callbacks are stored by the control bar, not by this class.
        /// </summary>
        public void AddOnCloseBtnClickedCallback(Action callback)
        {
            controlBtnController.AddOnCloseBtnClickedCallback(callback);
        }

        public void RemoveOnCloseBtnClickedCallback(Action callback)
        {
            controlBtnController.RemoveOnCloseBtnClickedCallback(callback);
        }

        public void ClearCloseBtnClickedCallback()
        {
            controlBtnController.ClearOnCloseBtnClickedCallback();
        }

        #endregion

        #region Control Btn Type

        /// <summary>
        /// The lobby and create-room-description layouts hide the drag root, and the in-room and
        /// virtual-desktop layouts show it.
        /// </summary>
        public void SetLobbyKeyboardControlBtn()
        {
            dragableRoot.SetActive(false);
            controlBtnController.SetLobbyKeyboardControlBtn();
        }

        public void SetInRoomKeyboardControlBtn()
        {
            dragableRoot.SetActive(true);
            controlBtnController.SetInRoomKeyboardControlBtn();
        }

        public void SetVirtualDesktopKeyboardControlBtn()
        {
            dragableRoot.SetActive(true);
            controlBtnController.SetVirtualDesktopKeyboardControlBtn();
        }

        public void SetCreateRoomDescriptionKeyboardControlBtn()
        {
            dragableRoot.SetActive(false);
            controlBtnController.SetCreateRoomDescriptionKeyboardControlBtn();
        }

        #endregion

        #region IME Function

        /// <summary>
        /// Switches layouts, keeping the text, cursor and flags read from the current sub-keyboard,
        /// and ignores a request for the layout already shown. There is no null check on the
        /// current sub-keyboard.
        /// </summary>
        public void SetCurrentLanguage(KeyboardLanguageType currentlanguage)
        {
            if (currentUsedKeyboard == currentlanguage)
            {
                return;
            }

            SwitchKeyboardLanguage(currentUsedKeyboard, currentlanguage, currentKeyboardController.GetCursorPosition(), currentKeyboardController.GetIsPrivate(), currentKeyboardController.IsDirty, currentKeyboardController.IsShowPrivateText(), currentKeyboardController.IsWhiteSpaceButtonEnabled(), currentKeyboardController.IsShowInputTextField());
        }

        /// <summary>
        /// Only VIEWER_CANVAS accepts this; other layouts log the request and ignore it.
        /// </summary>
        public void ActiveIME(bool value)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][ActiveIME] Not assign keyboard controller.");
                return;
            }

            if (currentUsedKeyboard != KeyboardLanguageType.VIEWER_CANVAS)
            {
                Debug.Log(string.Format("[MultiLanguageKeyboardController][ActiveIME] Not support in current keyboard type({0})", currentUsedKeyboard));
                return;
            }

            currentKeyboardController.ActiveIME(value);
        }

        /// <summary>
        /// Like ActiveIME, this applies only while VIEWER_CANVAS is shown.
        /// </summary>
        public void SetForceFocusInputActive(bool value)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetForceFocusInputActive] Not assign keyboard controller.");
                return;
            }

            if (currentUsedKeyboard != KeyboardLanguageType.VIEWER_CANVAS)
            {
                Debug.Log(string.Format("[MultiLanguageKeyboardController][SetForceFocusInputActive] Not support in current keyboard type({0})", currentUsedKeyboard));
                return;
            }

            currentKeyboardController.SetForceFocusInputActive(value);
        }

        /// <summary>
        /// Accepted for both IME layouts, VIEWER_CANVAS and TARGET_INPUTFIELD.
        /// </summary>
        public void SetContinueEditAfterEndEdit(bool value)
        {
            if (currentKeyboardController == null)
            {
                Debug.Log("[MultiLanguageKeyboardController][SetContinueEditAfterEndEdit] Not assign keyboard controller.");
                return;
            }

            if (currentUsedKeyboard != KeyboardLanguageType.VIEWER_CANVAS && currentUsedKeyboard != KeyboardLanguageType.TARGET_INPUTFIELD)
            {
                Debug.Log(string.Format("[MultiLanguageKeyboardController][SetContinueEditAfterEndEdit] Not support in current keyboard type({0})", currentUsedKeyboard));
                return;
            }

            currentKeyboardController.SetContinueEditAfterEndEdit(value);
        }

        /// <summary>
        /// Null fields and fields already in the list are ignored, so each field appears at most
        /// once.
        /// </summary>
        public void RegisterInputField(TMP_InputField theInputField)
        {
            if (theInputField != null && !targetInputFieldList.Contains(theInputField))
            {
                targetInputFieldList.Add(theInputField);
            }
        }

        /// <summary>
        /// Also unbinds the field from the TARGET_INPUTFIELD sub-keyboard if that sub-keyboard is
        /// bound to it, so it does not keep a removed field. The casts hold because both
        /// TARGET_INPUTFIELD cases assign targetInputFieldKeyboardController.
        /// </summary>
        public void UnRegisterInputField(TMP_InputField theInputField)
        {
            if (theInputField != null && targetInputFieldList.Contains(theInputField))
            {
                targetInputFieldList.Remove(theInputField);

                if (currentKeyboardController != null && currentUsedKeyboard == KeyboardLanguageType.TARGET_INPUTFIELD 
                    && ((TargetInputFieldKeyboardController)currentKeyboardController).TargetInputField == theInputField)
                {
                    ((TargetInputFieldKeyboardController)currentKeyboardController).TargetInputField = null;
                }
            }
        }

        /// <summary>
        /// Accepts a null object and calls SetActive only when the state actually changes.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && (obj.activeSelf != value))
            {
                obj.SetActive(value);
            }
        }

        #endregion
    }
}
