/*
 * Implements the Simplified Chinese pinyin keyboard on top of the shared multi-language keyboard
 * base. Typed letters collect in a pending pinyin buffer that is shown highlighted after the
 * committed text but is not yet part of it. On each change the buffer is looked up in a pinyin
 * database and the matching candidates are pushed to the selection box. Picking a candidate raises
 * an event that commits the candidate through OnKeyEnter and empties the buffer. The cursor index
 * counts the pending letters, so every commit or keyboard switch first subtracts the buffer
 * length.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Events.UI;
using Events = VRMeeting.Events;
using CommonComponent;

namespace VRMeeting.Menu
{
public class CHSKeyboardController : MultiLanguageKeyboardBaseController
{
    [SerializeField] SelectTextBoxController selectTextBoxController;

    [SerializeField] CHSKeyboardView chsKeyboardView;

    [SerializeField] private int maximumSelectText = 11;
    /// <summary>
    /// Candidates shown in the selection box; when not empty, entry 0 is always the raw pinyin
    /// itself, followed by the database matches.
    /// </summary>
    List<string> relatedCharList = new List<string>();
    /// <summary>
    /// Pending pinyin that has not been committed. It is drawn after currentInputString but never
    /// inserted into it, so only the display and cursorIndex reflect it.
    /// </summary>
    string tempString = String.Empty;

    /// <summary>
    /// TextMeshPro mark tags wrap the pending pinyin: the grey one normally, the red one when the
    /// database returns no match.
    /// </summary>
    string backgroundPrefix = "<mark=#8E8E8EAA>";
    string backgroundErrorPrefix = "<mark=#E84F61AA>";
    string backgroundPostfix = "</mark>";

    /// <summary>
    /// Opened in Start, so CheckRelatedChar must not be reached with non-empty input before Start
    /// has run.
    /// </summary>
    private DataService chsDB;

    protected override void OnEnable()
    {
        base.OnEnable();

        keyboardMenuView.ShowSelectTextBar();
        selectTextBoxController.HideSelectTextBox();

        // Composition is reset on each enable, so pinyin left over from an earlier session is not
        // shown or counted in the cursor.
        tempString = string.Empty;
        selectTextBoxController.InitSelectTextBox();

        SetFunctionKeyStatus();
        
        EventBus.StartListeningEvent<Events.MultiLanguageKeyboard.KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
        EventBus.StartListeningEvent<Events.MultiLanguageKeyboard.OnRelatedCharacterSelectedEvent>(OnRelatedCharacterSelected);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventBus.StopListeningEvent<Events.MultiLanguageKeyboard.KeyboardLanguageSelectEvent>(OnLanguageSelectIconClicked);
        EventBus.StopListeningEvent<Events.MultiLanguageKeyboard.OnRelatedCharacterSelectedEvent>(OnRelatedCharacterSelected);

        relatedCharList.Clear();
    }

    // Start is called before the first frame update
    void Start()
    {
        chsDB = new DataService("google_pinyin.db");
    }

    /// <summary>
    /// While pinyin is pending, Enter and the arrow keys are disabled so they cannot act on the
    /// committed text under an unfinished composition; they are enabled again once the buffer is
    /// empty.
    /// </summary>
    private void SetFunctionKeyStatus()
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

    public void SetWhiteBoardBtnEnabled(bool enabled)
    {
        keyboardMenuView.SetWhiteSpaceBtnEnabled(enabled);
    }

    /// <summary>
    /// Appends letters to the pending buffer in the current case, redraws the highlighted buffer
    /// after the committed text and refreshes the candidates.
    /// </summary>
    public void OnPhoneticSymbolKeyEnter(string character)
    {
        switch (currentCharacterCase)
        {
            case CharacterCase.Blockface:
                tempString += character.ToUpper();
                break;
            case CharacterCase.LowerCase:
                tempString += character.ToLower();
                break;
            default: break;
        }

        // The cursor moves past the pending letters even though they are not in
        // currentInputString; callers undo this by subtracting tempString.Length before committing
        // or switching.
        cursorIndex += (uint)character.Length;
        keyboardMenuView.SetCursorPosition(cursorIndex);
        keyboardMenuView.SetCurrentText(currentInputString + backgroundPrefix + tempString + backgroundPostfix);

        CheckRelatedChar(tempString);

        SetFunctionKeyStatus();
    }

    /// <summary>
    /// Commits text at the cursor, clipped to maxStringLength. Example: max 10, current length 8,
    /// input "abc": 8 + 3 &gt; 10, so Remove(2, 1) leaves "ab" and the cursor advances by 2.
    /// </summary>
    public override void OnKeyEnter(string character)
    {
        EventBus.TriggerEvent(new TypingEvent());

        // A full string ignores the key, but the TypingEvent above has already fired.
        if (currentInputString.Length == maxStringLength)
        {
            return;
        }

        var newCharacter = character;
        if (currentInputString.Length + character.Length > maxStringLength)
        {
            newCharacter = newCharacter.Remove(maxStringLength - currentInputString.Length, character.Length - (maxStringLength - currentInputString.Length));
        }

        var insertString = newCharacter;
        AddText(ref currentInputString, cursorIndex, insertString);
        keyboardMenuView.SetCurrentText(currentInputString);

        cursorIndex += (uint)newCharacter.Length;
        keyboardMenuView.SetCursorPosition(cursorIndex);

        inputStringChangedCallback?.Invoke(currentInputString);
        currentInputEmptyCallback?.Invoke(false);

        IsDirty = true;

        keyPressCallback?.Invoke(KeyType.CHAR, insertString);
    }

    public override void OnSpaceEnter()
    {
        EventBus.TriggerEvent(new TypingEvent());

        if (currentInputString.Length == maxStringLength)
        {
            return;
        }

        // While composing, a space becomes part of the pinyin buffer instead of being committed;
        // it is not reported through keyPressCallback.
        if(!string.IsNullOrEmpty(tempString))
        {
            OnPhoneticSymbolKeyEnter(" ");     
        }
        else
        {
            AddText(ref currentInputString, cursorIndex, " ");

            keyboardMenuView.SetCurrentText(currentInputString);

            cursorIndex++;
            keyboardMenuView.SetCursorPosition(cursorIndex);

            inputStringChangedCallback?.Invoke(currentInputString);
            currentInputEmptyCallback?.Invoke(false);

            IsDirty = true;

            keyPressCallback?.Invoke(KeyType.SPACE, " ");
        }
    }

    /// <summary>
    /// Backspace has two modes: while pinyin is pending it only trims the buffer, with no
    /// TypingEvent and no callbacks; otherwise it edits the committed text.
    /// </summary>
    public override void OnBackEnter()
    {
        if(tempString.Length > 0)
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

        if (currentInputString.Length == 0)
        {
            // With nothing left to erase, the key is reported as a DELETE press instead.
            keyPressCallback?.Invoke(KeyType.DELETE, "Del");
            return;
        }

        keyPressCallback?.Invoke(KeyType.BACKSPACE, "");

        // RemoveText reports how many characters it removed, and the cursor moves back by exactly
        // that count.
        var removedCharacterCount = RemoveText(ref currentInputString, cursorIndex);
        keyboardMenuView.SetCurrentText(currentInputString);

        cursorIndex -= (uint)removedCharacterCount;
        keyboardMenuView.SetCursorPosition(cursorIndex);

        inputStringChangedCallback?.Invoke(currentInputString);
        currentInputEmptyCallback?.Invoke(currentInputString.Length == 0);

        IsDirty = true;
    }

    public override void ClearInputString()
    {
        base.ClearInputString();

        tempString = string.Empty;
        CheckRelatedChar(tempString);

        SetFunctionKeyStatus();
    }

    #region Function Button Event
    public override void OnSwitchVOTBtnClicked()
    {
        Debug.LogFormat("[CHSKeyboardController] : Switch to symbol keyboard button clicked.");
        // Pending pinyin is not committed on a switch; the cursor handed to the next keyboard
        // excludes it.
        cursorIndex -= (uint)tempString.Length;

        EventBus.TriggerEvent(new Events.MultiLanguageKeyboard.SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHS, KeyboardLanguageType.VOT, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField())); ;
    }

    public void OnSymbolBtnClicked()
    {
        Debug.LogFormat("[CHSKeyboardController] : Switch to symbol keyboard button clicked.");
        cursorIndex -= (uint)tempString.Length;

        EventBus.TriggerEvent(new Events.MultiLanguageKeyboard.SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHS, KeyboardLanguageType.SYMBOLS, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
    }

    public void OnCaplocksBtnClicked()
    {
        OnUpperLowerSwitchEnter();
    }

    public void OnUmlautBtnClicked()
    {
        Debug.LogFormat("[CHSKeyboardController] : Switch to umlaut keyboard button clicked.");
        cursorIndex -= (uint)tempString.Length;

        EventBus.TriggerEvent(new Events.MultiLanguageKeyboard.SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHS, KeyboardLanguageType.UMLAUTS, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
    }
    #endregion

    #region Sart from here
    /// <summary>
    /// Builds the candidate list from the query results. Entries with a display value are added in
    /// order until the first entry whose display is empty; that entry's '|'-separated candidates
    /// are all added and the loop stops. Example: results [display "A", display "", candidates
    /// "B|C"] for input "x" give ["x", "A", "B", "C"].
    /// </summary>
    private void CheckRelatedChar(string inputText)
    {
        // An empty buffer skips the database and clears the selection box.
        if (inputText.Length == 0)
        {
            relatedCharList.Clear();
            RefreshSelectTextUI();
            SetFunctionKeyStatus();
            return;
        }

        var queryResultList = chsDB.CHSQueryResult(inputText);

        relatedCharList.Clear();
        relatedCharList.Add(inputText);

        for (int i = 0; i < queryResultList.Count; i++)
        {
            if (string.IsNullOrEmpty(queryResultList[i].display))
            {
                var array = queryResultList[i].candidates.Split('|');
                for (int j = 0; j < array.Length; j++)
                {
                    relatedCharList.Add(array[j]);
                }
                break;
            }
            else
            {
                relatedCharList.Add(queryResultList[i].display);
            }
        }

        // With no match the buffer is redrawn with the red mark; the list still holds the raw
        // pinyin as its only entry.
        if(queryResultList.Count == 0)
        {
            keyboardMenuView.SetCurrentText(currentInputString + backgroundErrorPrefix + tempString + backgroundPostfix);
        }

        RefreshSelectTextUI();
    }

    private void OnRelatedCharacterSelected(Events.MultiLanguageKeyboard.OnRelatedCharacterSelectedEvent theEvent)
    {
        // Moving the cursor back to where the composition began makes OnKeyEnter insert the
        // candidate there; tempString is emptied only afterwards, so the subtraction uses the
        // length of the pinyin being replaced.
        cursorIndex -= (uint)tempString.Length;
        OnKeyEnter(theEvent.selectCharacter);

        tempString = string.Empty;

        relatedCharList.Clear();
        RefreshSelectTextUI();
        SetFunctionKeyStatus();
    }

    private void RefreshSelectTextUI()
    {
        selectTextBoxController.UpdateSelectText(relatedCharList);
    }

    void OnLanguageSelectIconClicked(Events.MultiLanguageKeyboard.KeyboardLanguageSelectEvent theEvent)
    {
        Debug.LogFormat("[CHSKeyboardController] : OnLanguageSelectIconClicked -> {0}", theEvent.targetLanguageKeyboard.ToString());
        cursorIndex -= (uint)tempString.Length;

        EventBus.TriggerEvent(new Events.MultiLanguageKeyboard.SwitchKeyboardLanguageEvent(KeyboardLanguageType.CHS, theEvent.targetLanguageKeyboard, cursorIndex, keyboardMenuView.IsPrivate(), IsDirty, IsShowPrivateText(), keyboardMenuView.IsWhiteSpaceBtnEnabled(), IsShowInputTextField()));
    }
    #endregion
}
}
