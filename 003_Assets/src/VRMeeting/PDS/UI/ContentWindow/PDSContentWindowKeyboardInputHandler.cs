/*
 * Lets the user edit a string on the shared in-room multi-language keyboard and reports the result
 * through two events. OpenKeyboard opens or reopens the keyboard, seeds it with the given text,
 * registers OnKeyPress and subscribes to the spawner's close event. An OUTPUT or ENTER key raises
 * OnInputBtnClicked with the edited text, while a keyboard close raises OnKeyboardClosed.
 * CloseKeyboard clears every subscriber of both events, so callers must subscribe again before
 * each open.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using System;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowKeyboardInputHandler : MonoBehaviour
    {
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawner = null;

        public event EventHandler<string> OnInputBtnClicked;
        public event EventHandler OnKeyboardClosed;

        public void OpenKeyboard(string text)
        {
            Debug.Log("PDSContentWindowKeyboardInputHandler::OpenKeyboard");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            // Callback, seed text and close subscription are set up only when the keyboard is
            // currently in use.
            if (keyboardSpawner.IsCurrentKeyboardUsed())
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnKeyPress);
                // Drops one leading space, so " abc" is seeded as "abc".
                if (!string.IsNullOrEmpty(text) && text[0] == ' ')
                {
                    text = text.Remove(0, 1);
                }
                // Empty text is seeded as a single space rather than an empty string.
                if(string.IsNullOrEmpty(text))
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(" ");
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(text);
                }
                keyboardSpawner.keyboardClosed += OnInnerKeyboardClosed;
            }
        }

        public void CloseKeyboard()
        {
            Debug.Log("PDSContentWindowKeyboardInputHandler::ForceCloseKeyboard");
            // Assigning null inside the class drops every subscriber of both events.
            OnInputBtnClicked = null;
            OnKeyboardClosed = null;
            if (keyboardSpawner.IsCurrentKeyboardUsed())
            {
                keyboardSpawner.keyboardClosed -= OnInnerKeyboardClosed;
            }
        }

        private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());

            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                Debug.Log("PDSContentWindowKeyboardInputHandler::OnKeyPress done");

                string inputText = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();

                // Strips the leading space the seed may have added, so an untouched " " is
                // reported as "".
                if (!string.IsNullOrEmpty(inputText) && inputText[0] == ' ')
                {
                    inputText = inputText.Remove(0, 1);
                }

                // A subscriber must exist here, since this Invoke has no null check.
                OnInputBtnClicked.Invoke(this, inputText);
                keyboardSpawner.CloseInRoomKeyboard();
                // Clears both events and unsubscribes from the spawner after the result has been
                // delivered.
                CloseKeyboard();
            }
        }

        private void OnInnerKeyboardClosed(object sender, EventArgs args)
        {
            Debug.Log("PDSContentWindowKeyboardInputHandler::OnKeyboardClosed");
            OnKeyboardClosed?.Invoke(this, EventArgs.Empty);
            CloseKeyboard();
        }
    }
}
