/*
 * Keeps the typed text and a cursor index for an on-screen keyboard, and mirrors both to a
 * MultiLanguageKeyboardBaseView. Key handlers insert, delete or move at the cursor. Each handler
 * pushes the new text and cursor to the view and reports the change through up to four optional
 * callbacks: empty state, dirty state, text changed and key pressed. Most typing handlers raise a
 * TypingEvent on the EventBus first. The view must be attached through SetMenuView before any
 * handler or OnEnable runs, because most calls use keyboardMenuView without a null check. OnEnable
 * resets text, case and view flags to their defaults.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu {
    public class MultiLanguageKeyboardBaseController : MenuController {
        /// <summary>
        /// Max capacity of the input field
        /// Then discard any new input character
        /// </summary>
        [SerializeField] protected int maxStringLength = 10;

        /// <summary>
        /// Decides whether OnKeyEnter upper-cases or lower-cases each inserted string. Reset sets
        /// it back to LowerCase.
        /// </summary>
        protected CharacterCase currentCharacterCase = CharacterCase.LowerCase;
        /// <summary>
        /// 目前輸入框文字是否異動
        /// </summary>
        protected bool isDirty = false;
        /// <summary>
        /// 輸入結束時是否清空文字
        /// </summary>
        protected bool autoClearInput = false;
        /// <summary>
        /// 是否關閉 IME (預設可以使用IME)
        /// </summary>
        protected bool isDisableIME = false;
        /// <summary>
        /// 是否強制讓游標進InputField (HotSwapper需要打開，ProjectSettings需要關閉)
        /// </summary>
        protected bool isForceFocusInputField = false;
        /// <summary>
        /// InputField結束編輯後，是否需要遊標繼續輸入
        /// </summary>
        protected bool isContinueEditAfterEndEdit = false;

        /// <summary>
        /// Kind of key reported to keyPressCallback together with a string payload.
        /// </summary>
        public enum KeyType {
            CHAR,
            BACKSPACE,
            SPACE,
            ENTER,
            OUTPUT,
            LEFT,
            RIGHT,
            DELETE,
            LEFTARROW,
            RIGHTARROW,
            ESC,
            UPARROW,
            DOWNARROW,

            // symbol keys of the extra symbol pages
            SPECIAL,
            // the submit key of keyboards opened for a search field
            Search,

            // Other spelling used by some modules.
            CHARACTER = CHAR,
            /// <summary>
            /// These aliases share CHAR's value 0, so NONE, NORMAL and the others compare equal to
            /// CHAR and cannot be told apart by a listener. Enter likewise equals ENTER.
            /// </summary>
            NORMAL = CHAR,
            ALPHANUMERIC = CHAR,
            COMMON_KEY = CHAR,
            Enter = ENTER,
            NONE = CHAR,
        }
        /// <summary>
        /// 兩大小寫切換按鍵
        /// </summary>
        protected enum CharacterCase {
            UpperCase,
            LowerCase,

            // Other spelling used by some keyboards.
            Blockface = UpperCase,
        }

        /// <summary>
        /// The setter also passes the new limit to the view. Text that is already in the buffer is
        /// not trimmed.
        /// </summary>
        public int MaxStringLength {
            get {
                return maxStringLength;
            }
            set {
                maxStringLength = value;
                Debug.LogFormat(
                    "[MultiLanguageKeyboardBaseController]: Set max string length to {0}", value);
                keyboardMenuView.SetMaxTextLen(maxStringLength);
            }
        }

        public bool IsDirty {
            get {
                return isDirty;
            }
            // The callback fires only on a real change. Setting true twice notifies once.
            set {
                if (isDirty == value) {
                    return;
                }
                isDirty = value;
                inputDirtyCallback?.Invoke(isDirty);
            }
        }

        public bool AutoClearInput {
            get {
                return autoClearInput;
            }
            set {
                autoClearInput = value;
            }
        }

        public bool IsDisableIME {
            get {
                return isDisableIME;
            }
        }

        public bool IsForceFocusInputField {
            get {
                return isForceFocusInputField;
            }
        }

        public bool IsContinueEditAfterEndEdit {
            get {
                return isContinueEditAfterEndEdit;
            }
        }

        [SerializeField] protected string currentInputString;
        public virtual string CurrentInputString {
            get {
                return currentInputString;
            }
            set {
                currentInputString = value;
                // The second test adds nothing, because IsNullOrEmpty already covers the empty
                // string.
                if (string.IsNullOrEmpty(value) ||
                    string.Compare(currentInputString, "") == 0) { // 字串為空
                    currentInputEmptyCallback?.Invoke(true);
                }
                else {
                    currentInputEmptyCallback?.Invoke(false);
                }
                // Without a view, cursorIndex keeps its old value, so it can point past the end of
                // the new text.
                if (keyboardMenuView) {
                    keyboardMenuView.SetCurrentText(currentInputString);
                    // 移動cursor到最後位置
                    cursorIndex = (uint)currentInputString.Length;
                    keyboardMenuView.SetCursorPosition(cursorIndex);
                }

                // The text-changed callback is not fired here. ClearInputString fires it itself
                // after using this setter.
                OnCurrentInputChanged();
            }
        }

        /// <summary> 輸入框是否為空callback </summary>
        protected System.Action<bool> currentInputEmptyCallback = null;
        /// <summary>
        /// 給Agora call並設置回調，可以控制重來鍵的enable/disable
        /// </summary>
        public void SetCurrentInputEmptyCallback(System.Action<bool> currentInputEmptyCallback) {
            this.currentInputEmptyCallback = currentInputEmptyCallback;
        }

        /// <summary>
        /// Input字元髒了callback，主要通知按了會送出的按鈕
        /// </summary>
        protected System.Action<bool> inputDirtyCallback = null;
        public void SetInputDirtyCallback(System.Action<bool> inputDirtyCallback) {
            this.inputDirtyCallback = inputDirtyCallback;
        }

        /// <summary> 文字變化active callback </summary>
        protected System.Action<string> inputStringChangedCallback = null;
        public void SetInputStringChangedCallback(System.Action<string> inputStringChangedCallback) {
            this.inputStringChangedCallback = inputStringChangedCallback;
        }

        /// <summary>
        /// 按鍵事件回調
        /// </summary>
        protected System.Action<KeyType, string> keyPressCallback = null;
        public void SetKeyPressCallback(System.Action<KeyType, string> keyPressCallback) {
            this.keyPressCallback = keyPressCallback;
        }

        #region Inherit from MenuController

        /// <summary>
        /// UI
        /// </summary>
        protected MultiLanguageKeyboardBaseView keyboardMenuView;
        /// <summary>
        /// The `as` cast leaves keyboardMenuView null when the view is some other type. Later
        /// handlers would then throw.
        /// </summary>
        protected override void SetMenuView(MenuView view) {
            keyboardMenuView = view as MultiLanguageKeyboardBaseView;
        }

        /// <summary>
        /// Position between characters, from 0 (before the first) to currentInputString.Length
        /// (after the last). AddText and RemoveText rely on it staying in that range.
        /// </summary>
        protected uint cursorIndex = 0;
        protected override void CreateMenuModel() { }

        #endregion

        #region OnCharacterEnter Utils

        /// <summary>
        /// Inserts addString at cursorIndex and writes the result back through ref. Case 1 falls
        /// into the default branch. Substring throws ArgumentOutOfRangeException if cursorIndex is
        /// greater than the string length.
        /// </summary>
        protected void AddText(ref string targetString, uint cursorIndex, string addString) {
            switch (cursorIndex) {
                case 0: // at front
                    targetString = addString + targetString;
                    break;
                case 1:
                default: // in between or end
                    // Example: "helo" with cursor 3 and "l" gives "hel" + "l" + "o" = "hello".
                    targetString = targetString.Substring(0, (int)cursorIndex) + addString +
                        targetString.Substring((int)cursorIndex);
                    break;
            }
        }

        /// <summary>
        /// Deletes the one character just before the cursor and returns how many were removed.
        /// Example: "abc" with cursor 2 gives "a" + "c" = "ac" and returns 1. At cursor 0 nothing
        /// changes and it returns 0, so the caller's unsigned cursor cannot wrap below zero.
        /// </summary>
        protected int RemoveText(ref string targetString, uint cursorIndex) {
            if (cursorIndex > 0) {
                targetString = targetString.Substring(0, (int)cursorIndex - 1) +
                targetString.Substring((int)cursorIndex);
                return 1;
            }
            return 0;
        }

        #endregion

        #region Changed from widgets

        protected void SetCurrentTextVisible(bool visible) {
            keyboardMenuView.SetCurrentTextVisible(visible);
        }

        public void SetEnterKeyEnabled(bool enabled) {
            keyboardMenuView.SetEnterKeyEnabled(enabled);
        }

        public void SetLeftRightArrowKeyEnabled(bool enabled) {
            keyboardMenuView.SetLeftRightArrowEnabled(enabled);
        }

        public void OnESCKeyPressed() {
            keyPressCallback?.Invoke(KeyType.ESC, "ESC");
        }

        public bool GetEnterKeyEnabled() {
            return keyboardMenuView.GetEnterKeyEnabled();
        }

        #endregion

        #region Events

        public virtual void OnCurrentInputChanged() { }

        public virtual void OnKeyEnter(string character) {
            EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

            // A full field swallows the key, although the TypingEvent above has already fired.
            if (currentInputString.Length == maxStringLength) {
                return;
            }
            string addString = character;
            // Trims the input to the room that is left. Example: limit 10, text length 8, input
            // "abc": 8 + 3 > 10, so Remove(2, 1) leaves "ab".
            if (currentInputString.Length + character.Length > maxStringLength) {
                addString = addString.Remove(maxStringLength - currentInputString.Length,
                    character.Length - (maxStringLength - currentInputString.Length));
            }
            string actualAddString = "";

            // The cursor later advances by addString.Length, which is the length before the case
            // conversion.
            switch (currentCharacterCase) {
                case CharacterCase.UpperCase:
                    actualAddString = addString.ToUpper();
                    AddText(ref currentInputString, cursorIndex, actualAddString);
                    break;
                case CharacterCase.LowerCase:
                    actualAddString = addString.ToLower();
                    AddText(ref currentInputString, cursorIndex, actualAddString);
                    break;
            }

            keyboardMenuView.SetCurrentText(currentInputString);
            cursorIndex += (uint)addString.Length;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null) {
                inputStringChangedCallback.Invoke(currentInputString);
            }

            // The empty callback is told false without checking the text, because an insert always
            // leaves at least one character.
            currentInputEmptyCallback?.Invoke(false);    // 將重來鍵enable
            // IsDirty is set through the property, so the dirty callback fires only on the first
            // edit after a clean state.
            IsDirty = true;

            if (keyPressCallback != null) {
                // The listener gets the case-converted text that was actually inserted.
                keyPressCallback.Invoke(KeyType.CHAR, actualAddString);
            }
        }

        /// <summary>
        /// Called by IME Input
        /// </summary>
        public virtual void SetInputStringAndCursorIndex(string text, uint cursorIndex) {
            // Writes the field, not the property, so OnCurrentInputChanged does not run and
            // IsDirty and the text-changed callback are left unchanged.
            currentInputString = text;

            currentInputEmptyCallback?.Invoke(currentInputString.Length == 0);

            // The cursor is stored only when a view exists. The text above is stored either way.
            if (keyboardMenuView) {
                this.cursorIndex = cursorIndex;
                keyboardMenuView.SetCurrentText(text);
                keyboardMenuView.SetCursorPosition(cursorIndex);
            }
        }

        public virtual void OnSwitchVOTBtnClicked() { }

        /// <summary>
        /// 按下空白鍵
        /// </summary>
        public virtual void OnSpaceEnter() {
            EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

            // Like OnKeyEnter, a full field ignores the space.
            if (currentInputString.Length == maxStringLength) {
                return;
            }
            AddText(ref currentInputString, cursorIndex, " ");
            keyboardMenuView.SetCurrentText(currentInputString);
            cursorIndex++;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null) {
                inputStringChangedCallback.Invoke(currentInputString);
            }

            currentInputEmptyCallback?.Invoke(false); // 將重來鍵enable
            IsDirty = true;

            if (keyPressCallback != null) {
                keyPressCallback.Invoke(KeyType.SPACE, " ");
            }
        }

        /// <summary>
        /// 按下『大小寫切換』按鍵
        /// </summary>
        protected void OnUpperLowerSwitchEnter() {
            EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

            // Toggles between the two cases. The view is switched along with the field so the key
            // labels match what will be typed.
            switch (currentCharacterCase) {
                case CharacterCase.UpperCase:
                    currentCharacterCase = CharacterCase.LowerCase;
                    keyboardMenuView.SwitchToLowerCase();
                    break;
                case CharacterCase.LowerCase:
                    currentCharacterCase = CharacterCase.UpperCase;
                    keyboardMenuView.SwitchToUpperCase();
                    break;
            }
        }

        public void SwitchToLowerCase() {
            currentCharacterCase = CharacterCase.LowerCase;
            keyboardMenuView.SwitchToLowerCase();
        }

        public void SwitchToUpperCase() {
            currentCharacterCase = CharacterCase.UpperCase;
            keyboardMenuView.SwitchToUpperCase();
        }

        /// <summary>
        /// 按下退位鍵
        /// </summary>
        public virtual void OnBackEnter() {
            EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

            // With nothing to erase, or with the input field hidden, the key is passed on as
            // DELETE with "Del" and the buffer is left alone.
            if (currentInputString.Length == 0 || !keyboardMenuView.GetInputTextFieldVisible()) {
                if (keyPressCallback != null) {
                    keyPressCallback.Invoke(KeyType.DELETE, "Del");
                }
                return;
            }

            // BACKSPACE is reported before the text changes, so a listener that reads the text
            // here still sees the old value.
            if (keyPressCallback != null) {
                keyPressCallback.Invoke(KeyType.BACKSPACE, "");
            }
            int numToRemove = RemoveText(ref currentInputString, cursorIndex);
            keyboardMenuView.SetCurrentText(currentInputString);
            // Subtracts the count RemoveText returned (0 at the front), which keeps the unsigned
            // cursor from wrapping.
            cursorIndex -= (uint)numToRemove;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null) {
                inputStringChangedCallback.Invoke(currentInputString);
            }
            currentInputEmptyCallback?.Invoke(currentInputString.Length == 0);
            IsDirty = true;
        }

        /// <summary>
        /// 按下向指定對象發言鍵，其中輸入框是空的情況判定為換行輸入。
        /// </summary>
        public virtual void OnEnterKeyPressed() {
            EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

            // An empty or hidden field turns Enter into a newline key event. Otherwise the whole
            // buffer goes out as OUTPUT.
            if (currentInputString.Length == 0 || !keyboardMenuView.GetInputTextFieldVisible()) {
                if (keyPressCallback != null) {
                    keyPressCallback.Invoke(KeyType.ENTER, "\n");
                }
            }
            else {
                if (keyPressCallback != null) {
                    keyPressCallback.Invoke(KeyType.OUTPUT, currentInputString);
                }
                // ClearInputString sets IsDirty to true, and the line below then sets it to false.
                // A listener may therefore see true and then false in one press.
                if (autoClearInput) {
                    ClearInputString();
                }
            }
            // Runs on both branches, so any Enter press marks the input as clean.
            IsDirty = false;
        }

        public virtual void OnMoveCursorPreviousPressed() {
            // At the left edge, or with the field hidden, the press is passed on as LEFTARROW
            // instead of moving the cursor. The TypingEvent is raised only on this path.
            if (cursorIndex == 0 || !keyboardMenuView.GetInputTextFieldVisible()) {
                EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

                if (keyPressCallback != null) {
                    keyPressCallback.Invoke(KeyType.LEFTARROW, "<-");
                }
            }
            else {
                cursorIndex--;
            }
            // Runs on both branches. At index 0 it simply writes 0 back to the view.
            keyboardMenuView.SetCursorPosition(cursorIndex);

        }

        public virtual void OnMoveCursorNextPressed() {
            // Advances, then clamps to the text length. Example: "ab" with cursor 2 becomes 3,
            // then min(3, 2) = 2, so the cursor stays at the end.
            cursorIndex++;
            cursorIndex = (uint)Mathf.Min(cursorIndex, currentInputString.Length);
            // After the clamp, index 0 occurs only when the text is empty. In that case, or with
            // the field hidden, the press goes out as RIGHTARROW and the view's cursor is not
            // updated.
            if (cursorIndex == 0 || !keyboardMenuView.GetInputTextFieldVisible()) {
                EventBus.TriggerEvent<TypingEvent>(new TypingEvent());

                if (keyPressCallback != null) {
                    keyPressCallback.Invoke(KeyType.RIGHTARROW, "->");
                }
            }
            else {
                keyboardMenuView.SetCursorPosition(cursorIndex);
            }
        }

        /// <summary>
        /// 設定輸入框是否顯現按下Enter狀態
        /// </summary>
        public void SetKeyboardEnterPressed(bool forcePressed) {
            keyboardMenuView.SetKeyboardEnterPressed(forcePressed);
        }

        /// <summary>
        /// 設定空白鍵enable
        /// </summary>
        public void SetWhiteSpaceButtonEnabled(bool enabled) {
            keyboardMenuView.SetWhiteSpaceBtnEnabled(enabled);
        }

        /// <summary>
        /// 查詢空白鍵狀態
        /// </summary>
        public bool IsWhiteSpaceButtonEnabled() {
            return keyboardMenuView.IsWhiteSpaceBtnEnabled();
        }

        /// <summary>
        /// 是否隱藏輸入文字內容character
        /// </summary>
        public void SetPrivate(bool value) {
            keyboardMenuView.SetPrivate(value);
        }

        public bool GetIsPrivate() {
            return keyboardMenuView.IsPrivate();
        }

        public bool IsShowPrivateText() {
            return keyboardMenuView.IsShowPrivateText();
        }

        public void SetIsShowPrivateText(bool value) {
            keyboardMenuView.SetIsShowPrivateText(value);
        }

        public bool IsShowInputTextField() {
            return keyboardMenuView.IsShowInputTextField();
        }

        public void SetIsShowInputTextField(bool value) {
            keyboardMenuView.SetIsShowInputTextField(value);
        }

        /// <summary>
        /// 控制是否顯示大文字隱私顯示內容
        /// </summary>
        /// <param name="text">大文字隱私顯示內容</param>
        public void UpdatePrivateTextVisible(string text) {
            keyboardMenuView.UpdatePrivateTextVisible(text);
        }

        /// <summary>
        /// 查詢輸入框的cursor位置
        /// </summary>
        public uint GetCursorPosition() {
            // Reads the position from the view, which can differ from cursorIndex after
            // SetCursorPosition.
            return keyboardMenuView.GetCursorPosition(); ;
        }

        /// <summary>
        /// 設定輸入框的cursor位置
        /// </summary>
        public void SetCursorPosition(uint cursorIndex) {
            // Moves only the view's cursor. cursorIndex, which AddText and RemoveText use, is left
            // as it was.
            keyboardMenuView.SetCursorPosition(cursorIndex);
        }

        /// <summary>
        /// 清空輸入內容
        /// </summary>
        public virtual void ClearInputString() {
            // Goes through the property, so the empty callback gets true, the cursor moves to 0
            // and OnCurrentInputChanged runs.
            CurrentInputString = string.Empty;
            inputStringChangedCallback?.Invoke(string.Empty);
            // Clearing counts as an edit, so the dirty state becomes true.
            IsDirty = true;
        }
        #endregion

        public virtual void ActiveIME(bool value) {
            // The flag is the inverse of the argument. ActiveIME(true) enables the IME by clearing
            // isDisableIME.
            isDisableIME = !value;
        }

        public virtual void SetForceFocusInputActive(bool value) {
            Debug.LogFormat($"[MultiLanguageKeyboardBaseController::SetForceFocusInputActive] value:{value}");
            isForceFocusInputField = value;
        }

        public virtual void SetContinueEditAfterEndEdit(bool value) {
            Debug.LogFormat($"[MultiLanguageKeyboardBaseController::SetContinueEditAfterEndEdit] value:{value}");
            isContinueEditAfterEndEdit = value;
        }

        public string GetCurrentText() {
            return CurrentInputString;
        }

        #region life cycle
        protected virtual void Reset() {
            // The property setter fires the empty callback with true and puts the cursor at 0.
            CurrentInputString = string.Empty;

            // Sets the field directly, so the dirty callback is not told about the reset.
            isDirty = false;
            keyboardMenuView.SetKeyboardEnterPressed(false);
            keyboardMenuView.SetPrivate(false);
            keyboardMenuView.SetIsShowPrivateText(false);
            keyboardMenuView.SetIsShowInputTextField(true);
            keyboardMenuView.SetEnterKeyEnabled(true);
            currentCharacterCase = CharacterCase.LowerCase;
            keyboardMenuView.SwitchToLowerCase();
            keyboardMenuView.SetWhiteSpaceBtnEnabled(true);
        }

        protected virtual void OnEnable() {
            // Each time the component is enabled it starts from an empty, lower-case and unprivate
            // state, with Enter and space enabled.
            Reset();
        }

        protected virtual void OnDisable() {
        }
        #endregion
    }
}
