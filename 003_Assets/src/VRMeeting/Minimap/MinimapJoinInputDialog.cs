/*
 * Collects a session ID and session code from the player and checks them with a web request. On
 * success, it raises an event that carries a portal model, which moves the player into the
 * matching room and closes the minimap. OnEnable clears the room token and the ongoing session
 * data, so SetTargetRoomToken and SetDynamicSessionData must be called after the dialog is
 * enabled. Each input field opens a shared keyboard keyed by this object's instance ID. In non-VR
 * mode keys arrive one at a time and are appended or removed; in VR mode the keyboard hands over
 * its whole text on OUTPUT or ENTER. sessionID and sessionCode hold the real values, while the
 * code label may show asterisks instead, depending on hideSessionCode.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CommonComponent;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.OmniInputCursor;
using VRMeeting.Events.PDS;
using VRMeeting.TimeUtils;
using VRMeeting.Data;
using VRMeeting.BackendLogger;
using VRMeeting.Notification;
using VRMeeting.Altatro.VFB;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Vfb.Ui.Util;
using VRMeeting.Altatro.Events;
using VRMeeting.Users;

namespace VRMeeting.Minimap
{
    public class MinimapJoinInputDialog : MonoBehaviour
    {
        [SerializeField] private MinimapLoadingScreen minimapLoadingScreen;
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
        [SerializeField] private TextInputCursor inputIdCursor;
        [SerializeField] private GameObject inputHightlightID;
        [SerializeField] private TextInputCursor inputCodeCursor;
        [SerializeField] private GameObject inputHightlightCode;

        /// <summary>
        /// Room token of the portal this dialog was opened for; the token in the server response
        /// must equal it or the join is rejected.
        /// </summary>
        private string targetRoomToken;
        /// <summary>
        /// Real typed values, always stored lowercased with newlines removed; the on-screen labels
        /// may differ (masked code or localized placeholder).
        /// </summary>
        private string sessionID;
        private string sessionCode;
        /// <summary>
        /// True on every enable, so the code starts masked; read by AddText, SetText,
        /// GetSessionCodeValue and the show/hide handlers.
        /// </summary>
        private bool hideSessionCode;

        /// <summary>
        /// Passed unchanged into the transit event and may still be null when the portal opens.
        /// </summary>
        private DynamicSessionData ongoingDynamicSessionData;
        
        /// <summary>
        /// Resets all input state on each open so nothing typed in an earlier session carries over,
        /// then localizes the labels, which also puts the placeholder strings back into both
        /// fields.
        /// </summary>
        private void OnEnable()
        {
            this.ongoingDynamicSessionData = null;
            this.targetRoomToken = string.Empty;
            hideSessionCode = true;
            sessionID = string.Empty;
            sessionCode = string.Empty;
            errorMsgText.gameObject.SetActive(false);
            
            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);
            inputIdCursor.DisableCursor();
            inputCodeCursor.DisableCursor();
            
            ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        
        /// <summary>
        /// Only a change to the Language setting re-applies the texts; other settings events are
        /// ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent) 
        {
            if(theEvent.settingItemId == VRMeeting.SettingsItemId.Language)
            {
                Debug.Log("[MinimapJoinInputDialog::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        public void SetDynamicSessionData(DynamicSessionData ongoingDynamicSessionData)
        {
            this.ongoingDynamicSessionData = ongoingDynamicSessionData;
        }

        public void SetTargetRoomToken(string roomToken)
        {
            this.targetRoomToken = roomToken;
        }

        /// <summary>
        /// Also sets the error text to the "incorrect" message, which is what
        /// OnCheckJoinSessionFailed shows unless a later check replaced it.
        /// </summary>
        private void ChangeLanguage() {
            titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            sessionIdLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterId");
            sessionIdTextFieldText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_SessionId");
            sessionCodeLabelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterCode");
            sessionCodeTextFieldText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_SessionCode");
            cancelButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_CancelButton");
            joinButtonText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_JoinButton");
            errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
        }
        
        /// <summary>
        /// Non-VR mode gets a per-key callback and VR mode a whole-text callback; both start the
        /// keyboard with the current ID so editing continues from it.
        /// </summary>
        public void OnSessionIdInputFieldClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnSessionIdInputFieldClicked]");
            if(VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionIDCallback, sessionID);
            }
            else
            {
                OpenKeyboard(OnEnterSessionIDCallback, sessionID);
            }
            
            inputIdCursor.EnableCursor(sessionID);
            inputHightlightID.SetActive(true);
        }

        /// <summary>
        /// The cursor receives the same string the label shows, so with the code "ab12" hidden it
        /// is placed after "****".
        /// </summary>
        public void OnSessionCodeInputFieldClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnSessionCodeInputFieldClicked]");
            if(VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionCodeCallback, sessionCode);
            }
            else
            {
                OpenKeyboard(OnEnterSessionCodeCallback, sessionCode);
            }
            
            inputCodeCursor.EnableCursor(GetSessionCodeValue());
            inputHightlightCode.SetActive(true);
        }
        
        /// <summary>
        /// When no code has been typed, only the flag changes and the placeholder stays. Otherwise
        /// the label becomes one asterisk per character, e.g. "ab12" becomes "****".
        /// </summary>
        public void OnHideCodeButtonClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnHideCodeButtonClicked]");
            hideSessionCode = true;
            if (string.IsNullOrEmpty(this.sessionCode) == false)
            {
                string sTemp = "";
                for (int i = 0; i < sessionCode.Length; i++)
                {
                    sTemp += "*";
                }
                sessionCodeTextFieldText.text = sTemp;
                
                // The cursor is refreshed only while the code field is highlighted, that is, while
                // its keyboard is open.
                if(inputHightlightCode.activeSelf)
                    inputCodeCursor.EnableCursor(GetSessionCodeValue());
            }
        }

        /// <summary>
        /// Shows the real code in the label; the cursor is refreshed with the unmasked string so it
        /// matches.
        /// </summary>
        public void OnShowCodeButtonClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnShowCodeButtonClicked]");
            hideSessionCode = false;
            if (string.IsNullOrEmpty(this.sessionCode) == false)
            {
                sessionCodeTextFieldText.text = this.sessionCode;
                
                if(inputHightlightCode.activeSelf)
                    inputCodeCursor.EnableCursor(GetSessionCodeValue());
            }
        }

        /// <summary>
        /// Returns silently without an error message if either value is empty. Otherwise it sends
        /// the pair for validation, and the outcome arrives later in one of the two callbacks.
        /// </summary>
        public void OnJoinButtonClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnJoinButtonClicked]");
            if(string.IsNullOrEmpty(this.sessionID) || string.IsNullOrEmpty(this.sessionCode))
            {
                Debug.Log("[MinimapJoinInputDialog::OnJoinButtonClicked] Session ID or code is null or empty, ignore.");
                return;
            }
            
            var input = new ValidateSessionIdAndCodeInputModel();
            input.sessionId = this.sessionID;
            input.sessionCode = this.sessionCode;
            
            var request = new VrMeetingWebServiceHelperForVfbDynamicSession();
            request.ValidateSessionIdAndCodeRequest(input, OnCheckJoinSessionComplete, OnCheckJoinSessionFailed);
        }
        
        /// <summary>
        /// Shows whatever the error label currently holds, normally the "incorrect" text, or the
        /// "expired" text if an earlier attempt set it.
        /// </summary>
        private void OnCheckJoinSessionFailed(string inStr)
        {
            Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionFailed] Failed message: " + inStr );
            errorMsgText.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Runs the response through ordered checks; each failure shows a message and returns, so
        /// later checks assume earlier ones passed. A reply containing "invalid" anywhere is
        /// rejected before any JSON parsing.
        /// </summary>
        private void OnCheckJoinSessionComplete(string inStr)
        {
            Debug.Log("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Message received, length: " + (inStr == null ? 0 : inStr.Length));
            if (inStr.Contains("invalid"))
            {
                Debug.Log("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Invalid.");
                errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }
            
            DynamicSessionData JObj = JsonUtility.FromJson<DynamicSessionData>(inStr);
            if (JObj == null)
            {
                Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Data is null.");
                errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }
            
            // All four fields must be present; the host code is required here even though only the
            // part code is copied into the portal model below.
            if ((string.IsNullOrEmpty(JObj.dynamicRoomId)) || (string.IsNullOrEmpty(JObj.dynamicRoomToken)) || (string.IsNullOrEmpty(JObj.dynamicRoomHostCode)) || (string.IsNullOrEmpty(JObj.customScene)))
            {
                Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Error data.");
                errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }
            
            // A valid ID and code for a different room are rejected, so the dialog only opens the
            // portal it was created for.
            if(JObj.dynamicRoomToken != this.targetRoomToken)
            {
                Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Input room token (" + JObj.dynamicRoomToken + ") does not match to the portal (" + this.targetRoomToken + ").");
                errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect");
                errorMsgText.gameObject.SetActive(true);
                return;
            }
            
            // Only a time strictly past the end fails: with start 1000 and end 2000, a time of
            // 2000 still passes while 2001 is expired.
            if (TimeUtility.GetCurTimeStamp() > JObj.sessionEndTime)
            {
                Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Session expired, cur time : " + TimeUtility.GetCurTimeStamp()+", session start time : "+ JObj.sessionStartTime+", session end time : "+ JObj.sessionEndTime);
                errorMsgText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_JoinSessionDialog_ErrorMsg_Expired");
                errorMsgText.gameObject.SetActive(true);
                return;
            }

            // A session that has not started is not shown as an input error; the player gets a
            // notice and the dialog closes (running OnDisable). With start 1000, a time of 999
            // lands here.
            if (TimeUtility.GetCurTimeStamp() < JObj.sessionStartTime)
            {
                Debug.LogError("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Session not started, cur time : " + TimeUtility.GetCurTimeStamp()+", session start time : "+ JObj.sessionStartTime+", session end time : "+ JObj.sessionEndTime);
                
                string text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
                CommonComponent.EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, text, false, null, null));
                
                this.gameObject.SetActive(false);
                return;
            }

            // The part code from the response becomes the portal password, and the scene key is
            // what the loading screen later tracks for download progress.
            ViverseSuperAppPortalModel portalModel = new ViverseSuperAppPortalModel();
            portalModel.RoomId = JObj.dynamicRoomId;
            portalModel.RoomToken = JObj.dynamicRoomToken;
            portalModel.Password = JObj.dynamicRoomPartCode;
            portalModel.sceneKey = JObj.customScene;
            // The portal is placed relative to this dialog's panel transform.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(this.transform, ref portalModel.OpenOnPosition, ref portalModel.OpenOnRotation); 
            Debug.Log("[MinimapJoinInputDialog::OnCheckJoinSessionComplete] Open portal, ongoing session is null?: "+(ongoingDynamicSessionData == null));
            // The transit event is raised before the minimap is closed.
            CommonComponent.EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(portalModel, this.ongoingDynamicSessionData));
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Minimap.CloseMinimapEvent());
        }

        public void OnCancelButtonClicked()
        {
            Debug.Log("[MinimapJoinInputDialog::OnCancelButtonClicked]");
            this.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Both branches open or reuse the keyboard under this object's instance ID, which
        /// CloseKeyboard uses to close the same one. The keyboard has a uniform 0.0005 scale and
        /// takes the spawn point's pitch and yaw with zero roll. SetText runs last, after the
        /// keyboard is configured.
        /// </summary>
        private void OpenKeyboard(System.Action<MultiLanguageKeyboardBaseController.KeyType, string> pressedCallback, string existingText)
        {
            if(VRSystem.instance.IsNonVRMode)
            {
                // In non-VR mode the key callback is not passed at creation; it is attached
                // afterwards through SetKeyPressedCallback, with the viewer-canvas layout and IME
                // off.
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(this.gameObject.GetInstanceID(), keyboardSpawnTransform.transform.position, Vector3.one * 0.0005f, new Vector3(keyboardSpawnTransform.transform.eulerAngles.x, keyboardSpawnTransform.transform.eulerAngles.y, 0), CurrentKeyboardPlace.Room, true, this.CloseKeyboard, null, null, null, null, false, null);
                
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.ActiveIME(false);
            }
            else
            {
                // In VR mode the keyboard is locked to English with the space, language-switch and
                // settings buttons disabled, and dirty-state changes are routed to OnInputDirty.
                CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(this.gameObject.GetInstanceID(),keyboardSpawnTransform.position, Vector3.one * 0.0005f, new Vector3(keyboardSpawnTransform.eulerAngles.x,keyboardSpawnTransform.eulerAngles.y, 0), CurrentKeyboardPlace.Room, true,this.CloseKeyboard, pressedCallback, this.OnInputDirty, null, null, false, null);
                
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
        /// Clears the highlight and cursor of both fields whichever one was being edited, since
        /// only one keyboard is shared between them.
        /// </summary>
        public void CloseKeyboard()
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.gameObject.GetInstanceID());
            
            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);
            inputIdCursor.DisableCursor();
            inputCodeCursor.DisableCursor();
        }
        /// <summary>
        /// Mirrors the keyboard's dirty flag into its enter-key state.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);
        }
        
        /// <summary>
        /// VR path: DELETE trims one character, while OUTPUT or ENTER replaces the whole ID with
        /// the keyboard text. The keyboard is closed first so the highlight and cursor are already
        /// off when SetText updates the label. Any other key type only raises the click event.
        /// </summary>
        private void OnEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            CommonComponent.EventBus.TriggerEvent(new UnityEngine.UIElements.ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                DeleteText(ref sessionIdTextFieldText);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                     type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionIdTextFieldText, text);
            }
        }
        
        /// <summary>
        /// Same flow as the ID callback, applied to the session code and its masked label.
        /// </summary>
        private void OnEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            CommonComponent.EventBus.TriggerEvent(new UnityEngine.UIElements.ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                DeleteText(ref sessionCodeTextFieldText);
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT ||
                     type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionCodeTextFieldText, text);
            }
        }

        /// <summary>
        /// Non-VR path: BACKSPACE removes one character, ALPHANUMERIC appends the entered string,
        /// and ENTER only closes the keyboard. The value was already built key by key, so nothing
        /// more is stored.
        /// </summary>
        private void OnViewerEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionIdTextFieldText);
            }
            else if (keyType== MultiLanguageKeyboardBaseController.KeyType.ALPHANUMERIC)
            {
                AddText(ref sessionIdTextFieldText, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        private void OnViewerEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionCodeTextFieldText);
            }
            else if (keyType== MultiLanguageKeyboardBaseController.KeyType.ALPHANUMERIC)
            {
                AddText(ref sessionCodeTextFieldText, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        /// <summary>
        /// Appends to the value of whichever field the reference matches, after removing newlines
        /// and lowercasing, so "AB\n" becomes "ab". With the code "ab" hidden, adding "C" gives the
        /// value "abc" and the label "***".
        /// </summary>
        private void AddText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();

            if (theText == sessionCodeTextFieldText)
            {
                sessionCode =  sessionCode + sText;
                if (hideSessionCode)
                {
                    string sTemp = "";
                    for (int i = 0; i < sessionCode.Length; i++)
                    {
                        sTemp += "*";
                    }
                    theText.text = sTemp;
                }
                else
                {
                    theText.text = sessionCode;
                }
                inputCodeCursor.EnableCursor(GetSessionCodeValue());
            }
            
            if (theText == sessionIdTextFieldText)
            {
                sessionID = sessionID + sText;
                theText.text = sessionID;
                inputIdCursor.EnableCursor(sessionID);
            }
        }
        
        /// <summary>
        /// Replaces the whole value rather than appending, with the same newline and case handling.
        /// The cursor is left alone because callers close the keyboard first.
        /// </summary>
        private void SetText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();
            
            if (theText == sessionCodeTextFieldText)
            {
                sessionCode =  sText;
                if (hideSessionCode)
                {
                    string sTemp = "";
                    for (int i = 0; i < sessionCode.Length; i++)
                    {
                        sTemp += "*";
                    }
                    theText.text = sTemp;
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
        /// Trims the label whenever it has text, but trims the backing value only when that is
        /// non-empty. For a masked code this removes one asterisk and one real character together.
        /// </summary>
        private void DeleteText(ref TextMeshProUGUI theText)
        {
            if (theText.text.Length > 0)
            {
                theText.text = theText.text.Remove(theText.text.Length - 1, 1);

                if (theText == sessionCodeTextFieldText && sessionCode.Length > 0)
                {
                    sessionCode = sessionCode.Remove(sessionCode.Length - 1, 1);
                    inputCodeCursor.EnableCursor(GetSessionCodeValue());
                }
                
                if (theText == sessionIdTextFieldText && sessionID.Length > 0)
                {
                    sessionID = sessionID.Remove(sessionID.Length - 1, 1);
                    inputIdCursor.EnableCursor(sessionID);
                }
            }
        }
        
        /// <summary>
        /// Returns what the code label shows: with the code "ab12" hidden it returns "****",
        /// otherwise "ab12". An empty code gives an empty string either way.
        /// </summary>
        private string GetSessionCodeValue()
        {
            if (hideSessionCode)
            {
                string sTemp = "";
                for (int i = 0; i < sessionCode.Length; i++)
                {
                    sTemp += "*";
                }
                return sTemp;
            }

            return sessionCode;
        }
    }
}
