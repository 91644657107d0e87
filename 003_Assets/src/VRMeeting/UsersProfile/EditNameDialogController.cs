using System;
using System.Text.RegularExpressions;
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Events.UserName;
using VRMeeting.Menu;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// Dialog to edit the user's display name.
    /// </summary>
    public class EditNameDialogController : MonoBehaviour
    {
        private static readonly string TAG = "EditNameDialogController";
        private const int MaxNameLength = 30;
        /// <summary>
        /// A name with any of these characters is rejected, e.g. "a(b)" or "x@y".
        /// </summary>
        private static readonly Regex SpecialCharacters = new Regex(@"[\[\]\-\^/'""~`!@#$%^&*+=;,{}|<>\(\)\:]");

        [SerializeField]
        private GameObject dialogRoot;
        [SerializeField]
        private TMP_InputField nameInputField;
        [SerializeField]
        private Button saveButton;
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private GameObject invalidNameHint;

        /// <summary> Called with true when saving starts and false when it ends. </summary>
        public Action<bool> SaveUserNameCallback;

        private string currentName = string.Empty;
        private MultiLanguageKeyboardController keyboardMenuController;

        private void Awake()
        {
            if (saveButton != null)
            {
                saveButton.onClick.AddListener(OnSaveBtnClick);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.AddListener(Close);
            }
        }

        private void OnDestroy()
        {
            if (saveButton != null)
            {
                saveButton.onClick.RemoveListener(OnSaveBtnClick);
            }
            if (cancelButton != null)
            {
                cancelButton.onClick.RemoveListener(Close);
            }
        }

        public void Initialize(string userName)
        {
            // A null name is kept as empty, so Open shows an empty field.
            currentName = userName ?? string.Empty;
            if (nameInputField != null)
            {
                nameInputField.text = currentName;
            }
            // Starts hidden; Open shows it.
            SetRootActive(false);
        }

        public void Open()
        {
            if (nameInputField != null)
            {
                nameInputField.text = currentName;
            }
            SetInvalidHintActive(false);
            SetRootActive(true);
            // In non-VR mode the field is typed in directly, so no VR keyboard is created.
            if (!VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard();
            }
        }

        // On a headset the name is typed on the VR keyboard, which opens in the dialog (closing with it or on its close key) and whose text is the field's.
        private void OpenKeyboard()
        {
            // The keyboard is created once and reused; its close key only hides it.
            if (keyboardMenuController == null)
            {
                var keyboardGo = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.KeyboardPrefabsCategory.uiKeyboardV3Prefab, (dialogRoot != null ? dialogRoot : gameObject).transform, false);
                keyboardMenuController = keyboardGo.GetComponent<MultiLanguageKeyboardController>();
                // The field mirrors the keyboard's text, and that field is what Save reads.
                keyboardMenuController.SetInputStringChangedCallback(text => nameInputField.text = text);
                keyboardMenuController.AddOnCloseBtnClickedCallback(() => keyboardMenuController.gameObject.SetActive(false));
            }
            keyboardMenuController.gameObject.SetActive(true);
            keyboardMenuController.OpenKeyboard(KeyboardLanguageType.ENG);
            // Each opening starts from the saved name, not from text left unsaved last time.
            keyboardMenuController.SetText(currentName);
        }

        public void Close()
        {
            SetRootActive(false);
        }

        private void OnSaveBtnClick()
        {
            // Trimmed before validation and comparison, so " Bob " is saved as "Bob" and matches a
            // current "Bob".
            string newName = nameInputField != null ? nameInputField.text.Trim() : string.Empty;
            if (!IsValidName(newName))
            {
                Debug.LogWarning($"[{TAG}::OnSaveBtnClick] invalid name");
                SetInvalidHintActive(true);
                return;
            }

            // An unchanged name closes without saving, events or SaveUserNameCallback.
            if (newName == currentName)
            {
                Close();
                return;
            }

            SaveUserNameCallback?.Invoke(true);
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null)
            {
                VRMeetingDataManager.instance.UsersData.SetMyName(newName);
            }
            // saved as the lobby's name editor saves it (the personal data's user name, then the server), an org member's also in the org
            foreach (var userData in VRMeetingDataManager.instance.PersonalSavedData.TotalData.data)
            {
                userData.Value.personalData.userName = newName;
            }
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            // Only a user with VFB user info has the name updated in the org.
            if (VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo != null)
            {
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.UpdateSelfName(newName, null, null);
            }
            // Updated after saving so the next Open shows the new name and the unchanged-name
            // check uses it.
            currentName = newName;
            EventBus.TriggerEvent(new UpdateUserNameEvent(newName));
            SaveUserNameCallback?.Invoke(false);
            Close();
        }

        private static bool IsValidName(string name)
        {
            // Length is counted after trimming: blank, 31 characters or a listed special character
            // is invalid, while 30 plain characters pass.
            return !string.IsNullOrWhiteSpace(name) && name.Length <= MaxNameLength && !SpecialCharacters.IsMatch(name);
        }

        private void SetRootActive(bool isActive)
        {
            // Without a dialogRoot, this object itself is shown and hidden.
            GameObject root = dialogRoot != null ? dialogRoot : gameObject;
            if (root.activeSelf != isActive)
            {
                root.SetActive(isActive);
            }
        }

        private void SetInvalidHintActive(bool isActive)
        {
            if (invalidNameHint != null)
            {
                invalidNameHint.SetActive(isActive);
            }
        }
    }
}
