/*
 * Drives a VR login menu: it collects an account ID and password through a shared virtual
 * keyboard, validates them and passes them to ConfirmedCallback. After login it can show one of
 * two follow-up panels for choosing a display name, and it opens legal pages, help, settings and
 * account dialogs. Field text flows from keyboard callbacks into loginMenuModel and out to
 * userLoginMenuView. The IsForceDisable flag, set by a failed network check, stops ResetMenuState
 * from re-enabling the login button. isCreateUserDisplayName blocks input and duplicate requests
 * while a display-name creation call is pending. In non-VR mode, OnGUI draws plain IMGUI fields in
 * place of the keyboard for the display-name step.
 */
using System;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Events.WebRequest;
using VRMeeting.Globalization;
using VRMeeting.NewLobby;
using VRMeeting.VFB;

namespace VRMeeting.Menu
{
    public class TellemexUserLoginMenuController : MenuController
    {
        /// <summary>
        /// Holds the ID, password and keep-ID flag. OnConfirmClicked reads it, and both keyboard
        /// input and UserLoginEvent write it.
        /// </summary>
        private TellemexLoginMenuModel loginMenuModel;
        private TellemexUserLoginMenuView userLoginMenuView;
        /// <summary>
        /// Receives the ID, password and keep-ID flag once OnConfirmClicked has checked that
        /// neither string is empty. If nothing is assigned, the login button simply stays disabled
        /// with the loading circle showing.
        /// </summary>
        public Action<string, string, bool> ConfirmedCallback { get; set; }
        [SerializeField] private Transform keyboardSpawnPostion;
        [SerializeField] private Transform LegalMenuSpawnPostion;
        [SerializeField] private Transform PrivacyMenuSpawnPostion;
        [SerializeField] private Transform AccountsTermsAndConditionsMenuSpawnPostion;
        /// <summary>
        /// Active only while the login keyboard opened by OpenKeyboard is up; CloseKeyboard hides
        /// it again.
        /// </summary>
        [SerializeField] private GameObject ClosedKeyboardCollider;
        [SerializeField] private Transform SendLogMenuSpawnPostion;
        [SerializeField] private Transform LegalUrlWebpageSpawnPostion;
        [SerializeField] private GameObject keyboardBtn;

        //Create accouonet display name and Id
        [SerializeField] private GameObject userDisplayNameID;
        [SerializeField] private TextMeshProUGUI userDisplayName;
        [SerializeField] private TextMeshProUGUI userDisplayID;
        [SerializeField] private TextMeshProUGUI numberName;
        [SerializeField] private TextMeshProUGUI numberID;
        [SerializeField] private GameObject errorRedLine;
        [SerializeField] private GameObject enableSearchID;
        [SerializeField] private GameObject disableSearchID;
        [SerializeField] private TextMeshProUGUI errorText;
        /// <summary>
        /// True from the moment a CreateUser request is sent in OnClickDisplayNameNext until its
        /// success or fail callback runs. While true, the display-name inputs and the Next button
        /// do nothing.
        /// </summary>
        private bool isCreateUserDisplayName = false;
        /// <summary>
        /// Mirrors the searchable toggle last chosen and is passed to CreateUser;
        /// OpenUserDisplayNameIdPanel resets it to true.
        /// </summary>
        private bool isEnableSearchID = false;

        [SerializeField] private GameObject userDisplayNamePanelVFB;

        /// <summary>
        /// Latches after the first IMGUI Next press, so the fallback fields disappear and cannot
        /// send a second request.
        /// </summary>
        private bool isEverPressGuiNextButton;

        /// <summary>
        /// IMGUI fallback for non-VR mode, drawn only while the display-name/ID panel is active.
        /// Each field is capped at 25 characters. The Next button is drawn only when both fields
        /// are non-empty, so an empty field cannot be submitted from here.
        /// </summary>
        private void OnGUI()
        {
            // Skips drawing when no VRSystem instance exists or when running in VR mode.
            if (VRSystem.instance == null || !VRSystem.instance.IsNonVRMode)
                return;

            if (!isEverPressGuiNextButton && userDisplayNameID != null && userDisplayNameID.activeSelf && userDisplayNameID.activeInHierarchy)
            {

                GUI.Label(new Rect(300, 25, 300, 30), "Display name");
                guiUserDisplayName = GUI.TextField(new Rect(300, 50, 300, 30), guiUserDisplayName, 25);
                GUI.Label(new Rect(300, 90, 300, 50), "User ID");
                guiUserId = GUI.TextField(new Rect(300, 115, 300, 30), guiUserId, 25);
                if (!string.IsNullOrEmpty(guiUserDisplayName) && !string.IsNullOrEmpty(guiUserId) &&
                    GUI.Button(new Rect(500, 150, 100, 30), "Next"))
                {
                    // Set before the request is sent so that later OnGUI passes stop drawing the
                    // fields.
                    isEverPressGuiNextButton = true;
                    // Copies the typed values into the panel's text components, because
                    // OnClickDisplayNameNext reads them from there.
                    SetUserDisplayName(guiUserDisplayName);
                    SetUserDisplayID(guiUserId);
                    OnClickDisplayNameNext();
                }
            }
        }

