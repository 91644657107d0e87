/*
 * Collects a session ID and session code for a portal, checks them with a web service and, on
 * success, hands the room to a loading screen. Keyboard callbacks edit the private sessionID and
 * sessionCode strings through AddText, SetText and DeleteText. Those helpers also refresh the
 * visible fields, showing the code as asterisks while hideSessionCode is set. OnJoinButtonClicked
 * sends both values; OnCheckJoinSessionComplete parses the reply, checks its required fields, the
 * portal token and the session's time window, then fires the transit event. OnEnable clears all
 * state, so SetTargetRoomToken must be called after the dialog is enabled.
 */
using SmartLocalization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using CommonComponent;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroPortalRoomInfoJoinInputDialog : MonoBehaviour
    {
        [SerializeField] private AltatroPortalRoomInfoLoadingScreen portalRoomInfoLoadingScreen;
        [SerializeField] private Transform keyboardSpawnTransform;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI sessionIdLabelText;
        [SerializeField] private TextMeshProUGUI sessionIdTextFieldText;
        [SerializeField] private TextMeshProUGUI sessionCodeLabelText;
        [SerializeField] private TextMeshProUGUI sessionCodeTextFieldText;
        [SerializeField] private GameObject showPasswordToggleObj;
        [SerializeField] private GameObject hidePasswordToggleObj;
        [SerializeField] private TextMeshProUGUI cancelButtonText;
        [SerializeField] private TextMeshProUGUI joinButtonText;
        [SerializeField] private TextMeshProUGUI errorMsgText;

        /// <summary>
        /// Token of the portal this dialog belongs to. A reply that passes the basic check is
        /// accepted only when its dynamicRoomToken equals this value, so the empty value set in
        /// OnEnable rejects every such reply.
        /// </summary>
        private string targetRoomToken;
        /// <summary>
        /// Entered ID and code kept apart from the TextMeshPro fields, which only display them (the
        /// code possibly as asterisks); these strings, not the field texts, are sent to the server.
        /// </summary>
        private string sessionID;
        private string sessionCode;
        /// <summary>
        /// When true, the code field shows one asterisk per character; it is reset to true each
        /// time the dialog is enabled.
        /// </summary>
        private bool hideSessionCode;

        /// <summary>
        /// Resets all input and hides any earlier error each time the dialog is shown, then
        /// localizes the labels and subscribes; OnDisable removes the same handler, so repeated
        /// show and hide does not stack subscriptions.
        /// </summary>
        private void OnEnable()
        {
            targetRoomToken = String.Empty;
            hideSessionCode = true;
            sessionID = String.Empty;
            sessionCode = String.Empty;
            errorMsgText.gameObject.SetActive(false);

            ChangeLanguage();

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        /// <summary>
        /// Only language changes re-localize; other settings events are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        public void SetTargetRoomToken(string roomToken)
        {
            targetRoomToken = roomToken;
        }


        /// <summary>
        /// Also writes the placeholder labels into both value fields and restores the default
        /// incorrect-input error text, which the failure and null-data paths show without setting
        /// any text of their own.
        /// </summary>
        private void ChangeLanguage()
        {
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            sessionIdLabelText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterId");
            sessionIdTextFieldText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_SessionId");
            sessionCodeLabelText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterCode");
            sessionCodeTextFieldText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_SessionCode");
            cancelButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_CancelButton");
            joinButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_JoinButton");
            errorMsgText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
        }


        /// <summary>
        /// Non-VR mode uses the viewer callback, which gets one key at a time; VR mode uses the
        /// callback that gets the keyboard's whole text on OUTPUT or ENTER. The current ID is
        /// passed so the keyboard opens with it.
        /// </summary>
        public void OnSessionIdInputFieldClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnSessionIdInputFieldClicked]");
            // create lobby room keyboard
            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionIDCallback, sessionID);
                return;
            }
            OpenKeyboard(OnEnterSessionIDCallback, sessionID);
        }

        /// <summary>
        /// Same branching as the ID field, routed to the code callbacks with the current code as
        /// starting text.
        /// </summary>
        public void OnSessionCodeInputFieldClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnSessionCodeInputFieldClicked]");
            // create lobby room keyboard
            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionCodeCallback, sessionCode);
                return;
            }
            OpenKeyboard(OnEnterSessionCodeCallback, sessionCode);
        }

        /// <summary>
        /// Masks the display only: a code of "abc" shows as "***" while sessionCode keeps "abc".
        /// </summary>
        public void OnHideCodeButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnHideCodeButtonClicked]");
            hideSessionCode = true;
            string str = "";
            for (int i = 0; i < sessionCode.Length; i++)
            {
                str += "*";
            }
            sessionCodeTextFieldText.text = str;
        }

        /// <summary>
        /// Shows the plain code; later edits stay unmasked until the hide button is pressed.
        /// </summary>
        public void OnShowCodeButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnShowCodeButtonClicked]");
            hideSessionCode = false;
            sessionCodeTextFieldText.text = sessionCode;
        }

        /// <summary>
        /// Both values must be non-empty, otherwise the click is ignored without any error shown.
        /// The reply arrives later in OnCheckJoinSessionComplete or OnCheckJoinSessionFailed.
        /// </summary>
        public void OnJoinButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnJoinButtonClicked]");
            if (string.IsNullOrEmpty(sessionID) || string.IsNullOrEmpty(sessionCode))
            {
                Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnJoinButtonClicked] Session ID or code is null or empty, ignore.");
                return;
            }
            var inputModel = new ValidateSessionIdAndCodeInputModel();
            inputModel.sessionId = sessionID;
            inputModel.sessionCode = sessionCode;
            var webserviceHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            webserviceHelper.ValidateSessionIdAndCodeRequest(inputModel, OnCheckJoinSessionComplete, OnCheckJoinSessionFailed);

        }

        /// <summary>
        /// Shows the error label with whatever text it last held, by default the incorrect-input
        /// message set by ChangeLanguage.
        /// </summary>
        private void OnCheckJoinSessionFailed(string inStr)
        {
            Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionFailed] Failed message: " + inStr);
            errorMsgText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: an "invalid" marker in the
        /// reply, unparsable data, a missing room ID, token, host code or scene, a token different
        /// from targetRoomToken, then the time window. Only a reply passing every check starts the
        /// transit.
        /// </summary>
        private void OnCheckJoinSessionComplete(string inStr)
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Message received.");
            // Plain substring test on the raw reply, done before any JSON parsing.
            if (inStr.Contains("invalid"))
            {
                Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Invalid.");
                errorMsgText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }

            // JsonUtility fills DynamicSessionData fields by name; keys missing from the reply
            // leave their fields at default values.
            var joinSessionDataCollection = JsonUtility.FromJson<DynamicSessionData>(inStr);
            if (joinSessionDataCollection == null)
            {
                Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Data is null.");
                errorMsgText.gameObject.SetActive(true);
                return;
            }

            //  basic check
            if ( string.IsNullOrEmpty(joinSessionDataCollection.dynamicRoomId) ||
                string.IsNullOrEmpty(joinSessionDataCollection.dynamicRoomToken) ||
                string.IsNullOrEmpty(joinSessionDataCollection.dynamicRoomHostCode) ||
                string.IsNullOrEmpty(joinSessionDataCollection.customScene) )
            {

                Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Error data.");
                errorMsgText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);

                return;
            }

            // Rejects a valid session that belongs to a different portal.
            if (joinSessionDataCollection.dynamicRoomToken != targetRoomToken)
            {
                Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Input room token does not match to the portal.");
                errorMsgText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }

            // With start 1000 and end 2000, a current stamp of 2500 shows the expired error, 500
            // closes the dialog with a not-started notice, and 1500 goes on. Stamps equal to the
            // start or end pass both tests.
            if (TimeUtility.GetCurTimeStamp() > joinSessionDataCollection.sessionEndTime)
            {
                Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Session expired, cur time : " + TimeUtility.GetCurTimeStamp() + ", session start time : " + joinSessionDataCollection.sessionStartTime + ", session end time : " + joinSessionDataCollection.sessionEndTime);
                errorMsgText.text = LanguageManager.Instance.GetTextValue("STRING_JoinSessionDialog_ErrorMsg_Expired");
                errorMsgText.gameObject.SetActive(true);
                return;
            }

            // Unlike the other failures, this one closes the dialog and reports through a common
            // notification rather than the error label.
            if (TimeUtility.GetCurTimeStamp() < joinSessionDataCollection.sessionStartTime)
            {
                Debug.LogError("[AltatroPortalRoomInfoJoinInputDialog::OnCheckJoinSessionComplete] Session not started, cur time : " + TimeUtility.GetCurTimeStamp() + ", session start time : " + joinSessionDataCollection.sessionStartTime + ", session end time : " + joinSessionDataCollection.sessionEndTime);
                string notStartedString = LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
                EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, notStartedString, false, null, null));
                gameObject.SetActive(false);
                return;
            }


            // The password comes from dynamicRoomPartCode, which the basic check above does not
            // require.
            var currentServiceProvider = new AltatroSuperAppPortalModel();
            currentServiceProvider.RoomId = joinSessionDataCollection.dynamicRoomId;
            currentServiceProvider.RoomToken = joinSessionDataCollection.dynamicRoomToken;
            currentServiceProvider.Password = joinSessionDataCollection.dynamicRoomPartCode;
            currentServiceProvider.sceneKey = joinSessionDataCollection.customScene;

            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(currentServiceProvider, null));
            
            // connecting to target room
            gameObject.SetActive(false);
            // The loading screen gets the same model and token that were sent with the transit
            // event.
            portalRoomInfoLoadingScreen.Initialize(currentServiceProvider.RoomToken, currentServiceProvider);
            portalRoomInfoLoadingScreen.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only hides the dialog; the entered values are cleared by OnEnable the next time it is
        /// shown.
        /// </summary>
        public void OnCancelButtonClicked()
        {
            Debug.Log("[AltatroPortalRoomInfoJoinInputDialog::OnCancelButtonClicked]");
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Both branches create or reopen one keyboard keyed by this object's instance ID, which
        /// CloseKeyboard uses to close the same keyboard. Roll is set to zero so only the spawn
        /// point's pitch and yaw apply. Non-VR uses half the VR scale (0.0005 against 0.001), the
        /// viewer canvas layout and no IME; VR uses the English layout with whitespace, language
        /// switching and settings turned off. SetText runs last, in both modes, so the keyboard
        /// starts with the field's current value.
        /// </summary>
        private void OpenKeyboard(Action<MultiLanguageKeyboardBaseController.KeyType, string> pressedCallback, string existingText)
        {
            if (VRSystem.instance.IsNonVRMode)
            {
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(), keyboardSpawnTransform.transform.position, Vector3.one * 0.0005f,
                    new Vector3(keyboardSpawnTransform.transform.eulerAngles.x, keyboardSpawnTransform.transform.eulerAngles.y, 0), CurrentKeyboardPlace.Room, true, CloseKeyboard);

                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.ActiveIME(false);
            }
            else
            {
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(),
                keyboardSpawnTransform.position, Vector3.one * 0.001f,
                new Vector3(keyboardSpawnTransform.eulerAngles.x, keyboardSpawnTransform.eulerAngles.y, 0), CurrentKeyboardPlace.Room, true, CloseKeyboard,
                pressedCallback, OnInputDirty, null, null);

                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetWhiteSpaceButtonEnabled(false);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);

            }
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(existingText);
        }

        /// <summary>
        /// close keyboard
        /// </summary>
        public void CloseKeyboard()
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
        }

        /// <summary>
        /// Passes the keyboard's dirty flag on to its enter-key state.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);
        }

        // keyboard on pressed callback 
        private void OnEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // send a dummy event to avoid click raycast to skybox while double click on 
            EventBus.TriggerEvent(new ClickEvent());

            // VR callback: DELETE trims one character; OUTPUT or ENTER closes the keyboard and
            // replaces sessionID with the keyboard's full text, which began as the existing ID.
            // Other key types do nothing here.
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                DeleteText(ref sessionIdTextFieldText);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                    type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // close keyboard
                CloseKeyboard();
                SetText(ref sessionIdTextFieldText, text);
            }
        }

        // keyboard on pressed callback 
        private void OnEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // send a dummy event to avoid click raycast to skybox while double click on 
            EventBus.TriggerEvent(new ClickEvent());

            // Same handling as the ID callback, but SetText masks the new code when
            // hideSessionCode is set.
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                DeleteText(ref sessionCodeTextFieldText);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                    type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                // close keyboard
                CloseKeyboard();
                SetText(ref sessionCodeTextFieldText, text);
            }
        }

        // keyboard on pressed callback 
        private void OnViewerEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // Viewer callback: each CHAR key appends its string and BACKSPACE trims one character.
            // ENTER only closes the keyboard, because the value is already up to date.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionIdTextFieldText);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                AddText(ref sessionIdTextFieldText, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        // keyboard on pressed callback 
        private void OnViewerEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            // Same handling as the ID viewer callback; AddText masks each appended character while
            // the code is hidden.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionCodeTextFieldText);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.CHAR)
            {
                AddText(ref sessionCodeTextFieldText, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        /// <summary>
        /// The field reference only picks which backing string to edit, by comparison with the two
        /// serialized fields; newlines are stripped first so they never reach the value. Example:
        /// with code "ab" hidden, adding "c" gives code "abc" and display "***".
        /// </summary>
        private void AddText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");

            if (theText == sessionCodeTextFieldText)
            {
                sessionCode += sText;

                if (hideSessionCode)
                {
                    string str = "";
                    for (int i = 0; i < sessionCode.Length; i++)
                    {
                        str += "*";
                    }
                    theText.text = str;
                }
                else
                {
                    theText.text = sessionCode;
                }

            }
            if (theText == sessionIdTextFieldText)
            {
                sessionID += sText;
                theText.text = sessionID;
            }
        }
        /// <summary>
        /// Same field choice and masking as AddText, but it replaces the value instead of
        /// appending, because the VR keyboard delivers the whole text at once.
        /// </summary>
        private void SetText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");

            if (theText == sessionCodeTextFieldText)
            {
                sessionCode = sText;

                if (hideSessionCode)
                {
                    string str = "";
                    for (int i = 0; i < sessionCode.Length; i++)
                    {
                        str += "*";
                    }
                    theText.text = str;
                }
                else
                {
                    theText.text = sessionCode;
                }

            }
            if (theText == sessionIdTextFieldText)
            {
                sessionID = sText;
                theText.text = sessionID;
            }
        }

        /// <summary>
        /// Trims the last character from the display and, when not empty, from the matching backing
        /// string; an empty display leaves both unchanged. A masked display shrinks in step with
        /// the code, since it holds one asterisk per code character.
        /// </summary>
        private void DeleteText(ref TextMeshProUGUI theText)
        {
            if (theText.text.Length > 0)
            {
                theText.text = theText.text.Remove(theText.text.Length - 1, 1);

                if (theText == sessionCodeTextFieldText && sessionCode.Length > 0)
                {
                    sessionCode = sessionCode.Remove(sessionCode.Length - 1, 1);
                }
                if (theText == sessionIdTextFieldText && sessionID.Length > 0)
                {
                    sessionID = sessionID.Remove(sessionID.Length - 1, 1);
                }
            }
        }

    }
}
