/*
 * Implements an on-screen text keyboard. Key handlers edit currentInputString at cursorIndex,
 * mirror the text and cursor to the KeyboardMenuView, and report through
 * inputStringChangedCallback and keyPressCallback. Most handlers first trigger a TypingEvent on
 * the event bus. The case state decides whether typed characters are upper- or lower-cased.
 * Enabling resets the text, privacy and case before raising KeyboardOpened and a bus event, and
 * disabling raises KeyboardClosed and its own bus event.
 */
using UnityEngine;
using System;

namespace VRMeeting.Menu
{
    public class KeyboardMenuController : MenuController
    {
        public enum KeyType
        {
            CHAR,
            BACKSPACE,
            SPACE,
            ENTER
        }

        protected enum CharacterCase
        {
            UpperCase,
            LowerCase
        }

        public System.EventHandler KeyboardClosed;
        public System.EventHandler KeyboardOpened;

        [SerializeField]
        protected int maxStringLength = 10;
        [SerializeField]
        protected string currentInputString;
        protected KeyboardMenuView keyboardMenuView;
        protected CharacterCase currentCharacterCase = CharacterCase.LowerCase;
        /// <summary>
        /// Insertion point counted in characters: 0 is before the first character and Length is
        /// after the last. The handlers keep it within 0..Length.
        /// </summary>
        protected uint cursorIndex;
        protected System.Action<string> inputStringChangedCallback;
        protected System.Action<KeyType, string> keyPressCallback;

        public int MaxStringLength
        {
            get { return maxStringLength; }
            // Unlike the CurrentInputString setter, this does not check that the view exists
            // before using it.
            set
            {
                maxStringLength = value;
                keyboardMenuView.SetMaxTextLen(maxStringLength);
            }
        }

        public string CurrentInputString
        {
            get { return currentInputString; }
            set
            {
                // Trim strips surrounding whitespace, so " ab " is stored as "ab". When a view
                // exists, the cursor moves to the end of the new text.
                currentInputString = value.Trim();
                if (keyboardMenuView)
                {
                    keyboardMenuView.SetCurrentText(currentInputString);
                    cursorIndex = (uint)currentInputString.Length;
                    keyboardMenuView.SetCursorPosition(cursorIndex);
                }
            }
        }

        public void SetInputStringChangedCallback(Action<string> inputStringChangedCallback)
        {
            this.inputStringChangedCallback = inputStringChangedCallback;
        }

        public void SetKeyPressCallback(Action<KeyType, string> keyPressCallback)
        {
            this.keyPressCallback = keyPressCallback;
        }

        protected override void SetMenuView(MenuView view)
        {
            keyboardMenuView = view as KeyboardMenuView;
        }

        protected override void CreateMenuModel()
        {
            //do nothing
        }

        /// <summary>
        /// Inserts at the cursor. For example, "abc" with cursor 1 and "X" gives "aXbc". Cursor 0
        /// simply prepends, and a cursor past Length would make Substring throw.
        /// </summary>
        protected void AddText(ref string targetString, uint cursorIndex, string addString)
        {
            if (cursorIndex == 0)
            {
                targetString = addString + targetString;
                return;
            }

            targetString = targetString.Substring(0, (int)cursorIndex) + addString + targetString.Substring((int)cursorIndex);
        }

        // Return the removed character length
        protected int RemoveText(ref string targetString, uint cursorIndex)
        {
            if (cursorIndex > 0)
            {
                targetString = targetString.Substring(0, (int)cursorIndex - 1) + targetString.Substring((int)cursorIndex);
                return 1;
            }

            return 0;
        }

        public void SetCurrentTextVisible(bool visible)
        {
            keyboardMenuView.SetCurrentTextVisible(visible);
        }

        public void OnKeyEnter(string character)
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            // The limit is checked against the raw key text before case conversion. For example,
            // with max 10, a current length of 9 and input "ab", 11 > 10, so the key is dropped.
            // The TypingEvent has already fired.
            if (currentInputString.Length + character.Length > maxStringLength)
            {
                return;
            }

            var parsedText = "";
            switch (currentCharacterCase)
            {
                case CharacterCase.UpperCase:
                    parsedText = character.ToUpper();
                    AddText(ref currentInputString, cursorIndex, parsedText);
                    break;
                case CharacterCase.LowerCase:
                    parsedText = character.ToLower();
                    AddText(ref currentInputString, cursorIndex, parsedText);
                    break;
            }