        private string guiUserDisplayName = "";
        private string guiUserId = "";
        
        [SerializeField] private GameObject viveLogo;
        [SerializeField] private GameObject viverseLogo ;
        
        /// <summary>
        /// Hides both display-name panels at startup; they are shown later only through
        /// OpenUserDisplayNameIdPanel or OpenVFBUserNamePanel.
        /// </summary>
        private void Start()
        {
            userLoginMenuView.SetOriginDefaultColor();
            userDisplayNameID.SetActive(false);

            if (userDisplayNamePanelVFB != null)
            {
                userDisplayNamePanelVFB.SetActive(false);
            }
            
        }

        /// <summary>
        /// Subscribes to login, network-check and reset events for as long as the menu is enabled;
        /// OnDisable removes the same three listeners.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<UserLoginEvent>(OnUserLoginEvent);
            EventBus.StartListeningEvent<NetworkCheckingEvent>(OnNetworkCheckingEvent);
            EventBus.StartListeningEvent<ResetTellemexLoginUiEvent>(OnResetTellemexLoginUiEvent);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            userLoginMenuView.Setup();
            viveLogo.SetActive(false);
            viverseLogo.SetActive(true);
            // A network check that has already failed force-disables the login button. Otherwise
            // the button is re-enabled, the password is cleared and any open keyboard is closed.
            if (VRMeetingNetworkCheckingManager.instance.IsCheckedFailed())
            {
                IsForceDisable = true;
                userLoginMenuView.SetLoginButtonActive(false);
            }
            else
            {
                IsForceDisable = false;
                ResetMenuState();
                SetPassword(string.Empty);
                CloseKeyboard();
            }

            // Non-VR mode hides the keyboard button and pulls the help/settings spawn point half a
            // unit back along local z.
            if (VRSystem.instance.IsNonVRMode)
            {
                keyboardBtn.SetActive(false);
                SendLogMenuSpawnPostion.localPosition = new Vector3(0f, 0f, -0.5f);
            }
        }

