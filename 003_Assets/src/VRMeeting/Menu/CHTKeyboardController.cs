/*
 * Drives an on-screen keyboard that builds characters from phonetic symbols. Typed symbols collect
 * in a pending string that is drawn highlighted after the committed text. Each change to that
 * string runs a lookup in a local database and fills the candidate selection box. Picking a
 * candidate inserts it through OnKeyEnter at the committed cursor position and clears the pending
 * string. Because cursorIndex also counts the pending symbols, every keyboard switch subtracts the
 * pending length first, so the switch event carries the committed cursor position.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Events.MultiLanguageKeyboard;
using CommonComponent;
using CommonComponent.Voice;

namespace VRMeeting.Menu
{
    public class CHTKeyboardController : MultiLanguageKeyboardBaseController
    {
        [SerializeField]
        private int maximumSelectText = 11;
        [SerializeField]
        private SelectTextBoxController selectTextBoxController;
        [SerializeField]
        private CHTKeyboardView chtKeyboardView;

        /// <summary>
        /// Candidate strings from the last lookup, shown in the selection box; emptied when the
        /// pending text becomes empty, when a candidate is chosen, and on disable.
        /// </summary>
        private List<string> relatedCharList = new List<string>();
        /// <summary>
        /// Pending phonetic input that is not yet part of currentInputString; cursorIndex includes
        /// its length while it is non-empty.
        /// </summary>
        private string tempString = string.Empty;
        /// <summary>
        /// Rich-text mark tags around the pending text; the error prefix replaces the normal one
        /// when a lookup returns no candidates.
        /// </summary>
        private string backgroundPrefix = "<mark=#8E8E8EAA>";
        private string backgroundErrorPrefix = "<mark=#E84F61AA>";
        private string backgroundPostfix = "</mark>";

        private DataService chtDB;

        /// <summary>
        /// Resets the pending text and the selection box, so a re-enabled keyboard starts with no
        /// composition; the listeners added here are removed in OnDisable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            keyboardMenuView.ShowSelectTextBar();
            selectTextBoxController.HideSelectTextBox();
            tempString = string.Empty;
            selectTextBoxController.InitSelectTextBox();

            SetFunctionKeyStatus();

            EventBus.StartListeningEvent<KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
            EventBus.StartListeningEvent<OnRelatedCharacterSelectedEvent>(OnRelatedCharacterSelected);

        }

        protected override void OnDisable()
        {
            base.OnDisable();

            EventBus.StopListeningEvent<KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
            EventBus.StopListeningEvent<OnRelatedCharacterSelectedEvent>(OnRelatedCharacterSelected);

            relatedCharList.Clear();
        }
        /// <summary>
        /// Unity runs Start after the first OnEnable, and nothing in OnEnable queries the database;
        /// only CheckRelatedChar uses it.
        /// </summary>
        void Start()
        {
            chtDB = new DataService("BPMF.db");
        }

        /// <summary>
        /// Enter and the arrow keys are disabled while symbols are pending and enabled again once
        /// the pending string is empty.
        /// </summary>
        void SetFunctionKeyStatus()
        {
            if (!string.IsNullOrEmpty(tempString))
            {
                SetEnterKeyEnabled(false);
                SetLeftRightArrowKeyEnabled(false);
            }
            else
            {
                SetEnterKeyEnabled(true);
                SetLeftRightArrowKeyEnabled(true);
            }
        }

        /// <summary>
        /// Appends to the pending string, moves the cursor past it and redraws committed text plus
        /// highlighted pending text; e.g. committed "ab" at cursor 2 plus two symbols gives cursor
        /// 4.
        /// </summary>
        public void OnPhoneticSymbolKeyEnter(string character)
        {
            tempString += character;
            cursorIndex += (uint)character.Length;
            keyboardMenuView.SetCursorPosition(cursorIndex);
            keyboardMenuView.SetCurrentText(currentInputString + backgroundPrefix + tempString + backgroundPostfix);

            CheckRelatedChar(tempString);
            SetFunctionKeyStatus();
        }

        public void SetWhiteBoardBtnEnabled(bool enabled)
        {
            keyboardMenuView.SetWhiteSpaceBtnEnabled(enabled);
        }

        /// <summary>
        /// Inserts text straight into currentInputString at cursorIndex, keeping the total within
        /// maxStringLength.
        /// </summary>
        public override void OnKeyEnter(string character)
        {
            EventBus.TriggerEvent(new TypingEvent());

            // When the string is full, a TypingEvent is still raised but nothing is inserted and
            // no callbacks run.
            if (currentInputString.Length == maxStringLength)
            {
                return;
            }

            string limitedCharacter = character;
            if (currentInputString.Length + character.Length > maxStringLength)
            {
                // Keeps only the characters that fit: with maxStringLength 10, a length of 8 and
                // "xyz", Remove(2, 1) leaves "xy".
                limitedCharacter = limitedCharacter.Remove(maxStringLength - currentInputString.Length, character.Length - (maxStringLength - currentInputString.Length));
            }

            string keyEntered = limitedCharacter;
            AddText(ref currentInputString, cursorIndex, keyEntered);

            keyboardMenuView.SetCurrentText(currentInputString);

            cursorIndex += (uint)limitedCharacter.Length;

            keyboardMenuView.SetCursorPosition(cursorIndex);

            // Callbacks run after the text and cursor are updated, so listeners see the new
            // string.
            if (inputStringChangedCallback != null)
            {
                inputStringChangedCallback(currentInputString);
            }

            if (currentInputEmptyCallback != null)
            {
                currentInputEmptyCallback(false);
            }

            IsDirty = true;

            if (keyPressCallback != null)
            {
                keyPressCallback(MultiLanguageKeyboardBaseController.KeyType.CHAR, keyEntered);
            }
        }

        public override void OnSpaceEnter()
        {
            EventBus.TriggerEvent(new TypingEvent());
            if (currentInputString.Length == maxStringLength)
            {
                return;
            }

            // While composing, a space joins the pending phonetic string and goes through the same
            // lookup instead of being committed.
            if (!string.IsNullOrEmpty(tempString))
            {
                OnPhoneticSymbolKeyEnter(" ");
                return;
            }

            AddText(ref currentInputString, cursorIndex, " ");

            keyboardMenuView.SetCurrentText(currentInputString);

            cursorIndex += 1;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null)
            {
                inputStringChangedCallback(currentInputString);
            }

            if (currentInputEmptyCallback != null)
            {
                currentInputEmptyCallback(false);
            }

            IsDirty = true;

            if (keyPressCallback != null)
            {
                keyPressCallback(MultiLanguageKeyboardBaseController.KeyType.SPACE, " ");
            }
        }

        public override void OnBackEnter()
        {
            // Backspace edits the pending text first: it drops the last symbol and moves the
            // cursor back one. It raises no TypingEvent and calls no callbacks, because the
            // committed text is unchanged.
            if (tempString.Length > 0)
            {
                tempString = tempString.Remove(tempString.Length - 1);
                cursorIndex--;
                keyboardMenuView.SetCursorPosition(cursorIndex);
                if (!string.IsNullOrEmpty(tempString))
                {
                    keyboardMenuView.SetCurrentText(currentInputString + backgroundPrefix + tempString + backgroundPostfix);
                }
                else
                {
                    keyboardMenuView.SetCurrentText(currentInputString);
                }
               
                CheckRelatedChar(tempString);
                SetFunctionKeyStatus();
                return;
            }

            EventBus.TriggerEvent(new TypingEvent());
            // With no committed text, the key is reported as DELETE with "Del" and nothing else
            // happens.
            if (currentInputString.Length == 0)
            {
                if (keyPressCallback != null)
                {
                    keyPressCallback(MultiLanguageKeyboardBaseController.KeyType.DELETE,"Del");
                }
                return;
            }
            // BACKSPACE is reported before the text is removed.
            if (keyPressCallback != null)
            {
                keyPressCallback(MultiLanguageKeyboardBaseController.KeyType.BACKSPACE,"");
            }
            // RemoveText returns how many characters it removed, and the cursor moves back by that
            // count.
            int removeCount = RemoveText(ref currentInputString, cursorIndex);

            keyboardMenuView.SetCurrentText(currentInputString);
           
            cursorIndex -= (uint)removeCount;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            if (inputStringChangedCallback != null)
            {
                inputStringChangedCallback(currentInputString);
            }

            if (currentInputEmptyCallback != null)
            {
                // Reports true once the last committed character is gone.
                currentInputEmptyCallback(currentInputString.Length == 0);
            }

            IsDirty = true;
        }

        /// <summary>
        /// Also discards pending symbols and empties the candidate list, which enables Enter and
        /// the arrow keys again.
        /// </summary>
        public override void ClearInputString()
        {
            base.ClearInputString();
            tempString = string.Empty;
            CheckRelatedChar(tempString);
            SetFunctionKeyStatus();
        }

        public override void OnSwitchVOTBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[CHTKeyboardController] : Switch to symbol keyboard button clicked.");
            // Subtracts the pending length, so the target keyboard receives the committed cursor
            // position; the event carries no pending text.
            cursorIndex -= (uint)tempString.Length;
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHT,KeyboardLanguageType.VOT, cursorIndex,keyboardMenuView.IsPrivate(),IsDirty,IsShowPrivateText(),keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        public void OnSymbolBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[CHTKeyboardController] : Switch to symbol keyboard button clicked.");
            cursorIndex -= (uint)tempString.Length;
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHT,KeyboardLanguageType.SYMBOLS, cursorIndex,keyboardMenuView.IsPrivate(),IsDirty,IsShowPrivateText(),keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        public void OnUmlautBtnClicked()
        {
            UnityEngine.Debug.LogFormat("[CHTKeyboardController] : Switch to umlaut keyboard button clicked.");
            cursorIndex -= (uint)tempString.Length;
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHT, KeyboardLanguageType.UMLAUTS, cursorIndex,keyboardMenuView.IsPrivate(),IsDirty,IsShowPrivateText(),keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        /// <summary>
        /// Looks up the whole pending string on every change. Empty input only clears the
        /// candidates. Otherwise the list is rebuilt from the display values of the results, and if
        /// there are none the pending text is redrawn with the error highlight.
        /// </summary>
        private void CheckRelatedChar(string inputText)
        {
            if (inputText.Length == 0)
            {
                relatedCharList.Clear();
                RefreshSelectTextUI();
                SetFunctionKeyStatus();
                return;
            }
       
            List<CHTData> chData =  chtDB.CHTQueryResult(inputText);
            relatedCharList.Clear();
            for (int i = 0; i < chData.Count; i++)
            {
                relatedCharList.Add(chData[i].display);
            }
            if (relatedCharList.Count == 0)
            {
                // The next symbol or backspace redraws with the normal prefix before this check
                // runs, so the error highlight lasts only while there is no match.
                keyboardMenuView.SetCurrentText(currentInputString + backgroundErrorPrefix + tempString + backgroundPostfix);
            }
          
            RefreshSelectTextUI();
        }

        /// <summary>
        /// The cursor must be moved back to the committed position before OnKeyEnter, because that
        /// method inserts at cursorIndex; e.g. "ab" with two pending symbols at cursor 4 becomes
        /// cursor 2, the choice is inserted and the cursor ends at 3. OnKeyEnter also redraws
        /// without the pending highlight.
        /// </summary>
        private void OnRelatedCharacterSelected(OnRelatedCharacterSelectedEvent theEvent)
        {
            cursorIndex -= (uint)tempString.Length;
            OnKeyEnter(theEvent.selectCharacter);
            tempString = string.Empty;
            relatedCharList.Clear();
            RefreshSelectTextUI();
            SetFunctionKeyStatus();
        }

        /// <summary>
        /// Passes the whole candidate list to the selection box, including an empty list, which
        /// clears it.
        /// </summary>
        private void RefreshSelectTextUI()
        {
            selectTextBoxController.UpdateSelectText(relatedCharList);
        }

        private void OnSwitchCHSbtnClicked()
        {
            UnityEngine.Debug.LogFormat("[CHTKeyboardController] : Switch to CHS keyboard button clicked.");
            cursorIndex -= (uint)tempString.Length;
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHT, KeyboardLanguageType.CHS, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
        }

        private void OnLanguageSelectIconClicked(KeyboardLanguageSelectEvent theEvent)
        {
             UnityEngine.Debug.LogFormat("[CHTKeyboardController] : OnLanguageSelectIconClicked -> {0}", theEvent.targetLanguageKeyboard.ToString());
            cursorIndex -= (uint)tempString.Length;
            // The target keyboard comes from the event, with the same cursor adjustment as the
            // other switches.
            EventBus.TriggerEvent(new SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHT, theEvent.targetLanguageKeyboard, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(),IsShowInputTextField()));
            
        }
    }
}