            keyboardMenuView.SetCurrentText(currentInputString);

            // Advances the cursor past the inserted text so the next key lands after it.
            cursorIndex += (uint)character.Length;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            // The changed callback fires before the key callback, and the key callback receives
            // the case-converted text.
            if (inputStringChangedCallback != null) inputStringChangedCallback(currentInputString);
            if (keyPressCallback != null) keyPressCallback(KeyType.CHAR, parsedText);
        }

        public void OnSpaceEnter()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            // Also rejects input at full length, so a space can never push the string past
            // maxStringLength.
            if (currentInputString.Length == maxStringLength)
            {
                return;
            }

            if (cursorIndex == 0) // do not allow entering space as first character
            {
                return;
            }

            AddText(ref currentInputString, cursorIndex, " ");
            keyboardMenuView.SetCurrentText(currentInputString);

            cursorIndex++;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null) inputStringChangedCallback(currentInputString);
            if (keyPressCallback != null) keyPressCallback(KeyType.SPACE, " ");
        }

        public void OnUpperLowerSwitchEnter()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            switch (currentCharacterCase)
            {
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

        public void OnBackEnter()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            // Backspace is reported before any check, so listeners hear it even when there is
            // nothing to delete. An empty string still triggers the changed callback, with the
            // unchanged text.
            if (keyPressCallback != null) keyPressCallback(KeyType.BACKSPACE, "");

            if (currentInputString.Length == 0)
            {
                if (inputStringChangedCallback != null) inputStringChangedCallback(currentInputString);
                return;
            }

            var removeCharacterLength = RemoveText(ref currentInputString, cursorIndex);
            keyboardMenuView.SetCurrentText(currentInputString);

            // The cursor moves back by the count actually removed, so at cursor 0 it stays at 0.
            cursorIndex -= (uint)removeCharacterLength;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null) inputStringChangedCallback(currentInputString);
        }

        public void OnMarkMenuPressed()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            keyboardMenuView.SwitchToMarkMenu();
        }

        public void OnAlphabetMenuPressed()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            keyboardMenuView.SwitchToAlphabetMenu();
        }

        public void OnEnterKeyPressed()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.TypingEvent());
            if (keyPressCallback != null) keyPressCallback(KeyType.ENTER, "\n");
        }

        public void OnMoveCursorPreviousPressed()
        {
            // Decrements only above 0, because cursorIndex is unsigned and would otherwise wrap to
            // a huge value.
            if (cursorIndex > 0) cursorIndex--;
            cursorIndex = (uint)Mathf.Max(cursorIndex, 0);
            keyboardMenuView.SetCursorPosition(cursorIndex);
        }

        public void OnMoveCursorNextPressed()
        {
            // Increments first and then clamps to the text length, so at the end of the text the
            // cursor stays put.
            cursorIndex++;
            cursorIndex = (uint)Mathf.Min(cursorIndex, currentInputString.Length);
            keyboardMenuView.SetCursorPosition(cursorIndex);
        }

        public void SetEnterKeyEnabled()
        {
            keyboardMenuView.SetEnterKeyEnabled();
        }

        public void SetEnterKeyDisabled()
        {
            keyboardMenuView.SetEnterKeyDisabled();
        }

        public void SetPrivate(bool value)
        {
            keyboardMenuView.SetPrivate(value);
        }

        protected void Reset()
        {
            // Goes through the property setter, so the view text is cleared and the cursor is
            // placed at 0 as well.
            CurrentInputString = string.Empty;
            keyboardMenuView.SetPrivate(false);
            currentCharacterCase = CharacterCase.LowerCase;
            keyboardMenuView.SwitchToLowerCase();
        }

        public void SetProtectedMode(bool isProtectedMode)
        {
            if (keyboardMenuView != null)
            {
                keyboardMenuView.SetIsProtectedMode(isProtectedMode);
            }
        }

        protected virtual void OnEnable()
        {
            // Resets before raising KeyboardOpened, so subscribers see an empty, lower-case,
            // non-private keyboard.
            Reset();

            KeyboardOpened?.Invoke(this, System.EventArgs.Empty);
            CommonComponent.EventBus.TriggerEvent(new Events.UI.KeyboardEnableEvent());
        }

        protected virtual void OnDisable()
        {
            KeyboardClosed?.Invoke(this, System.EventArgs.Empty);
            CommonComponent.EventBus.TriggerEvent(new Events.UI.KeyboardDisableEvent());
        }
    }
}
