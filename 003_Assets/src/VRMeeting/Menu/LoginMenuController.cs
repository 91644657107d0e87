using System;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The lobby's room login menu: the user enters the room ID and the password (participant or host code) and confirms;
    /// the state that opened the menu then sends the join request. The avatar portrait opens the avatar editor.
    /// </summary>
    public class LoginMenuController : MenuController
    {
        [SerializeField] private TMP_InputField roomIdInputField = null;
        [SerializeField] private TMP_InputField passwordInputField = null;
        [SerializeField] private TMP_Text roomIdLabelText = null;
        [SerializeField] private TMP_Text passwordLabelText = null;
        [SerializeField] private TMP_Text errorMessageText = null;
        [SerializeField] private Button confirmButton = null;
        [SerializeField] private Button portraitButton = null;
        [SerializeField] private RawImage avatarIcon = null;
        [SerializeField] private Texture2D defaultMaleIcon = null;
        [SerializeField] private Texture2D defaultFemaleIcon = null;

        public event Action ConfirmedCallback;
        public event Action PortraitClickedCallback;

        private LoginMenuModel loginMenuModel;

        public string RoomId
        {
            // Returns empty rather than null until Awake has created the model.
            get { return null != loginMenuModel ? loginMenuModel.RoomId : string.Empty; }
        }

        public string Password
        {
            get { return null != loginMenuModel ? loginMenuModel.Password : string.Empty; }
        }

        protected override void CreateMenuModel()
        {
            loginMenuModel = new LoginMenuModel();
        }

        protected override void Awake()
        {
            // base.Awake must run first because it calls CreateMenuModel, and the listeners below
            // write into loginMenuModel.
            base.Awake();
            if (null != roomIdInputField)
            {
                roomIdInputField.onValueChanged.AddListener(SetRoomId);
            }
            if (null != passwordInputField)
            {
                // Masks the typed characters in the field; the text stored in the model is not
                // masked.
                passwordInputField.contentType = TMP_InputField.ContentType.Password;
                passwordInputField.onValueChanged.AddListener(SetPassword);
            }
            if (null != confirmButton)
            {
                confirmButton.onClick.AddListener(OnConfirmClicked);
            }
            if (null != portraitButton)
            {
                portraitButton.onClick.AddListener(OnPortraitClicked);
            }
        }

        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            // The fields are filled without notification, so opening does not call SetRoomId or
            // SetPassword and does not write back into the session data.
            ChangeLanguage();
            SetErrorMessageText(string.Empty);
            if (null != roomIdInputField)
            {
                roomIdInputField.SetTextWithoutNotify(RoomId);
            }
            if (null != passwordInputField)
            {
                passwordInputField.SetTextWithoutNotify(Password);
            }
        }

        public void SetRoomId(string roomId)
        {
            // Every edit goes straight into the session's room data, trimmed, and clears any error
            // shown.
            loginMenuModel.RoomId = roomId;
            SetErrorMessageText(string.Empty);
        }

        public void SetPassword(string password)
        {
            loginMenuModel.Password = password;
            SetErrorMessageText(string.Empty);
        }

        public void SetErrorMessageText(string text)
        {
            // The event is raised even when this menu has no error text, so other listeners still
            // get the message.
            EventBus.TriggerEvent(new LoginMenuErrMsgEvent(text));
            if (null == errorMessageText)
            {
                return;
            }
            errorMessageText.text = text;
            // An empty text also hides the error box.
            errorMessageText.gameObject.SetActive(!string.IsNullOrEmpty(text));
        }

        // The snapshot of the user's avatar; without one, the default icon of the avatar's gender.
        public void SetAvatarIcon(Texture2D avatarSnapshot, bool isMale)
        {
            if (null == avatarIcon)
            {
                return;
            }
            avatarIcon.texture = null != avatarSnapshot ? avatarSnapshot : (isMale ? defaultMaleIcon : defaultFemaleIcon);
        }

        // Called by the confirm button: checks that both fields are filled, keeps the room ID and hands over to the state.
        public void OnConfirmClicked()
        {
            // Both values are trimmed on input, so a field holding only spaces counts as empty
            // here.
            if (string.IsNullOrEmpty(loginMenuModel.RoomId) || string.IsNullOrEmpty(loginMenuModel.Password))
            {
                SetErrorMessageText(LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField"));
                return;
            }

            SetErrorMessageText(string.Empty);
            // This runs only after the empty check passes, and only the room ID is saved.
            loginMenuModel.SaveRoomData();
            if (null != ConfirmedCallback)
            {
                ConfirmedCallback();
            }
        }

        // On a headset a field is typed on the VR keyboard: the field pressed opens it, and the text entered there is the field's.
        public void OnRoomIdTextboxClicked()
        {
            OpenKeyboard(roomIdInputField);
        }

        public void OnPasswordTextboxClicked()
        {
            OpenKeyboard(passwordInputField);
        }

        private void OpenKeyboard(TMP_InputField field)
        {
            var keyboards = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            // The keyboard is keyed by the field's instance ID, so pressing the same field again
            // reopens its keyboard instead of adding one. Setting field.text fires onValueChanged,
            // which passes the text to the model through SetRoomId or SetPassword. ENTER closes
            // the keyboard without changing the field.
            keyboards.CreateOrReOpenKeyboard(field.GetInstanceID(), field.transform.position, Vector3.one * 0.0005f, transform.eulerAngles, CurrentKeyboardPlace.Lobby, true,
                () => keyboards.CloseKeyboard(field.GetInstanceID()), (type, text) =>
                {
                    if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT) field.text = text;
                    if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER) keyboards.CloseKeyboard(field.GetInstanceID());
                });
            // This is set after the keyboard is created or reopened, so it applies to the keyboard
            // now shown.
            keyboards.SetKeyboardLanguage(KeyboardLanguageType.ENG);
        }

        public void OnPortraitClicked()
        {
            if (null != PortraitClickedCallback)
            {
                PortraitClickedCallback();
            }
        }

        private void ChangeLanguage()
        {
            if (null != roomIdLabelText)
            {
                roomIdLabelText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterRoomId");
            }
            if (null != passwordLabelText)
            {
                passwordLabelText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterPassword");
            }
        }
    }
}
