/*
 * Lets the user edit their display name on an in-world keyboard and saves the name to the server.
 * OnEnable loads the current profile name. OpenKeyboard creates the keyboard on first use and only
 * reactivates it after that, and the keyboard's callbacks feed typed text into userName and the
 * view. OnCheckBtnClick hides the keyboard and calls SaveUserName. SaveUserName checks the name,
 * writes it into every saved personal data entry and updates the profile only after the server
 * confirms; every path ends in the closed-menu callback.
 */
using System;
using VRMeeting.Log;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.SavedData;
using VRMeeting.Multiplayer;
using CommonComponent;
using SmartLocalization;
using TMPro;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer.Events;
using VRMeeting.Session;

namespace VRMeeting.NewLobby
{
    public class NewLobbyNameEditorMenuController : MenuController
    {
        /// <summary>
        /// This is also the keyboard's maximum input length.
        /// </summary>
        static readonly int MaxUserNameLength = 16;
        static readonly int MinUserNameLength = 1;

        private NewLobbyNameEditorMenuView nameEditorMenuView;
        private MultiLanguageKeyboardController keyboardMenuController;

        /// <summary>
        /// The pending name shown in the view. It differs from the profile name only until a save
        /// succeeds or fails.
        /// </summary>
        private string userName;

        private Action onMenuClosedEvent;

        [SerializeField]
        Transform keyboardSpawnRoot = default;

        protected override void SetMenuView(MenuView view)
        {
            this.nameEditorMenuView = view as NewLobbyNameEditorMenuView;
        }

        protected override void CreateMenuModel()
        {
            // NothingToDo
        }

        /// <summary>
        /// Each enable starts again from the stored profile name, so any unsaved edit is dropped.
        /// </summary>
        private void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            var mySelf = VRMeetingDataManager.instance.UsersData.Me;
            userName = mySelf.Profile.Name;
            nameEditorMenuView.SetUserName(userName);
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        public void OpenKeyboard()
        {
            if (keyboardMenuController != null)
            {
                // The reused keyboard is reset to the English layout and loaded with the pending
                // name.
                keyboardMenuController.gameObject.SetActive(true);
                keyboardMenuController.OpenKeyboard(Menu.KeyboardLanguageType.ENG);
                keyboardMenuController.SetText(userName);
            }
            else
            {
                // On first use the keyboard is built from the shared prefab under
                // keyboardSpawnRoot with a zeroed local transform. Its close, key, dirty-input and
                // length settings are wired once.
                var keyboardGo = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.KeyboardPrefabsCategory.uiKeyboardV3Prefab);
                keyboardGo.transform.SetParent(keyboardSpawnRoot, false);
                keyboardGo.transform.localPosition = Vector3.zero;
                keyboardGo.transform.localEulerAngles = Vector3.zero;
                keyboardGo.transform.localScale = Vector3.one;

                keyboardMenuController = keyboardGo.GetComponent<MultiLanguageKeyboardController>();
                keyboardMenuController.AddOnCloseBtnClickedCallback(OnCloseKeyboard);
                keyboardMenuController.SetKeyPressCallback(OnEnterKeyPressed);
                keyboardMenuController.SetInputDirtyCallback(OnInputDirty);
                keyboardMenuController.SetLobbyKeyboardControlBtn();
                keyboardMenuController.EnableAutoClearInput(false);
                keyboardMenuController.SetMaxStringLength(MaxUserNameLength);
                keyboardMenuController.SetText(userName);
            }
        }


        private void OnInputDirty(bool isDirty)
        {
            // The keyboard's enter key is enabled only while the input is marked dirty.
            keyboardMenuController.SetEnterKeyPressed(isDirty);
        }

        /// <summary>
        /// OUTPUT applies the typed string. ENTER sets the pending name to empty, which disables
        /// the check button. Both hide the keyboard; other key types are ignored.
        /// </summary>
        private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                OnInputStringChanged(enterString);
                CloseKeyboard();
            }
            else if(keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                OnInputStringChanged(string.Empty);
                CloseKeyboard();
            }
        }

        /// <summary>
        /// Only hides the keyboard, so OpenKeyboard can reuse the same instance with its settings.
        /// </summary>
        private void CloseKeyboard()
        {
            if (keyboardMenuController != null)
                keyboardMenuController.gameObject.SetActive(false);
        }

        private void DestroyKeyboard()
        {
            if (keyboardMenuController != null)
            {
                GameObject.Destroy(keyboardMenuController.gameObject);
                keyboardMenuController = null;
            }
        }

        /// <summary>
        /// SaveUserName invokes this callback on every path, so it must be set before
        /// OnCheckBtnClick runs.
        /// </summary>
        public void AddMenuClosedListener(Action actionEvent)
        {
            onMenuClosedEvent = actionEvent;
        }

        #region Event Handler

        public void OnCheckBtnClick()
        {
            CloseKeyboard();
            SaveUserName();
        }

        private void SetCheckBtnEnabled(bool enabled)
        {
            nameEditorMenuView.SetCheckBtnEnabled(enabled);
        }

        private void OnCloseKeyboard()
        {
            CloseKeyboard();
        }

        /// <summary>
        /// An empty string disables the check button, and any other text enables it.
        /// </summary>
        private void OnInputStringChanged(string newStr)
        {
            if (String.IsNullOrEmpty(newStr))
            {
                SetCheckBtnEnabled(false);
            }
            else
            {
                SetCheckBtnEnabled(true);
            }
            userName = newStr;
            nameEditorMenuView.SetUserName(userName);
        }
        #endregion

        /// <summary>
        /// An unchanged name closes the menu without saving. An empty name or one longer than 16
        /// characters logs an error and closes the menu. Any other name goes into every saved entry
        /// and is sent to the server.
        /// </summary>
        private void SaveUserName()
        {
            if (VRMeetingDataManager.instance.UsersData.Me.Profile.Name.Equals(userName))
            {
                Debug.Log("[SaveUserName] User name not changed:" + userName);
                onMenuClosedEvent();
                return;
            }

            if (String.IsNullOrEmpty(userName) || userName.Length > MaxUserNameLength)
            {
                Debug.LogError("[SaveUserName] Failed to save user name. User name: " + userName);
                onMenuClosedEvent();
                return;
            }

            foreach (var userData in VRMeetingDataManager.instance.PersonalSavedData.TotalData.data)
            {
                userData.Value.personalData.userName = userName;
            }
            // The profile name changes only on success; on failure userName goes back to the
            // profile name. In both cases the closed-menu callback runs after the server answers.
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer((isSuccess) =>
            {
                if (isSuccess)
                {
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Name = userName;
                }
                else
                {
                    Debug.LogError("[SaveUserName] Failed to save data to server.");
                    userName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
                }

                onMenuClosedEvent();
            });
        }
    }
}