        /// <summary>
        /// Unsubscribes to match OnEnable and closes the keyboard, so a keyboard does not stay open
        /// for a hidden menu.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<NetworkCheckingEvent>(OnNetworkCheckingEvent);
            EventBus.StopListeningEvent<UserLoginEvent>(OnUserLoginEvent);
            EventBus.StopListeningEvent<ResetTellemexLoginUiEvent>(OnResetTellemexLoginUiEvent);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            CloseKeyboard();
        }

        public void OnApplicationQuitButtonClicked()
        {
            VRMeetingErrorHandlingManager.instance.StopApplication();
        }

        /// <summary>
        /// Reacts only to failures. A later success does not re-enable the button; that happens
        /// through OnResetTellemexLoginUiEvent or the next OnEnable.
        /// </summary>
        private void OnNetworkCheckingEvent(NetworkCheckingEvent networkCheckingFailedEvent)
        {
            if (!networkCheckingFailedEvent.IsSuccess)
            {
                Debug.LogFormat("[TellemexUserLoginMenuController:OnNetworkCheckingEvent] network failed, msg:{0}",
                    networkCheckingFailedEvent.Message);
                CloseKeyboard();
                userLoginMenuView.SetLoginButtonActive(false);
                IsForceDisable = true;
            }
        }

        /// <summary>
        /// Lets another component submit credentials: it fills the model and runs the same
        /// validation and callback path as the confirm button.
        /// </summary>
        private void OnUserLoginEvent(UserLoginEvent loginEvent)
        {
            loginMenuModel.TellemexId = loginEvent.userName;
            loginMenuModel.Password = loginEvent.pwd;
            loginMenuModel.IsKeepTellemexId = loginEvent.isKeepAccount;
            OnConfirmClicked();
        }

        /// <summary>
        /// Lifts the forced disable set by a network failure and restores the login button.
        /// </summary>
        private void OnResetTellemexLoginUiEvent(ResetTellemexLoginUiEvent inEvent)
        {
            Debug.Log("[TellemexUserLoginMenuController::OnResetTellemexLoginUiEvent]");
            IsForceDisable = false;
            ResetMenuState();
        }

        /// <summary>
        /// Tracks which field keyboard output is routed to; None means output is only logged.
        /// </summary>
        private enum FocusTextField
        {
            TellemexId,
            Password,
            UserDisplayName,
            UserDisplayID,
            None,
        }

        private FocusTextField focusTextField = FocusTextField.None;

        /// <summary>
        /// Forwards the keyboard's dirty state to the keyboard manager's enter-key state.
        /// </summary>
        private void OnInputDirty(bool isDirty) =>
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);

        /// <summary>
        /// Opens or reuses the keyboard keyed by this object's instance ID, which is the same key
        /// CloseKeyboard uses. It sits at the spawn point with scale 0.0015 and only the x and y
        /// rotation of the spawn transform, so the roll is zero. It is locked to English with the
        /// space key disabled.
        /// </summary>
        private void OpenKeyboard()
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                gameObject.GetInstanceID(), keyboardSpawnPostion.transform.position,
                Vector3.one * 0.0015f, new Vector3(keyboardSpawnPostion.transform.eulerAngles.x,
                    keyboardSpawnPostion.transform.eulerAngles.y, 0), CurrentKeyboardPlace.Lobby,
                true, CloseKeyboard,
                OnKeyboardKeyPressed,
                OnInputDirty);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance
                .SetKeyboardLanguage(KeyboardLanguageType.ENG);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetWhiteSpaceButtonEnabled(false);
            if (ClosedKeyboardCollider)
            {
                ClosedKeyboardCollider.SetActive(true);
            }
        }

        /// <summary>
        /// Clears the field focus and re-enables the login button unless it is force-disabled.
        /// Callers that disabled the button while a field was being edited rely on this to get it
        /// back.
        /// </summary>
        public void CloseKeyboard()
        {
            this.ResetMenuState();
            this.focusTextField = FocusTextField.None;
            this.UpdateTextFieldFocus();
            ManagerComponent<MultiLanguageKeyboardManager>
                .Instance.CloseKeyboard(this.gameObject.GetInstanceID());
            if (ClosedKeyboardCollider)
            {
                ClosedKeyboardCollider.SetActive(false);
            }
        }

        private void SetUserDisplayName(string inputString)
        {
            userDisplayName.text = inputString;
        }

        private void SetUserDisplayID(string inputString)
        {
            userDisplayID.text = inputString;
        }

        /// <summary>
        /// Routes keyboard text to the setter for the focused field; the text replaces that field's
        /// content.
        /// </summary>
        private void OnKeyboardStringChanged(string inputString)
        {
            switch (focusTextField)
            {
                case FocusTextField.TellemexId:
                    SetTellemexId(inputString);
                    break;
                case FocusTextField.Password:
                    SetPassword(inputString);
                    break;

                case FocusTextField.UserDisplayName:
                    SetUserDisplayName(inputString);
                    break;
                case FocusTextField.UserDisplayID:
                    SetUserDisplayID(inputString);
                    break;
                case FocusTextField.None:
                    Debug.Log("[TellemexUserLoginMenuController:OnKeyboardStringChanged] FocusTextField.None");
                    break;
            }
        }

        /// <summary>
        /// OUTPUT commits the typed string to the focused field, then closes the keyboard. Closing
        /// sets the focus to None, so the keyboard must be reopened through a textbox click before
        /// more text can arrive.
        /// </summary>
        private void OnKeyboardKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType,
            string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                OnKeyboardStringChanged(enterString);
                CloseKeyboard();
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                enterString = "";
                OnKeyboardStringChanged(enterString);
                CloseKeyboard();
            }
        }

        /// <summary>
        /// Creates the model instance used by the rest of the controller.
        /// </summary>
        protected override void CreateMenuModel()
        {
            loginMenuModel = new TellemexLoginMenuModel();
        }

        protected override void SetMenuView(MenuView view)
        {
            // The view is kept only if it is a TellemexUserLoginMenuView; any other type leaves
            // userLoginMenuView null.
            userLoginMenuView = view as TellemexUserLoginMenuView;
        }

        /// <summary>
        /// Both the loading circle and the login button are left alone while IsForceDisable is
        /// true, so a failed network check cannot be undone by keyboard or dialog closes.
        /// </summary>
        private void ResetMenuState()
        {
            if (!IsForceDisable)
            {
                userLoginMenuView.SetLoginButtonActive(true);
                userLoginMenuView.SetLogingLoadingCircleActive(false);
            }
        }

        /// <summary>
        /// Shows the error through the view and then restores the login button, so a failed login
        /// can be retried.
        /// </summary>
        public void SetErrorMessageText(string errorMessage, int errorCode)
        {
            userLoginMenuView.SetErrorMessageText(errorMessage, errorCode);
            ResetMenuState();
        }

        /// <summary>
        /// Empty ID or password shows the localized empty-fields error with code -1 and stops.
        /// Otherwise the button is disabled and the loading circle shown until an outside caller
        /// reports a result, for example through SetErrorMessageText.
        /// </summary>
        public void OnConfirmClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            if (string.IsNullOrEmpty(loginMenuModel.TellemexId) ||
                string.IsNullOrEmpty(loginMenuModel.Password))
            {
                SetErrorMessageText("STRING_ErrorHandling_UserLogin_EmptyEmailPassword", -1);
                return;
            }

            userLoginMenuView.SetLoginButtonActive(false);
            userLoginMenuView.SetLogingLoadingCircleActive(true);

            ConfirmedCallback?.Invoke(loginMenuModel.TellemexId, loginMenuModel.Password,
                loginMenuModel.IsKeepTellemexId);
        }


        /// <summary>
        /// The login button stays disabled while the keyboard is open. The keyboard is seeded with
        /// the current ID in plain text, so editing continues from the existing value.
        /// </summary>
        public void OnTellemexIdTextboxClicked()
        {
            userLoginMenuView.SetDefaultColorToOrigin();
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            this.focusTextField = FocusTextField.TellemexId;
            this.UpdateTextFieldFocus();
            this.OpenKeyboard();

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            ManagerComponent<MultiLanguageKeyboardManager>
                .Instance.SetText(loginMenuModel.TellemexId);
        }

        /// <summary>
        /// Same as the ID field, but the keyboard is put in private mode with the text hidden
        /// before the current password is loaded.
        /// </summary>
        public void OnPasswordTextboxClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            this.focusTextField = FocusTextField.Password;
            this.UpdateTextFieldFocus();
            this.OpenKeyboard();
            
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(true);
            ManagerComponent<MultiLanguageKeyboardManager>
                .Instance.SetPrivateTextVisible(false);
            ManagerComponent<MultiLanguageKeyboardManager>
                .Instance.SetText(loginMenuModel.Password);
        }

        /// <summary>
        /// Spawner for the in-room keyboard used by the display-name/ID panel; it is separate from
        /// the login keyboard.
        /// </summary>
        [SerializeField]
        private BaseKeyBoardSpawner keyboardSpawnerOfDisplayname;
        /// <summary>
        /// Cached when the display-name panel is opened; the success and fail handlers use it to
        /// report the result back to the panel.
        /// </summary>
        private UserInputDisplayNameController displayNameInputController;
        /// <summary>
        /// Shows the display-name panel with OnConfirmVFBDisplayName as its confirm handler, and
        /// hides the create-account button and the loading circle. The panel is shown even if it
        /// lacks the input controller, in which case only a warning is logged.
        /// </summary>
        public void OpenVFBUserNamePanel()
        {
            Debug.Log("[TellemexUserLoginMenuController]:[OpenVFBUserNamePanel]");
            displayNameInputController = userDisplayNamePanelVFB.GetComponent<UserInputDisplayNameController>();
            if (displayNameInputController != null)
            {
                displayNameInputController.OpenVFBDisplayNameUI(OnConfirmVFBDisplayName);
            }
            else
            {
                Debug.LogWarning("[TellemexUserLoginMenuController]:[OpenVFBUserNamePanel]: inputController is null");
            }    
            
            userDisplayNamePanelVFB.SetActive(true);
            userLoginMenuView.EnableCreateAccountBtn(false);
            userLoginMenuView.SetLogingLoadingCircleActive(false);
        }
        
        /// <summary>
        /// Passes the confirmed name to the login manager; the outcome comes back through
        /// OnSetVFBDisplayNameFail or OnSetVFBDisplayNameComplete.
        /// </summary>
        private void OnConfirmVFBDisplayName(string sName)
        {
            Debug.Log("[TellemexUserLoginMenuController]:[OnConfirmVFBDisplayName]");
            
            VRMeetingUserLoginManager.instance.SetUserNameForVFB(sName);
        }

        /// <summary>
        /// If the panel was closed, it is reopened first, which also refreshes the cached
        /// controller, so the failure message has a panel to appear in.
        /// </summary>
        public void OnSetVFBDisplayNameFail(string message)
        {
            Debug.Log("[TellemexUserLoginMenuController]:[OnSetVFBDisplayNameFail]");
            
            userLoginMenuView.SetLogingLoadingCircleActive(false);
            if (!userDisplayNamePanelVFB.activeSelf)
            {
                OpenVFBUserNamePanel();
            }
            if (displayNameInputController != null)
            {
                displayNameInputController.OnCreateUserDisplayNameFail(message);
            }
        }
        
        /// <summary>
        /// On success, closes the panel, stops voice and closes the login menu through the login
        /// manager.
        /// </summary>
        public void OnSetVFBDisplayNameComplete()
        {
            Debug.Log("[TellemexUserLoginMenuController]:[OnSetVFBDisplayNameComplete]");
            userLoginMenuView.SetLogingLoadingCircleActive(false);
            
            if (displayNameInputController != null)
            {
                displayNameInputController.OnCreateUserDisplayNameSuccess();
            }
            userDisplayNamePanelVFB.SetActive(false);
            VRMeetingUserLoginManager.instance.StopVoice();
            VRMeetingUserLoginManager.instance.CloseLoginMenu();
        }


        /// <summary>
        /// Prefills the name with the current user's stored name, or empty, and shows its length
        /// against 30. The ID field starts with a grey hint and a "0/15" counter.
        /// OnEnterDisplayIdCallback treats a counter whose first character is '0' as "hint still
        /// showing", so these two assignments must stay in step.
        /// </summary>
        public void OpenUserDisplayNameIdPanel()
        {
            Debug.LogFormat("[VRMeetingUserLoginManager::OpenUserDisplayNameIdPanel]");

            if (!string.IsNullOrEmpty(VRMeetingAddressBookDataManager.instance.Me.Name))
            {
                userDisplayName.text = VRMeetingAddressBookDataManager.instance.Me.Name;
            }
            else
            {
                userDisplayName.text = "";
            }

            numberName.text = userDisplayName.text.Length.ToString() + "/30";
            userDisplayID.text = "Enter 3-15 letters or numbers";
            userDisplayID.color = new Color(0.49019608f, 0.5764706f, 0.6784314f);
            numberID.text = "0/15";
            errorRedLine.SetActive(false);
            errorText.gameObject.SetActive(false);
            userDisplayNameID.SetActive(true);
            userLoginMenuView.EnableCreateAccountBtn(false);
            userLoginMenuView.SetLogingLoadingCircleActive(false);

            // Shows the panel with the ID searchable by default.
            SetDefaultSearchID(true);
        }


        /// <summary>
        /// Keeps the two toggle objects mutually exclusive and records the choice in
        /// isEnableSearchID.
        /// </summary>
        private void SetDefaultSearchID(bool bEnable)
        {
            enableSearchID.SetActive(bEnable);
            disableSearchID.SetActive(!bEnable);
            isEnableSearchID = bEnable;
        }

        public void OnClickEnableSearchID()
        {
            enableSearchID.SetActive(true);
            disableSearchID.SetActive(false);
            isEnableSearchID = true;
        }

        public void OnClickDisableSearchID()
        {
            enableSearchID.SetActive(false);
            disableSearchID.SetActive(true);
            isEnableSearchID = false;
        }

        /// <summary>
        /// Opens the in-room keyboard in plain mode without language or settings buttons and routes
        /// key presses to the display-name handler. It is ignored while a creation request is
        /// pending.
        /// </summary>
        public void OnClickDisplayNameInput()
        {
            if (isCreateUserDisplayName)
                return;

            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            keyboardSpawnerOfDisplayname.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            #pragma warning disable CS0618
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
            #pragma warning restore CS0618
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnEnterDisplayNameCallback);
        }

        /// <summary>
        /// Same as the display-name input, but it also clears any earlier ID error and routes keys
        /// to the ID handler.
        /// </summary>
        public void OnClickDisplayNameIDInput()
        {
            if (isCreateUserDisplayName)
                return;

            errorRedLine.SetActive(false);
            errorText.gameObject.SetActive(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            keyboardSpawnerOfDisplayname.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
            #pragma warning disable CS0618
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
            #pragma warning restore CS0618
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(OnEnterDisplayIdCallback);
        }

        /// <summary>
        /// DELETE removes the last character. OUTPUT or ENTER closes the keyboard and appends the
        /// text unless it is a lone newline. The result is cut to 30 characters: a 28-character
        /// name plus "abcde" gives 33 characters, Remove(30, 3) leaves 30, and the counter reads
        /// "30/30".
        /// </summary>
        private void OnEnterDisplayNameCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            var limitCount = 30;
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                if (userDisplayName.text.Length > 0)
                    userDisplayName.text = userDisplayName.text.Remove(userDisplayName.text.Length - 1, 1);
                numberName.text = userDisplayName.text.Length.ToString() + "/" + limitCount.ToString();
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                keyboardSpawnerOfDisplayname.CloseInRoomKeyboard();
                if (text == "\n")
                {
                    return;
                }
                userDisplayName.text += text;
                if (userDisplayName.text.Length > limitCount)
                {
                    userDisplayName.text = userDisplayName.text.Remove(limitCount,
                        userDisplayName.text.Length - limitCount);
                }
                numberName.text = userDisplayName.text.Length.ToString() + "/" + limitCount.ToString();
            }
        }

        /// <summary>
        /// The first character of the ID counter acts as the hint marker: only "0/15" starts with
        /// '0', because counts 1 to 15 start with 1 through 9. DELETE is a no-op while the hint
        /// shows. Removing the last real character brings back the hint, its grey colour and
        /// "0/15".
        /// </summary>
        private void OnEnterDisplayIdCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            var limitCount = 15;
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                if (numberID.text.Substring(0, 1) != "0" && userDisplayID.text.Length > 0)
                {
                    userDisplayID.text = userDisplayID.text.Remove(userDisplayID.text.Length - 1, 1);
                    numberID.text = userDisplayID.text.Length.ToString() + "/" + limitCount.ToString();
                    if (userDisplayID.text == "")
                    {
                        userDisplayID.text = "Enter 3-15 letters or numbers";
                        userDisplayID.color = new Color(0.49019608f, 0.5764706f, 0.6784314f);
                        numberID.text = "0/" + limitCount.ToString();
                    }
                }
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                keyboardSpawnerOfDisplayname.CloseInRoomKeyboard();
                // Hint state: the typed text replaces the hint instead of being appended. For
                // example, typing "abc" gives "abc" in light grey and "3/15".
                if (numberID.text.Substring(0, 1) == "0")
                {
                    userDisplayID.text = text;
                    if (userDisplayID.text.Length > limitCount)
                    {
                        userDisplayID.text = userDisplayID.text.Remove(limitCount, userDisplayID.text.Length - limitCount);
                    }
                    userDisplayID.color = new Color(0.8392157f, 0.8392157f, 0.8392157f);

                    numberID.text = userDisplayID.text.Length.ToString() + "/" + limitCount.ToString();
                }
                else
                {
                    // Normal state: the text is appended and cut to 15. For example, "abc" plus 14
                    // more characters makes 17, Remove(15, 2) leaves 15, and the counter reads
                    // "15/15".
                    if (text == "\n")
                    {
                        return;
                    }
                    userDisplayID.text += text;
                    if (userDisplayID.text.Length > limitCount)
                    {
                        userDisplayID.text = userDisplayID.text.Remove(limitCount, userDisplayID.text.Length - limitCount);
                    }
                    userDisplayID.color = new Color(0.8392157f, 0.8392157f, 0.8392157f);
                    numberID.text = userDisplayID.text.Length.ToString() + "/" + limitCount.ToString();
                }
            }
        }

        /// <summary>
        /// Does nothing if a request is pending or either text component is empty. Otherwise it
        /// sets the pending flag before calling CreateUser with the logged-in account ID, the name,
        /// the ID and the searchable choice, so repeated presses send only one request.
        /// </summary>
        public void OnClickDisplayNameNext()
        {
            if (isCreateUserDisplayName)
                return;

            if (string.IsNullOrEmpty(userDisplayName.text))
                return;

            if (string.IsNullOrEmpty(userDisplayID.text))
                return;

            isCreateUserDisplayName = true;
            VRMeetingAddressBookDataManager.instance.CreateUser(SocialManager.instance.GetLoggedAccountId(), userDisplayName.text, userDisplayID.text, "", ConfirmUserDisplayNameIdSuccessCallback,
                ConfirmUserDisplayNameIdFailCallback, isEnableSearchID, isCreateUserMyself: true, isSendStateChangeEvent: true);
            userLoginMenuView.SetLogingLoadingCircleActive(true);
        }

        /// <summary>
        /// Clears the pending flag, hides the panel, closes the login menu and asks the app to move
        /// to LoadPersonalResourceState.
        /// </summary>
        private void ConfirmUserDisplayNameIdSuccessCallback()
        {
            isCreateUserDisplayName = false;
            userLoginMenuView.SetLogingLoadingCircleActive(false);
            userDisplayNameID.SetActive(false);
            VRMeetingUserLoginManager.instance.StopVoice();
            VRMeetingUserLoginManager.instance.CloseLoginMenu();
            EventBus.TriggerEvent(new VRMeeting.Events.AppEvents.StateToChangeEvent(VRMeetingStateEnum.LoadPersonalResourceState));
        }

        /// <summary>
        /// Clears the pending flag so the user can edit and retry. The error is chosen by substring
        /// checks on the returned message: one text for length, one for disallowed characters, and
        /// "already taken" for any other message. Each uses a localized string with an English
        /// fallback.
        /// </summary>
        private void ConfirmUserDisplayNameIdFailCallback(int type, string code, string message)
        {
            isCreateUserDisplayName = false;
            userLoginMenuView.SetLogingLoadingCircleActive(false);
            errorRedLine.SetActive(true);
            errorText.gameObject.SetActive(true);
            if (message.Contains("need 3-15 characters"))
            {
                errorText.text = UpdateText("STRING_Viverse_ID_ErrorMessage_NumberLimit", "User ID must be 3-15 characters");
            }
            else if (message.Contains("[0-9a-zA-Z] only"))
            {
                errorText.text = UpdateText("STRING_Viverse_ID_ErrorMessage_SpecialCharacter", "Special characters are not allowed");
            }
            else
            {
                errorText.text = UpdateText("STRING_Viverse_ID_ErrorMessage_Taken", "User ID already taken");
            }
        }

        public void SetDefaultColorToError()
        {
            userLoginMenuView.SetDefaultColorToError();
        }

        public void SetUserNameInputBorderNormal()
        {
            userLoginMenuView.SetUserNameInputBorderNormal();
        }

        /// <summary>
        /// Flips the keep-ID flag in the model and mirrors it in the view.
        /// </summary>
        public void OnKeepTellemexIDCheckboxClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            SetKeepTellemexID(!loginMenuModel.IsKeepTellemexId);
        }

        /// <summary>
        /// The login button is disabled while the legal page is open. ResetMenuState is passed as
        /// the close callback, so the button comes back when the page closes. This page uses the
        /// privacy spawn point; the other legal buttons use LegalMenuSpawnPostion.
        /// </summary>
        public void OnPrivacyBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OnPrivacyBtnClicked]");
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Privacy_Policy, PrivacyMenuSpawnPostion, ResetMenuState);
        }

        public void OnEULABtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OnEULABtnClicked]");
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.EULA, LegalMenuSpawnPostion, ResetMenuState);
        }

        public void OnServiceAgreementTextClick()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OnServiceAgreementBtnClicked]");
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Service_Agreement, LegalMenuSpawnPostion, ResetMenuState);
        }

        public void OnAccountTermsAndConditionsBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OnFabrikamAccountsTermsAndConditionsBtnClicked]");
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.BRARIBEX_Accounts_Terms_and_conditions, LegalMenuSpawnPostion, ResetMenuState);
        }

        public void OnTermsOfUseBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OnTermsOfUseBtnClicked]");
            VRMeetingLegalInfoManager.instance.OpenLegalInfo(VRMeetingLegalInfoManager.LegalInfoType.Terms_of_Use, LegalMenuSpawnPostion, ResetMenuState);
        }

        /// <summary>
        /// Set when the help menu is spawned. Unity's overloaded null check treats a destroyed
        /// object as null, so the guard below stops blocking once that menu is destroyed.
        /// </summary>
        private UploadLogMenuController uploadLogMenuController;

        /// <summary>
        /// At most one help menu at a time: a second click while one exists only logs an error. If
        /// the spawned prefab lacks UploadLogMenuController the field stays null and the next click
        /// spawns another.
        /// </summary>
        public void OnNeedHelpBtnClicked()
        {
            // avoid user clicking too fast
            if (uploadLogMenuController != null)
            {
                Debug.LogError("[TellemexUserLoginMenuController:OnNeedHelpBtnClicked] Previous upload log menu is not closed.");
                return;
            }

            var uploadLogMenuObj = UnityEngine.Object.Instantiate(
                VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.uploadLogMenuPrefab,
                SendLogMenuSpawnPostion);
            uploadLogMenuController = uploadLogMenuObj.GetComponent<UploadLogMenuController>();
            if (uploadLogMenuController != null)
            {
                uploadLogMenuController.TrackCameraRig(false);
            }
        }

        /// <summary>
        /// Counts the user as anonymous when SocialManager is missing or has no logged user.
        /// Anonymous users get the play-space page; others get the general settings page. Both are
        /// spawned at the help-menu spawn point.
        /// </summary>
        public void OnSettingBtnClicked()
        {
            var anonymous = true;
            if (SocialManager.instance != null)
            {
                anonymous = !SocialManager.instance.HasLoggedUser();
            }
            PDSSettingsMenuHelper.OpenSettingsMenu(
                anonymous ? PDSSettingsMenuHelper.SettingsPage.PlaySpaceSetting : PDSSettingsMenuHelper.SettingsPage.Settings,
                LaunchSettingsMenuMethod.Manually,
                PDSGlobalSettingsMenuController.SpawnPosType.FixedPos, 
                SendLogMenuSpawnPostion,anonymous);
        }

        /// <summary>
        /// Wraps the caller's callback so the login button is restored before the callback runs
        /// when the page closes.
        /// </summary>
        public void OpenLegalInfoByUrl(string url, Action calback, Color color)
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            userLoginMenuView.SetLoginButtonActive(false);
            Debug.Log("[TellemexUserLoginMenuController:OpenLegalInfoByUrl] url:" + url);
            VRMeetingLegalInfoManager.instance.OpenLegalInfoByUrl(url, LegalUrlWebpageSpawnPostion, () =>
            {
                ResetMenuState();
                calback?.Invoke();
            }, color);
        }

        /// <summary>
        /// Updates the model first, then shows the stored value in the view.
        /// </summary>
        public void SetKeepTellemexID(bool value)
        {
            loginMenuModel.IsKeepTellemexId = value;
            userLoginMenuView.SetKeepAccount(loginMenuModel.IsKeepTellemexId);
        }

        /// <summary>
        /// Keeps the model and the visible ID text in step; the keyboard routes committed ID text
        /// here.
        /// </summary>
        public void SetTellemexId(string tellemexId)
        {
            loginMenuModel.TellemexId = tellemexId;
            userLoginMenuView.SetTellemexIdInputText(tellemexId);
        }

        /// <summary>
        /// On the device checked here, no external page is opened and only a notice dialog is
        /// shown. Every other device opens the account site in the system browser and shows a
        /// dialog telling the user to finish in the browser.
        /// </summary>
        public void OnCreateNewAccountClicked()
        {
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble)
            {
                Debug.Log("[TellemexUserLoginMenuController]: [OnCreateNewAccountClicked]: Avoid OpenURL");
                CreateConfirmDialogue(NoticeCreateNewAccountDialogueCallback);
            }
            else
            {
                Application.OpenURL("https://account.fabrikam.example/login/saml?request=<SAML_REQUEST>&sigalg=SHA1withRSA&state=<STATE>&signature=<SIGNATURE>");
                CreateConfirmDialogue(CreateNewAccountDailogOpenComplete);
            }
        }

        /// <summary>
        /// Same device split as account creation, but using the support page and the
        /// forgot-password dialog texts.
        /// </summary>
        public void OnForgetPasswordClicked()
        {
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble)
            {
                Debug.Log("[TellemexUserLoginMenuController]: [OnForgetPasswordClicked]: Avoid OpenURL");
                CreateConfirmDialogue(NoticeForgetPasswordDialogueCallback);
            }
            else
            {
                Application.OpenURL("https://account.fabrikam.example/");
                CreateConfirmDialogue(ForgetPasswordDailogOpenComplete);
            }
        }

        /// <summary>
        /// One shared dialog; it is created on first use and set back to null by each confirm
        /// handler after destroying it.
        /// </summary>
        private NewLobbyCommonDailogController commonDailogController;

        /// <summary>
        /// Creates the dialog at the lobby menu pose with scale 5 if none exists, then opens it
        /// with the given callback, which fills in its title, content and button.
        /// </summary>
        private void CreateConfirmDialogue(Action callback)
        {
            if (commonDailogController == null)
            {
                var msgDailogObj = Instantiate(VRMeetingPrefabManager.instance.InitPrefab
                    .DynamicBoardCategory.commonMsgBoard);

                msgDailogObj.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
                msgDailogObj.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
                msgDailogObj.transform.localScale = Vector3.one * 5;
                commonDailogController = msgDailogObj.GetComponent<NewLobbyCommonDailogController>();
            }

            commonDailogController.Open(callback);
        }

        /// <summary>
        /// Fills the device-specific notice; its OK handler destroys the dialog.
        /// </summary>
        private void NoticeCreateNewAccountDialogueCallback()
        {
            commonDailogController.InitCommonDialog(
                "STRING_UserLogin_Button_CreateNewAccount",
                "title",
                "STRING_UserLogin_Content_CreateNewAccount_AIO",
                "Go to account.fabrikam.example to create your Fabrikam account.",
                "STRING_MessageMenu_Btn_OK",
                "OK",
                "", "", OnCreateNewAccountConfirmBtnClicked, null);
        }

        /// <summary>
        /// Fills the notice for the device that cannot open a browser; OK closes and destroys the
        /// dialog.
        /// </summary>
        private void NoticeForgetPasswordDialogueCallback()
        {
            commonDailogController.InitCommonDialog("STRING_UserLogin_Button_ForgetPassword", "Forget password",
                "STRING_UserLogin_Content_ForgetPassword_AIO",
                "Go to the sign-in page at account.fabrikam.example and click “Forgot password” to reset your password.",
                "STRING_MessageMenu_Btn_OK",
                "OK",
                "", "", OnNoticeDialogueConfirmBtnClicked, null);
        }

        /// <summary>
        /// Fills the dialog shown after the support page was opened in the browser.
        /// </summary>
        private void ForgetPasswordDailogOpenComplete()
        {
            commonDailogController.InitCommonDialog("STRING_UserLogin_Button_ForgetPassword", "Forget password",
                "STRING_UserLogin_Content_ForgetPassword",
                "We've open the Fabrikam account support site on your desktop, please take off your headset and finish the process there.",
                "STRING_MessageMenu_Btn_OK",
                "OK",
                "", "", OnForgetPasswordConfirmBtnClicked, null);
        }

        /// <summary>
        /// Close, destroy and null must stay in this order, so the next CreateConfirmDialogue
        /// builds a fresh dialog instead of using a destroyed one.
        /// </summary>
        private void OnNoticeDialogueConfirmBtnClicked()
        {
            commonDailogController.Close();
            Destroy(commonDailogController.gameObject);
            commonDailogController = null;
        }

        /// <summary>
        /// Same teardown as the notice handler, used by the forgot-password dialog.
        /// </summary>
        private void OnForgetPasswordConfirmBtnClicked()
        {
            commonDailogController.Close();
            Destroy(commonDailogController.gameObject);
            commonDailogController = null;
        }

        /// <summary>
        /// Fills the dialog shown after the account-creation page was opened in the browser.
        /// </summary>
        private void CreateNewAccountDailogOpenComplete()
        {
            commonDailogController.InitCommonDialog("STRING_UserLogin_Button_CreateNewAccount", "title",
                "STRING_UserLogin_Content_CreateNewAccount_VR",
                "We’ve open the Fabrikam account site on your desktop, please take off your headset and start the creation there.",
                "STRING_MessageMenu_Btn_OK",
                "OK",
                "", "", OnCreateNewAccountConfirmBtnClicked, null);
        }

        /// <summary>
        /// Same teardown, shared by both account-creation dialogs.
        /// </summary>
        private void OnCreateNewAccountConfirmBtnClicked()
        {
            commonDailogController.Close();
            Destroy(commonDailogController.gameObject);
            commonDailogController = null;
        }


        /// <summary>
        /// Writes the model and the view's password text together; the view decides how the text is
        /// shown.
        /// </summary>
        private void SetPassword(string password)
        {
            loginMenuModel.Password = password;
            userLoginMenuView.SetPasswordInputText(password);
        }

        /// <summary>
        /// Returns the localized text for the key, or the given English default when the lookup
        /// gives null or empty.
        /// </summary>
        private string UpdateText(string key, string defaultText)
        {
            var rep = SmartLocalization.LanguageManager.Instance.GetTextValue(key);
            if (string.IsNullOrEmpty(rep))
                return defaultText;

            return rep;
        }

        /// <summary>
        /// Highlights only the ID or password field. Display-name states leave both highlights
        /// unchanged, and None clears both.
        /// </summary>
        private void UpdateTextFieldFocus()
        {
            switch (focusTextField)
            {
                case FocusTextField.TellemexId:
                    userLoginMenuView.SetTellemexIdTextFieldFocus(true);
                    userLoginMenuView.SetPasswordTextFieldFocus(false);
                    break;
                case FocusTextField.Password:
                    userLoginMenuView.SetTellemexIdTextFieldFocus(false);
                    userLoginMenuView.SetPasswordTextFieldFocus(true);
                    break;
                case FocusTextField.UserDisplayName:
                case FocusTextField.UserDisplayID:
                    break;
                default:
                    userLoginMenuView.SetTellemexIdTextFieldFocus(false);
                    userLoginMenuView.SetPasswordTextFieldFocus(false);
                    break;
            }
        }

        /// <summary>
        /// Gives callers the model that OnConfirmClicked reads.
        /// </summary>
        public TellemexLoginMenuModel GetLoginModel()
        {
            return loginMenuModel;
        }

        /// <summary>
        /// Forwards to the view.
        /// </summary>
        public void DisableLoginWebView()
        {
            userLoginMenuView.DisableLoginWebView();
        }

        /// <summary>
        /// Set by a failed network check or by OnEnable after a failed check, and cleared by the
        /// reset event or by OnEnable after a check that has not failed. While it is true,
        /// ResetMenuState keeps the login button disabled.
        /// </summary>
        private bool IsForceDisable;
    }
}
