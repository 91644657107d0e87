/*
 * Runs the lobby's room-login panel. It gathers a room ID and participant code from an on-screen
 * keyboard, a 2D UI event, a recurring-meeting pick or a QR scan, and keeps them in a
 * LoginMenuModel and the visible input fields. Confirming asks the web service for the room's org
 * meeting type; org-type rooms show an access notification, and the rest go on to JoinFileRoom,
 * while recurring meetings join by token. A successful join of an org-type room opens a portal. An
 * unsuccessful one runs a coroutine that shows an error; the same coroutine, when given successful
 * data, stores the room data, reassigns network app IDs, saves progress and raises completion
 * events. Failures restore the backed-up room data and report through SetErrorMessageText and
 * NewLobbyJoinRoomCompleteEvent.
 */
using System;
using System.Collections;

using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UI.ScannedQrCodeEvents;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;
using VRMeeting.Notification;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.Runtime.TellemexVerification;
using VRMeeting.Session;
using VRMeeting.States.AppStates;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.NewLobby
{
    public class NewLobbyLoginRoomController : NewLobbyBaseController
    {
        /// <summary>
        /// Subscribes the four input sources that can start a join. Each one here has a matching
        /// unsubscribe in OnDisabled, so the pair must stay in step when a listener is added or
        /// removed.
        /// </summary>
        protected override void OnEnabled()
        {
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StartListeningEvent<RoomIdAndHostPartCodeEvent>(OnQrCodeScanComplete);
            EventBus.StartListeningEvent<ViversePortalRequestJoinOtherPersonalOfficeEvent>(OnViversePortalRequestJoinOtherPersonalOfficeEvent);
        }

        /// <summary>
        /// Mirrors OnEnabled exactly, so a disabled panel no longer reacts to confirm,
        /// recurring-meeting, QR-scan or portal events.
        /// </summary>
        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StopListeningEvent<RoomIdAndHostPartCodeEvent>(OnQrCodeScanComplete);
            EventBus.StopListeningEvent<ViversePortalRequestJoinOtherPersonalOfficeEvent>(OnViversePortalRequestJoinOtherPersonalOfficeEvent);
        }

        /// <summary>
        /// Builds a fresh LoginMenuModel before Initial runs. Every later handler reads and writes
        /// loginMenuModel, so they all depend on this event having arrived first.
        /// </summary>
        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent)
        {
            loginMenuModel = new LoginMenuModel();
            Initial();
        }

        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            // For LoginRoomBtn, currentBtnStatus false means the panel is being opened and true
            // means it is being closed. The QR button is routed to OnQrCodeBtnClicked whatever its
            // status.
            switch (theEvent.btnType)
            {
                case NewLobbyLandingBtnType.LoginRoomBtn:
                    if (theEvent.currentBtnStatus == false)
                    {
                        // The opening order matters: the root is activated first, then labels are
                        // localized, the focused text box is highlighted, and the keyboard is
                        // created or shown before UpdateKeyboardStatus loads the focused field's
                        // text into it.
                        loginRoomRoot.SetActive(true);
                        ChangeLanguage();
                        UpdateTextBoxLineFocus();
                        OpenKeyboard();
                        UpdateKeyboardStatus();
                    }
                    else
                    {
                        // Closing hides the keyboard, without destroying it, and clears any old
                        // error before hiding the root, so the next opening starts with no
                        // message.
                        CloseKeyboard();
                        SetErrorMessageText("");
                        loginRoomRoot.SetActive(false);
                    }
                    break;
                case NewLobbyLandingBtnType.QRCodeScanBtn:
                    OnQrCodeBtnClicked();
                    break;
            }
        }
        
        /// <summary>
        /// The keyboard instance is parented under loginRoomRoot and kept between openings, so it
        /// is destroyed only when this component goes away.
        /// </summary>
        void OnDestroy()
        {
            DestroyKeyboard();
        }

        /// <summary>
        /// Resets the panel for a new lobby session: no error text, the official multiplayer server
        /// selected in the model, and RTSP streaming turned off on the debug manager.
        /// </summary>
        private void Initial()
        {
            SetErrorMessageText(string.Empty);
            OnPhotonOfficialServerClicked();
            VRMeetingDebugManager.instance.UseRtspStreaming = false;
        }

        /// <summary>
        /// The 2D UI supplies both values at once, so they are written through SetRoomId and
        /// SetParticipantCode (model plus visible fields) before the shared confirm path validates
        /// them.
        /// </summary>
        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent nowEvent)
        {
            Debug.Log("NewLobbyLoginRoomController::On2DUIConfirmClicked");
            SetRoomId(nowEvent.roomId);
            SetParticipantCode(nowEvent.password);
            OnConfirmClicked();
        }

        /// <summary>
        /// Stores the recurring meeting's id, token and password on the room-to-room manager, then
        /// in the model and fields. Unlike OnConfirmClicked, it neither backs up the model's room
        /// data nor sends telemetry before joining, and it joins by token instead of through
        /// CheckRoomAvailable.
        /// </summary>
        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent nowEvent)
        {
            Debug.Log("NewLobbyLoginRoomController::RecurrentMeetingClickedConfirmEvent");
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.RoomId = nowEvent.id;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = nowEvent.token;
            ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = nowEvent.pwd;
            
            SetRoomId(nowEvent.id);
            SetParticipantCode(nowEvent.pwd);
            
            SetErrorMessageText("");
            // If either the id or the password is null or empty, the join stops here: the fail
            // sound plays, the empty-field message is shown, and a failed
            // NewLobbyJoinRoomCompleteEvent is raised.
            if (IsRoomIdOrPasswordNullOrEmpty())
            {
                Debug.LogError("File room ID or password is null.");
                isJoiningFileRoom = false;
                string message = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField");
                string failedMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
                PlayLoginFailSound();
                SetErrorMessageText(message);
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                return;
            }

            //Save the data to user's PlayerPrefs
            loginMenuModel.SaveRoomData();

            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.RoomLoginBtn, false));
            // The token and password come straight from the event, not from the model.
            JoinRecurrentRoom(nowEvent.token, nowEvent.pwd);
        }

        /// <summary>
        /// On a supported headset the error is cleared and the model opens the camera; the result
        /// arrives later as a RoomIdAndHostPartCodeEvent handled by OnQrCodeScanComplete. On other
        /// devices a failed join event and a localized not-supported message are raised at once.
        /// </summary>
        private void OnQrCodeBtnClicked()
        {
            if (IsSurpportQrCodeScanDevice())
            {
                SetErrorMessageText("");
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                loginMenuModel.OpenCamToScanQrCode();
            }
            else
            {
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnQrCodeBtnClicked)}] Not supported device, device : {VRSystem.instance.CurrentHeadSetDevice.ToString()}");
                string message = LanguageManager.Instance.GetTextValue("STRING_QrCodeTaskErr_NotSupportDevice");
                SetErrorMessageText(message);
            }
        }

        /// <summary>
        /// True only for the nine headset values listed; any other CurrentHeadSetDevice value,
        /// including ones added to the enum later, counts as unsupported.
        /// </summary>
        private bool IsSurpportQrCodeScanDevice()
        {
            return VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Horus ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.VivePro2 ||
                   VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Vive;
        }

        /// <summary>
        /// Handles the QR result in priority order. A scanner error string is shown as is, and a
        /// missing room ID shows the unknown-string message; both end with a failed join event and
        /// the nonselectable sound.
        /// </summary>
        private void OnQrCodeScanComplete(RoomIdAndHostPartCodeEvent inData)
        {
            if (!string.IsNullOrEmpty(inData.error))
            {
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                SetErrorMessageText(inData.error);
                EventBus.TriggerEvent(new NonselectableEvent());
                return;
            }

            if (string.IsNullOrEmpty(inData.roomId))
            {
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                string message = LanguageManager.Instance.GetTextValue("STRING_QrCodeTaskErr_UnknownStr");
                SetErrorMessageText(message);
                EventBus.TriggerEvent(new NonselectableEvent());
                return;
            }

            // The participant code is applied first and the host code second, so when the scan
            // carries both, the host code is what ends up as the password. If both are empty, the
            // password keeps its earlier value and OnConfirmClicked decides whether that is
            // enough.
            SetRoomId(inData.roomId);

            if (!string.IsNullOrEmpty(inData.participantCode))
            {
                SetParticipantCode(inData.participantCode);
            }
            else
            {
                Debug.LogWarning("The password is null or empty");
            }
            
            if (!string.IsNullOrEmpty(inData.hostCode))
            {
                SetParticipantCode(inData.hostCode);
            }
            else
            {
                Debug.LogWarning("The password is null or empty");
            }
            
            OnConfirmClicked();
        }

        /// <summary>
        /// Called only from Initial in this class, so every new lobby session starts on the
        /// official server.
        /// </summary>
        private void OnPhotonOfficialServerClicked()
        {
            loginMenuModel.CurrentMultiplayerServer = MultiplayerServer.OfficialServer;
        }

        private void SetRoomIdInputText(string text)
        {
            roomIdInputText.text = text;
        }

        /// <summary>
        /// Shows one asterisk per character, so "abc" is displayed as "***" while the model keeps
        /// the real value.
        /// </summary>
        private void SetPasswordInputText(string text)
        {
            string hiddenText = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                hiddenText += "*";
            }
            passwordInputText.text = hiddenText;
        }

        /// <summary>
        /// Switches the text object off and on around the text change, then broadcasts the same
        /// text in a LoginMenuErrMsgEvent so other listeners see it too. An empty string is used
        /// throughout to clear the message.
        /// </summary>
        private void SetErrorMessageText(string text)
        {
            errorMessageText.gameObject.SetActive(false);
            errorMessageText.text = text;
            errorMessageText.gameObject.SetActive(true);
             
            EventBus.TriggerEvent(new LoginMenuErrMsgEvent(text));
        }

        /// <summary>
        /// Reloads both labels from LanguageManager each time the panel opens, so a language change
        /// made while the panel was closed is picked up.
        /// </summary>
        private void ChangeLanguage()
        {
            roomIdLabelText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterRoomId");
            passwordLabelText.text = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenu_EnterPassword");
        }

        /// <summary>
        /// Exactly one of the two buttons is forced into the pressed state to mark which field the
        /// keyboard will edit.
        /// </summary>
        private void UpdateTextBoxLineFocus()
        {
            switch (currentFocusTextbox)
            {
                case FocusTextbox.RoomId:
                    SetRoomIdTextBoxFocus();
                    break;
                case FocusTextbox.ParticipantCode:
                    SetPasswordTextBoxFocus();
                    break;
            }
        }

        private void SetRoomIdTextBoxFocus()
        {
            roomIdInteractionBtn.ForceBtnStateToPressed(true);
            passwordInteractionBtn.ForceBtnStateToPressed(false);
        }

        private void SetPasswordTextBoxFocus()
        {
            roomIdInteractionBtn.ForceBtnStateToPressed(false);
            passwordInteractionBtn.ForceBtnStateToPressed(true);
        }
        
        /// <summary>
        /// When a keyboard already exists it is only reactivated and reopened; its key-press
        /// callback stays the one chosen when it was created. In non-VR mode the focused field's
        /// current text is pushed into it.
        /// </summary>
        private void OpenKeyboard()
        {
            if (keyboardMenuController != null)
            {
                keyboardMenuController.gameObject.SetActive(true);
                if (VRSystem.instance.IsNonVRMode)
                {
                    keyboardMenuController.OpenKeyboard(KeyboardLanguageType.VIEWER_CANVAS);
                    keyboardMenuController.SetText(currentFocusTextbox == FocusTextbox.RoomId
                        ? loginMenuModel.RoomId
                        : loginMenuModel.Password);
                }
                else
                {
                    keyboardMenuController.OpenKeyboard(KeyboardLanguageType.ENG);
                }
                return;
            }
            
            // The first call instantiates the keyboard prefab with the spawner's rotation, turns
            // it, and parents it under loginRoomRoot. After parenting, localPosition replaces the
            // world position passed to Instantiate.
            GameObject keyboardInstance = GameObject.Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.KeyboardPrefabsCategory.uiKeyboardV3Prefab, new Vector3(-0.031f, 0.640f, -1.470f), keyboardMenuSpawner.rotation);
            
            keyboardInstance.transform.Rotate(-30f, 180f, 0f, Space.Self);
            keyboardInstance.transform.SetParent(loginRoomRoot.transform);
            keyboardInstance.transform.localPosition = new Vector3(-30f, -1375f, -604f);
            keyboardMenuController = keyboardInstance.GetComponent<MultiLanguageKeyboardController>();
            keyboardMenuController.AddOnCloseBtnClickedCallback(OnCloseKeyboardEvent);
            // Non-VR mode gets per-key callbacks (OnVivewerCanvasEnterKeyPressed), which edit the
            // model after every key. VR mode gets OnEnterKeyPressed, which receives the finished
            // string.
            if (VRSystem.instance.IsNonVRMode)
            {
                keyboardMenuController.OpenKeyboard(KeyboardLanguageType.VIEWER_CANVAS);
                keyboardMenuController.SetKeyPressCallback(OnVivewerCanvasEnterKeyPressed);
                keyboardMenuController.SetText(currentFocusTextbox == FocusTextbox.RoomId
                    ? loginMenuModel.RoomId
                    : loginMenuModel.Password);
            }
            else
            {
                keyboardMenuController.SetKeyPressCallback(OnEnterKeyPressed);
            }
            keyboardMenuController.SetInputDirtyCallback(OnInputDirty);
            keyboardMenuController.SetLobbyKeyboardControlBtn();
            // Auto-clear is turned off so the keyboard keeps its text between openings;
            // UpdateKeyboardStatus then replaces it with the focused field's value.
            keyboardMenuController.EnableAutoClearInput(false);
        }
        
        /// <summary>
        /// Passes the keyboard's dirty flag straight back into SetEnterKeyPressed on the same
        /// keyboard.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            keyboardMenuController.SetEnterKeyPressed(isDirty);
        }

        /// <summary>
        /// Writes the string into whichever field currentFocusTextbox points at, through SetRoomId
        /// or SetParticipantCode, so the model and visible field change together.
        /// </summary>
        private void OnInputStringChanged(string inputString)
        {
            switch (currentFocusTextbox)
            {
                case FocusTextbox.RoomId:
                    SetRoomId(inputString);
                    break;
                case FocusTextbox.ParticipantCode:
                    SetParticipantCode(inputString);
                    break;
            }
        }

        /// <summary>
        /// For OUTPUT the finished string is stored in the focused field. For ENTER the focused
        /// field is set to an empty string. Both close the keyboard; other key types are ignored.
        /// </summary>
        private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                OnInputStringChanged(enterString);
                this.CloseKeyboard();
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                OnInputStringChanged(string.Empty);
                this.CloseKeyboard();
            }
        }
        
        /// <summary>
        /// Rebuilds the focused value one key at a time from the model. For example, room ID "AB"
        /// plus CHAR "C" becomes "ABC", and BACKSPACE then gives "AB" again; BACKSPACE on an empty
        /// value leaves it empty. ENTER only closes the keyboard.
        /// </summary>
        private void OnVivewerCanvasEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                string tempString = currentFocusTextbox == FocusTextbox.RoomId
                    ? loginMenuModel.RoomId
                    : loginMenuModel.Password;
                if (tempString.Length > 0)
                {
                    tempString = tempString.Remove(tempString.Length - 1, 1);
                }
                OnInputStringChanged(tempString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                string tempString = currentFocusTextbox == FocusTextbox.RoomId
                    ? loginMenuModel.RoomId
                    : loginMenuModel.Password;
                tempString +=
                    enterString;
                OnInputStringChanged(tempString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                this.CloseKeyboard();
            }
        }

        /// <summary>
        /// Model and display are always updated together, so the keyboard handlers and the QR and
        /// event paths cannot leave them out of step.
        /// </summary>
        private void SetRoomId(string roomId)
        {
            loginMenuModel.RoomId = roomId;
            SetRoomIdInputText(roomId);
        }

        private void SetParticipantCode(string participantCode)
        {
            loginMenuModel.Password = participantCode;
            SetPasswordInputText(participantCode);
        }
        
        // this is for non vr mode close keyboard btn
        private void OnCloseKeyboardEvent()
        {
            // Registered through AddOnCloseBtnClickedCallback when the keyboard is created; it
            // hides the keyboard and leaves its instance in place.
            CloseKeyboard();
        }
        
        /// <summary>
        /// Configures the keyboard for the focused field: the room ID is shown in plain text and
        /// switched to upper case, while the participant code is private and hidden. Nothing
        /// happens if no keyboard has been created yet.
        /// </summary>
        private void UpdateKeyboardStatus()
        {
            if (keyboardMenuController != null)
            {
                switch (currentFocusTextbox)
                {
                    case FocusTextbox.RoomId:
                        keyboardMenuController.SetPrivate(false);
                        keyboardMenuController.SetText(loginMenuModel.RoomId);
                        keyboardMenuController.SwitchToUpperCase();
                        break;
                    case FocusTextbox.ParticipantCode:
                        keyboardMenuController.SetPrivate(true);
                        keyboardMenuController.SetPrivateTextVisible(false);
                        keyboardMenuController.SetText(loginMenuModel.Password);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks the model, not the input fields; the fields show only asterisks for the password.
        /// </summary>
        private bool IsRoomIdOrPasswordNullOrEmpty()
        {
            return string.IsNullOrEmpty(loginMenuModel.RoomId) || string.IsNullOrEmpty(loginMenuModel.Password);
        }

        private void CloseKeyboard()
        {
            if (keyboardMenuController != null)
            {
                keyboardMenuController.gameObject.SetActive(false);
            }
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
        /// The guard checks the session's current meeting room data, not the token and password
        /// passed in, which go unchecked into JoinFileRoomByTokenRequest. Its success and error
        /// callbacks are the same ones JoinFileRoom uses.
        /// </summary>
        private void JoinRecurrentRoom(string token, string password)
        {
            Debug.Log("Joining recurrent room.");
            isJoiningFileRoom = true;
            
            EnterContentRoomData fileRoomData = new EnterContentRoomData();
            fileRoomData.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            fileRoomData.password = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            // An empty id or authentication code in the session data fails with the empty-field
            // message before any request is sent.
            if (string.IsNullOrEmpty(fileRoomData.roomId) || string.IsNullOrEmpty(fileRoomData.password))
            {
                Debug.LogError("File room ID or password is null.");
                isJoiningFileRoom = false;
                string message = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField");
                string failedMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
                PlayLoginFailSound();
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                SetErrorMessageText(message);
                return;
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            EnterContentRoomByTokenData data = new EnterContentRoomByTokenData();
            data.roomToken = token;
            data.password = password;
            helper.JoinFileRoomByTokenRequest(data, OnJoinOrCreateFileRoomComplete, OnJoinOrCreateFileRoomError);
        }

        // Call retrieveOrgMeetingTypeByRoomId first, and then try to use joinFileRoom request to join the meeting
        private void CheckRoomAvailable()
        {
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(CheckRoomAvailable)}][Enter]");
            PlayBtnClickedSound();
            RetrieveOrgMeetingTypeByRoomIdInputData data = new RetrieveOrgMeetingTypeByRoomIdInputData();
            // The room ID is read from SessionData.CurrentMeetingRoomData, not from
            // loginMenuModel.
            data.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            VrMeetingWebServiceHelperForCustomScene helper = new VrMeetingWebServiceHelperForCustomScene();
            helper.RetrieveOrgMeetingTypeByRoomIdRequest(data, OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete, OnRetrieveOrgMeetingTypeByCurrentRoomIdFailed);
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(CheckRoomAvailable)}][Leave]");
        }

        /// <summary>
        /// Only a parsed result whose orgMeetingType equals the container, persistent or dynamic
        /// constant blocks the join with an access notification. A parse exception or a null parse
        /// result still goes on to JoinFileRoom, and so does a failed lookup.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete(string inStr)
        {
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}][Enter]");
            OrgMeetingAndTypeModel orgMeetingAndTypeData = null;
            try
            {
                orgMeetingAndTypeData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}][Leave] e : {ex.Message}, raw :  {inStr}");
                JoinFileRoom();
                return;
            }

            if (null != orgMeetingAndTypeData)
            {
                // Comparison is against the three constants held by the business manager instance,
                // so any other type value, including an empty one, counts as joinable here.
                if (orgMeetingAndTypeData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER ||
                    orgMeetingAndTypeData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT ||
                    orgMeetingAndTypeData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                {
                    Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}] The meeting room is a org meeting, block user to join");
                    VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
                }
                else
                {
                    Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}] The meeting room is NOT a org meeting, try to join room");
                    JoinFileRoom();
                }
            }
            else
            {
                Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}] Unable to parse the string, raw data : {inStr}");
                JoinFileRoom();
            }
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdComplete)}][Leave]");
        }

        /// <summary>
        /// A failed lookup does not block the user; it falls back to joining directly.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeByCurrentRoomIdFailed(string inErr)
        {
            Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnRetrieveOrgMeetingTypeByCurrentRoomIdFailed)}] inErr : {inErr}");
            JoinFileRoom();
        }
        
        /// <summary>
        /// Records the press time used by the delayed login sounds and raises ConfirmationEvent for
        /// the click sound.
        /// </summary>
        private void PlayBtnClickedSound()
        {
            timeAtPressedLoginBtn = Time.time;
            EventBus.TriggerEvent(new ConfirmationEvent());
        }

        /// <summary>
        /// Same guard as JoinRecurrentRoom: the session's room ID and authentication code must both
        /// be non-empty before JoinFileRoomRequest is sent.
        /// </summary>
        private void JoinFileRoom()
        {
            Debug.Log("Joining file room.");
            isJoiningFileRoom = true;
            
            EnterContentRoomData fileRoomData = new EnterContentRoomData();
            fileRoomData.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            fileRoomData.password = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            if (string.IsNullOrEmpty(fileRoomData.roomId) || string.IsNullOrEmpty(fileRoomData.password))
            {
                Debug.LogError("File room ID or password is null.");
                isJoiningFileRoom = false;
                string message = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField");
                string failedMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
                PlayLoginFailSound();
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                SetErrorMessageText(message);
                return;
            }
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            helper.JoinFileRoomRequest(fileRoomData, OnJoinOrCreateFileRoomComplete, OnJoinOrCreateFileRoomError);
        }

        /// <summary>
        /// Rooms are told apart by the token returned by the server. A successful join of a
        /// dynamic, persistent or container org meeting records room-to-room data and opens a
        /// portal; a successful join of any other kind is turned into an InvalidMeetingRoomId
        /// error. An unsuccessful result goes to the coroutine, which shows the server's error.
        /// </summary>
        private void OnJoinOrCreateFileRoomComplete(FileRoomData fileRoomData)
        {
            if (fileRoomData.success)
            {
                Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnJoinOrCreateFileRoomComplete)}] Success, try to open viverse portal");
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(fileRoomData.token) ||
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(fileRoomData.token) ||
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(fileRoomData.token))
                {
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = true;
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Token = fileRoomData.token;
                    // The password stored for room-to-room travel is the one in loginMenuModel,
                    // which the confirm paths filled in before the request.
                    ManagerComponent<VRMeetingRoomToRoomManager>.Instance.Password = loginMenuModel.Password;
                    if (null != portalHelper)
                    {
                        // The portal model is built mostly from empty strings and zero vectors;
                        // only the token, password and, after construction, sceneKey from
                        // customScene carry values.
                        ViverseSuperAppPortalModel viverseSuperAppPortalModel =
                            new ViverseSuperAppPortalModel("", fileRoomData.token, loginMenuModel.Password, "",
                                Vector3.zero, Vector3.zero, "", "", "", "", "", "", null, "", "");
                        viverseSuperAppPortalModel.sceneKey = fileRoomData.customScene;
                        portalHelper.SetupData(viverseSuperAppPortalModel);
                        portalHelper.OnUiBtnClick();
                        
                        // 直接關閉forBusiness所有資訊: 近期會議列表、日曆、備忘錄
                        EventBus.TriggerEvent(new ShowOrHideAgendaEvent(false));
                    }
                    else
                    {
                        // Without a portalHelper the join stops after logging: no portal opens and
                        // no completion event is raised.
                        Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnJoinOrCreateFileRoomComplete)}] No portalHelper, please assign it to open a portal");
                    }
                }
                else
                {
                    Debug.LogWarning($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnJoinOrCreateFileRoomComplete)}] : only support to go VFB room");
                    OnJoinOrCreateFileRoomError("InvalidMeetingRoomId");
                }
            }
            else
            {
                Debug.LogError($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnJoinOrCreateFileRoomComplete)}] Join room by id and pwd failed, try go old way");
                StartCoroutine(OnJoinOrCreateFileRoomCompleteCoroutine(fileRoomData));
            }
        }
        
        /// <summary>
        /// When started from OnJoinOrCreateFileRoomComplete, this coroutine always receives an
        /// unsuccessful result. Its success branch runs when the portal event passes successful
        /// room data through OnViversePortalRequestJoinOtherPersonalOfficeEvent.
        /// </summary>
        private IEnumerator OnJoinOrCreateFileRoomCompleteCoroutine(FileRoomData fileRoomData)
        {
            if (fileRoomData != null)
            {
                Debug.Log(
                    $"[{nameof(VRMeetingWaitLoginState)}::{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] room: {fileRoomData.roomId}, user limit: {fileRoomData.maxNumberCanJoin}");
            }
            else
            {
                Debug.LogError($"[{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] fileRoomData is null");
                yield break;
            }
            
            // A missing SessionData fails the join without restoring the backed-up room data, and
            // isJoiningFileRoom stays as it was.
            if (null == VRMeetingDataManager.instance.SessionData)
            {
                Debug.LogError($"[{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] SessionData is null");
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                yield break;
            }
            isJoiningFileRoom = false;
            if (fileRoomData != null)
            {
                if (fileRoomData.success)
                {
                    // On success the backup is no longer needed, the room data becomes the
                    // session's file room data, and the web server URL is switched to the returned
                    // areaAddress. An empty areaAddress resets the URL to its default.
                    loginMenuModel.ClearBackupMeetingRoomData();
                    VRMeetingDataManager.instance.SessionData.SetFileRoomData(fileRoomData);
                    if (String.IsNullOrEmpty(fileRoomData.areaAddress))
                    {
                        ManagerComponent<WebRequestManager>.Instance.ResetServerUrl();
                        Debug.LogWarning("Server returned empty URL, use the default \"join room\" URL instead");
                    }
                    else
                    {
                        ManagerComponent<WebRequestManager>.Instance.ServerUrl = fileRoomData.areaAddress;
                    }
                    VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = fileRoomData.isHost;
                    yield return null;
                }
                else
                {
                    string errorMessageText = "";
                    // The server error is mapped to a localization key. If that key yields no
                    // text, the generic incorrect-info message is shown instead.
                    string errorKey = ManagerComponent<WebRequestManager>.Instance.GetErrorMsgL10nKey(fileRoomData.error);
                    errorMessageText = LanguageManager.Instance.GetTextValue(errorKey);
                    PlayLoginFailSound();
                    Debug.Log(
                        $"[Leave][{nameof(OnJoinOrCreateFileRoomComplete)}] join room success is false, time : {Time.realtimeSinceStartup}");
                    // Restores the room data saved by BackupMeetingRoomData in OnConfirmClicked
                    // before telling listeners the join failed.
                    loginMenuModel.RestoreMeetingRoomData();
                    EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                    if (string.IsNullOrEmpty(errorMessageText))
                    {
                        errorMessageText = LanguageManager.Instance.GetTextValue($"STRING_FTUE_LoginMenuErr_IncorrectInfo");
                    }
                    SetErrorMessageText(errorMessageText);

                    yield break;
                }
            }
            else
            {
                Debug.LogError($"Joining file room successfully but the file room data does not exist.");
                PlayLoginFailSound();
                Debug.Log(
                    $"[Leave][{nameof(OnJoinOrCreateFileRoomComplete)}] join room return data is null, time : {Time.realtimeSinceStartup}");
                SetErrorMessageText("Joining file room successfully but the file room data does not exist.");
                loginMenuModel.RestoreMeetingRoomData();
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                yield break;
            }
            
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] IsChinaSku: {Version.IsChinaSku}");
            // Both network app IDs are stored encoded and are decoded with the current file room
            // data's DecryptString. When Version.IsChinaSku is true, the encoded values come from
            // the multiplayer manager fields; otherwise they come from the license data's photon
            // section. This step must follow SetFileRoomData, because it reads
            // CurrentFileRoomData.
            if (Version.IsChinaSku)
            {
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippakrowtenanihc));
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippaeciovanihc));
            }
            else
            {
                photonAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                photonVoiceAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonAppId));
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonVoiceAppId));
            }

            PlayLoginSuccessSound();
            yield return null;
            
            // Server-side progress cannot be saved without PersonalSavedData, so the join is
            // reported as failed even though the room itself was joined.
            if (null == VRMeetingDataManager.instance.PersonalSavedData)
            {
                Debug.LogError($"[{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] PersonalSavedData is null, the data from server might be incorrect");
                SetErrorMessageText($"[{nameof(OnJoinOrCreateFileRoomCompleteCoroutine)}] PersonalSavedData is null, the data from server might be incorrect");
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                yield break;
            }

            // Marks the lobby login page as done in the user's saved progress and sends it to the
            // server.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            
            // The area speed check starts its requests but does not wait for them; completion
            // events follow after a 0.01-second wait whatever their outcome.
            if (fileRoomData.areaList != null)
            {
                Debug.Log("[OnJoinOrCreateFileRoomComplete] The \"areaList\" data is not empty, try to check the speed");
                CheckAreaSpeed(fileRoomData.areaList);
            }
            
            yield return new WaitForSeconds(0.01f);
            EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(true, fileRoomData.roomId));
            // NewLobbySendingRoomInfoEvent carries the room ID, the description and a rounded time
            // range such as "10:00  -  11:00".
            EventBus.TriggerEvent(new NewLobbySendingRoomInfoEvent(fileRoomData.roomId, fileRoomData.description, GetIntervalTime(fileRoomData.startTime, fileRoomData.endTime)));
        }

        /// <summary>
        /// Shared failure path for request errors, and for successful joins of rooms that are not
        /// org meetings. The raw error is mapped by ErrorMessageUtils before display, and the
        /// backed-up room data is restored so the model goes back to its state before confirming.
        /// </summary>
        private void OnJoinOrCreateFileRoomError(string errorMessage)
        {
            isJoiningFileRoom = false;
            string errorMessageText = ErrorMessageUtils.GetMappingJoinFileRoomErrorMsg(errorMessage);
            string failedMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
            PlayLoginFailSound();
            SetErrorMessageText(errorMessageText);
            EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
            Debug.LogError("Joining file room failed: " + errorMessage);
            loginMenuModel.RestoreMeetingRoomData();
        }

        /// <summary>
        /// Both ends are rounded to the nearest 15 minutes in local time and formatted as 24-hour
        /// HH:mm. For example, a start at 10:07 and an end at 10:53 give "10:00  -  11:00".
        /// </summary>
        private string GetIntervalTime(long startTime, long endTime)
        {
            return RoundToNearest(startTime, TimeSpan.FromMinutes(15)).ToString("HH:mm") + "  -  " +
                   RoundToNearest(endTime, TimeSpan.FromMinutes(15)).ToString("HH:mm");
        }

        /// <summary>
        /// Treats epochTime as Unix seconds, converts it to local time, and rounds on the tick
        /// count. For example, at 10:08 the remainder is 8 minutes; 8 is more than 7.5, so the full
        /// 15 minutes are added and the result is 10:15. At 10:07, or at exactly 10:07:30, the
        /// remainder is not more than half, so the result is 10:00.
        /// </summary>
        private DateTime RoundToNearest(long epochTime, TimeSpan d)
        {
            DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            epochDateTime = epochDateTime.AddSeconds(epochTime);
            DateTime localDateTime = epochDateTime.ToLocalTime();
            
            var mod = localDateTime.Ticks % d.Ticks;
            var delta = mod > d.Ticks / 2 ? d.Ticks : 0;

            return new DateTime(localDateTime.Ticks + delta - mod, DateTimeKind.Local);
        }

        /// <summary>
        /// The delay is 0.8 seconds minus the time elapsed since the login button was pressed. A
        /// press at 10.0 s followed by a failure at 10.3 s waits 0.5 s, so the sound lands about
        /// 0.8 s after the press.
        /// </summary>
        private void PlayLoginFailSound()
        {
            StartCoroutine(WaitToPlaySound(() =>
            {
                EventBus.TriggerEvent(new NonselectableEvent());
            }, SoundDelayBetweenBtnPressedAndLogin - Time.time + timeAtPressedLoginBtn));
        }

        /// <summary>
        /// Uses the same delay rule as PlayLoginFailSound, but raises PlayCompletionSoundEvent.
        /// </summary>
        private void PlayLoginSuccessSound()
        {
            StartCoroutine(WaitToPlaySound(() =>
            {
                EventBus.TriggerEvent(new PlayCompletionSoundEvent());
            }, SoundDelayBetweenBtnPressedAndLogin - Time.time + timeAtPressedLoginBtn));
        }

        /// <summary>
        /// Waits the given number of seconds and then invokes the callback; it is shared by both
        /// login sounds.
        /// </summary>
        private IEnumerator WaitToPlaySound(Action playSoundFunc, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            playSoundFunc.Invoke();
        }

        /// <summary>
        /// If IPData has a country code, no requests are sent: a single fixed area key, chosen by
        /// Version.IsChinaSku, is recorded with speed 0. Otherwise one CheckSpeedRequest is sent
        /// for each entry in the area list, and each reply goes to OnCheckSpeedComplete.
        /// </summary>
        private void CheckAreaSpeed(AreaVsAddressData[] inAreaData)
        {
            Debug.Log("[VRMeetingWaitLoginState][CheckAreaSpeed][Enter]");

            if (null != VRMeetingDataManager.instance.IPData && !string.IsNullOrEmpty(VRMeetingDataManager.instance.IPData.CountryCode))
            {
                Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(CheckAreaSpeed)}] CountryCode : {VRMeetingDataManager.instance.IPData.CountryCode}");
                var tmpWebworld = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
                if (null != tmpWebworld)
                {
                    if (Version.IsChinaSku)
                    {
                        tmpWebworld.AddSpeedData("cn01", 0);
                    }
                    else
                    {
                        tmpWebworld.AddSpeedData("us01", 0);
                    }
                }
                else
                {
                    Debug.LogError($"[{nameof(VRMeetingWaitLoginState)}][{nameof(CheckAreaSpeed)}] Unable to find VRMeetingWebRequestManager");
                }
            }
            else
            {
                Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(CheckAreaSpeed)}] No ipdata or countryCode, check speed by sending web request");
                for (int i = 0; i < inAreaData.Length; i++)
                {
                    Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(CheckAreaSpeed)}] check area : {inAreaData[i].area}  address : {inAreaData[i].address}");
                    VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

                    CheckSpeedInputData data = new CheckSpeedInputData();
                    data.areaKey = inAreaData[i].area;
                    data.version = Version.GetFullVersion();
                    helper.CheckSpeedRequest(inAreaData[i].address, data,
                        OnCheckSpeedComplete,
                        OnCheckSpeedErrorComplete);
                }
            }

            Debug.Log("[VRMeetingWaitLoginState][CheckAreaSpeed][Leave]");
        }

        /// <summary>
        /// Expects a reply split by '|' into a response time and an area key wrapped in one
        /// character on each side. For example, "0.35|(us01)" records speed 0.35 for "us01". The
        /// second field needs at least two characters for the Substring call, and a time that does
        /// not parse is only logged.
        /// </summary>
        private void OnCheckSpeedComplete(string inData)
        {
            Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(OnCheckSpeedComplete)}][Enter] string : {inData}");
            if (!string.IsNullOrEmpty(inData))
            {
                string[] returnSplitData = inData.Split('|');
                if (null != returnSplitData && returnSplitData.Length >= 2)
                {
                    float responseSecond = 100f;
                    string responseSecondString = returnSplitData[0];
                    string tmpIndex = returnSplitData[1].Substring(1, returnSplitData[1].Length - 2);

                    if (float.TryParse(responseSecondString, out responseSecond))
                    {
                        var tmpWebworld = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
                        if (null != tmpWebworld)
                        {
                            tmpWebworld.AddSpeedData(tmpIndex, responseSecond);
                        }
                    }
                    else
                    {
                        Debug.LogError($"[{nameof(VRMeetingWaitLoginState)}][{nameof(OnCheckSpeedComplete)}] Return string is invalid, response time string : {responseSecondString}");
                    }
                }
                else
                {
                    Debug.LogError($"[{nameof(VRMeetingWaitLoginState)}][{nameof(OnCheckSpeedComplete)}] Return string is invalid");
                }
            }

            Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(OnCheckSpeedComplete)}][Leave]");
        }

        /// <summary>
        /// Speed-check errors are only logged, so an area that fails simply gets no speed entry.
        /// </summary>
        private void OnCheckSpeedErrorComplete(string inData)
        {
            Debug.Log($"[{nameof(VRMeetingWaitLoginState)}][{nameof(OnCheckSpeedErrorComplete)}]");
        }

        private IEnumerator GoToNextStateBy2DUILoginSuccessCoroutine()
        {
            Debug.Log($"[{nameof(NewLobbyLoginRoomController)}][{nameof(GoToNextStateBy2DUILoginSuccessCoroutine)}] IsChinaSku: {Version.IsChinaSku}");
            if (Version.IsChinaSku)
            {
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippakrowtenanihc));
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippaeciovanihc));
            }
            else
            {
                photonAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                photonVoiceAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonAppId));
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonVoiceAppId));
            }

            PlayLoginSuccessSound();
            yield return null;
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.areaList != null)
            {
                Debug.Log("[OnJoinOrCreateFileRoomComplete] The \"areaList\" data is not empty, try to check the speed");
                CheckAreaSpeed(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.areaList);
            }
            
            yield return new WaitForSeconds(0.01f);
            EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(true, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId));
            EventBus.TriggerEvent(new NewLobbySendingRoomInfoEvent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.description, GetIntervalTime(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.startTime, VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.endTime)));
        }

        /// <summary>
        /// Main confirm path. It validates the model, backs up its room data so failure paths can
        /// restore it, saves the room data, raises the RoomLoginBtn event and keyboard-input
        /// telemetry, and then starts the org-type lookup. The actual join happens later in the
        /// server callbacks.
        /// </summary>
        public void OnConfirmClicked()
        {
            SetErrorMessageText("");
            if (IsRoomIdOrPasswordNullOrEmpty())
            {
                Debug.LogError("File room ID or password is null.");
                isJoiningFileRoom = false;
                string message = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField");
                string failedMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
                PlayLoginFailSound();
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
                SetErrorMessageText(message);
                return;
            }

            loginMenuModel.BackupMeetingRoomData();

            //Save the data to user's PlayerPrefs
            loginMenuModel.SaveRoomData();

            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.RoomLoginBtn, false));
            EventBus.TriggerEvent(new NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Keyboard, RoomCategory.General));
            //CheckRoomAvailable will try to join the room after server response
            CheckRoomAvailable();
        }

        /// <summary>
        /// Moves focus to the room ID field. The keyboard is opened before UpdateKeyboardStatus so
        /// that a keyboard created on this call is configured too.
        /// </summary>
        public void OnRoomIdTextboxClicked()
        {
            SetErrorMessageText("");
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            currentFocusTextbox = FocusTextbox.RoomId;
            UpdateTextBoxLineFocus();
            OpenKeyboard();
            UpdateKeyboardStatus();
        }

        /// <summary>
        /// Same sequence as OnRoomIdTextboxClicked, but the participant-code focus makes the
        /// keyboard private and hidden.
        /// </summary>
        public void OnPasswordTextboxClicked()
        {
            SetErrorMessageText("");
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            currentFocusTextbox = FocusTextbox.ParticipantCode;
            UpdateTextBoxLineFocus();
            OpenKeyboard();
            UpdateKeyboardStatus();
        }

        /// <summary>
        /// Sends LoginRoomBtn with true as the current status, which OnNewlobbyBtnClicked treats as
        /// the closing branch.
        /// </summary>
        public void OnCloseBtnClicked()
        {
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.LoginRoomBtn, true));
        }

        /// <summary>
        /// RoomId is the first member and therefore the default, so the room ID field has focus
        /// until the user picks the password field.
        /// </summary>
        private enum FocusTextbox
        {
            RoomId,
            ParticipantCode
        }

        private static readonly int MaxUserNameLength = 20;
        private static readonly int MaxRoomIdLength = 10;
        private static readonly int MaxRoomPasswordLength = 10;
        
        /// <summary>
        /// Created in OnNewlobbyInitialUI; it holds the room ID, password, server choice and backup
        /// copy that the join paths read and restore.
        /// </summary>
        private LoginMenuModel loginMenuModel;

        [SerializeField] private GameObject loginRoomRoot;
        [SerializeField] private TMP_InputField roomIdInputText;
        [SerializeField] private TMP_InputField passwordInputText;
        [SerializeField] private TextMeshProUGUI errorMessageText;
        [SerializeField] private TextMeshProUGUI roomIdLabelText;
        [SerializeField] private TextMeshProUGUI passwordLabelText;
        [SerializeField] private InteractButton roomIdInteractionBtn;
        [SerializeField] private InteractButton passwordInteractionBtn;

        /// <summary>
        /// Decides which field keyboard input, focus highlighting and keyboard privacy apply to.
        /// </summary>
        private FocusTextbox currentFocusTextbox;
        /// <summary>
        /// Only its rotation is used, as the starting rotation of the instantiated keyboard.
        /// </summary>
        [SerializeField] private Transform keyboardMenuSpawner;
        /// <summary>
        /// Null until the panel first opens a keyboard. It is then reused across openings and set
        /// back to null only by DestroyKeyboard.
        /// </summary>
        private MultiLanguageKeyboardController keyboardMenuController;
        
        /// <summary>
        /// Time.time at the last CheckRoomAvailable; it stays 0 until then, so a sound delay
        /// computed before any press is 0.8 minus the time since startup.
        /// </summary>
        private float timeAtPressedLoginBtn;
        private readonly float SoundDelayBetweenBtnPressedAndLogin = 0.8f;

        /// <summary>
        /// Needed to open the portal for org-type rooms. When it is null, that path only logs an
        /// error.
        /// </summary>
        [SerializeField] private ViverseOpenSuperAppPortalUiHelper portalHelper;
        
        /// <summary>
        /// Set to true when a join request starts; cleared by the guard failures, the error
        /// callback and the result coroutine.
        /// </summary>
        private bool isJoiningFileRoom;

        /// <summary>
        /// Skips the web request and feeds the event's room data straight into the result
        /// coroutine, which applies it as if a join had just returned.
        /// </summary>
        private void OnViversePortalRequestJoinOtherPersonalOfficeEvent(ViversePortalRequestJoinOtherPersonalOfficeEvent inEvent)
        {
            StartCoroutine(OnJoinOrCreateFileRoomCompleteCoroutine(inEvent.fileRoomData));
        }

        /// <summary>
        /// Hold the encoded photon app IDs read from the license data just before they are decoded
        /// and reassigned; they are used only when Version.IsChinaSku is false.
        /// </summary>
        string photonAppId = "";
        string photonVoiceAppId = "";
    }
}
