/*
 * Runs a dialog where the user types a session ID and session code, checks them with a web
 * service, and on success starts a portal transition into the session's room. OpenPanel resets the
 * dialog, and the two input handlers then open a shared keyboard whose key callbacks write into
 * the backing strings. OnClickJoinSessionBtn sends those strings for validation, and the response
 * decides the path. An ended session shows an error; a started one goes through a capacity check;
 * a not-yet-started one goes through a session lookup, a user check or a building-membership
 * check. Every path that reaches a join ends in CreatePortalAndJoin, which fires transition and
 * hide events and closes the panel.
 */
using System.Collections.Generic;
using VRMeeting.TimeUtils;
using CommonComponent;
using JetBrains.Annotations;
using Newtonsoft.Json.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Notification;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.PublicSpaceDashboard;
using VRMeeting.Users;
using VRMeeting.Vfb.Ui.Util;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using SmartLocalization;
using VRMeeting.Altatro.OmniInputCursor;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// The component must have every serialized reference assigned in the scene, because most
    /// members use them without null checks; only the loading indicator is checked. The typed
    /// values live in tempSessionID and tempSessionCode, and the TextMeshPro fields only show them,
    /// masked or as a placeholder.
    /// </summary>
    public class AltatroCalendarInputJoinSessionController : MonoBehaviour
    {
        
        #region Exposed Fields

        // References
        [SerializeField] private Transform keyboardSpawner = null;

        #endregion
        
        /// <summary>
        /// Labels filled from the localization table each time OpenPanel runs, so a language switch
        /// shows up the next time the panel opens.
        /// </summary>
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private TextMeshProUGUI titleSessionID = null;
        [SerializeField] private TextMeshProUGUI titleSessionCode = null;
        [SerializeField] private TextMeshProUGUI btnJoinText = null;
        [SerializeField] private TextMeshProUGUI btnCancelText = null;
        
        // Session ID
        [SerializeField] private TextMeshProUGUI sessionID = null;
        // Session Code
        [SerializeField] private TextMeshProUGUI sessionCode = null;
        // Error Msg
        [SerializeField] private TextMeshProUGUI errorText = null;
        /// <summary>
        /// Loading indicator shown while the validation request is in flight; it is optional, and
        /// every access to it is guarded by a null check.
        /// </summary>
        [SerializeField] private GameObject cyclyLoaging = null;
        /// <summary>
        /// The highlight objects mark which field is being edited; OnClickShowSessionCodeBtn and
        /// OnClickHideSessionCodeBtn read inputHightlightCode.activeSelf to decide whether to
        /// refresh the code cursor.
        /// </summary>
        [SerializeField] private GameObject inputHightlightID = null;
        [SerializeField] private GameObject inputHightlightCode = null;
        /// <summary>
        /// Cursor helpers that are given the currently displayed string, so the code cursor gets
        /// the asterisk form while masking is on.
        /// </summary>
        [SerializeField] private TextInputCursor inputIdCursor = null;
        [SerializeField] private TextInputCursor inputPwCursor = null;
        
        /// <summary>
        /// Real typed values, kept apart from the displayed text, which may be a placeholder or
        /// asterisks. These are what the join request sends, and OpenPanel clears both.
        /// </summary>
        private string tempSessionID = "";
        private string tempSessionCode = "";
        /// <summary>
        /// Starts masked and is not reset by OpenPanel, so a reveal chosen earlier is kept when the
        /// panel is reopened.
        /// </summary>
        private bool hideSessionCode = true;
        /// <summary>
        /// True while the field shows its localized placeholder instead of typed text. DeleteText
        /// ignores backspace in that state, and the input handlers avoid loading the placeholder
        /// into the keyboard.
        /// </summary>
        private bool isDefaultSessionID = false;
        private bool isDefaultSessionCode = false;
        
        /// <summary>
        /// Uniform keyboard scale applied in OpenKeyboard; 0.0005 gives a keyboard scale of
        /// (0.0005, 0.0005, 0.0005).
        /// </summary>
        private float keyBoardScale = 0.0005f;
        // portal offset
        private Vector3 v3PortalOffset = new Vector3(0, 1.5f,0.5f);

        /// <summary>
        /// Portal passed to OpenPanel; when it is null, CreatePortalAndJoin builds a portal model
        /// from the session data instead.
        /// </summary>
        private AltatroSuperAppPortalModel doorPortal;

        
        /// <summary>
        /// Takes effect the next time OpenKeyboard creates or reopens the keyboard, not on a
        /// keyboard already shown.
        /// </summary>
        public void SetKeyBoardScale(float fScale) {
            keyBoardScale = fScale;
        }
        
        public void SetPortalOffset(Vector3 value)
        {
            v3PortalOffset = value;
        }
        
        /// <summary>
        /// Closes the keyboard before deactivating the panel so that the keyboard registered under
        /// this object's instance ID is released along with it.
        /// </summary>
        public void ClosePanel()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[ClosePanel]");
            CloseKeyboard();
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Must be called to show the dialog: it stores the target portal, hides the error,
        /// highlights, cursors and spinner, clears both typed values, reloads the localized labels
        /// and shows both placeholders, so no earlier input survives a reopen.
        /// </summary>
        public void OpenPanel(AltatroSuperAppPortalModel spacePortal = null)
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[InitOpenPanel]");
            doorPortal = spacePortal;
            this.gameObject.SetActive(true);
            HideErrorMsg();
            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);
            inputIdCursor.DisableCursor();
            inputPwCursor.DisableCursor();

            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }

            tempSessionID = "";
            tempSessionCode = "";
            titleText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            titleSessionID.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_SessionId");
            titleSessionCode.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_SessionCode");
            btnJoinText.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_JoinButton");
            btnCancelText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel");
            SetDefaultInputSessionID();
            SetDefaultInputSessionCode();
        }

        // Cancel button pressed
        public void OnClickCancelBtn()
        {
            // Only closes the panel; no request is cancelled, and a validation reply already in
            // flight will still run its callbacks.
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickCancelJoinSessionInputBtn]");
            ClosePanel();
        }

        // join button pressed
        public void OnClickJoinSessionBtn()
        {
            // An empty ID or code is rejected locally with the generic incorrect-input message,
            // and no request is sent.
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickJoinSessionBtn]");
            if (string.IsNullOrEmpty(tempSessionID) || string.IsNullOrEmpty(tempSessionCode))
            {
                Debug.Log($"[AltatroCalendarInputJoinSessionController]:[OnClickJoinSessionBtn]: value is null or empty");
                ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                return;
            }
            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(true);
            }

            // The request carries the backing strings, not the displayed text, so a masked code is
            // sent as typed, for example "ab12" rather than "****".
            ValidateSessionIdAndCodeInputModel data = new ValidateSessionIdAndCodeInputModel();
            data.sessionId = tempSessionID;
            data.sessionCode = tempSessionCode;
            VrMeetingWebServiceHelperForVfbDynamicSession webHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            webHelper.ValidateSessionIdAndCodeRequest(data, OnCheckJoinSessionComplete, OnCheckJoinSessionFailed);
        }

        // CheckSessionInfo failed callback
        private void OnCheckJoinSessionFailed(string inStr)
        {
            // A transport failure shows the same incorrect-input message as a rejected code, and
            // the panel stays open so the user can retry.
            Debug.LogError($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionFailed]: {inStr}");
            ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }
        }

        // CheckSessionInfo completed callback
        private void OnCheckJoinSessionComplete(string inStr)
        {
            // The spinner is hidden as soon as this first reply arrives, so the later membership,
            // user and capacity requests run with no loading indicator.
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]");
            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }

            // A rejection arrives as the JSON string literal with its quotes included, so the
            // comparison includes the escaped quote characters; any other body is parsed as
            // session data.
            if (inStr == "\"invalid\"")
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Invalid");
                ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
            }
            else
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Valid");
                // JsonUtility parses into the fields that DynamicSessionData declares; a reply
                // with none of them still yields an object, which is why the required fields are
                // checked next.
                DynamicSessionData data = JsonUtility.FromJson<DynamicSessionData>(inStr);
                if (data == null)
                {
                    Debug.LogError("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Data is null");
                    ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                    return;
                }
                // Room ID, room token, host code and custom scene must all be present or the join
                // stops with the incorrect-input message. The part code that CreatePortalAndJoin
                // uses as the portal password is not part of this check.
                if (string.IsNullOrEmpty(data.dynamicRoomId) || string.IsNullOrEmpty(data.dynamicRoomToken) 
                    || string.IsNullOrEmpty(data.dynamicRoomHostCode) || string.IsNullOrEmpty(data.customScene))
                {
                    Debug.LogError("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Error data");
                    ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                    return;
                }

                // check is session expired
                if(TimeUtility.GetCurTimeStamp() > data.sessionEndTime)
                {
                    // The three-way time check: with a start of 1000 and an end of 2000, a current
                    // stamp of 2500 takes this expired branch, 500 takes the not-started branch
                    // below, and 1500 goes straight to the capacity check.
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] Session expired, cur time : " + TimeUtility.GetCurTimeStamp() + ", session end time : " + data.sessionEndTime);
                    ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_JoinSessionDialog_ErrorMsg_Expired"));
                    return;
                }

                // check is session yet to start
                if(TimeUtility.GetCurTimeStamp() < data.sessionStartTime)    
                {                    
                    // A not-started session can still be joined when a running session is found
                    // for the same token, or when the user belongs to the meeting's building;
                    // otherwise the user only gets a notification.
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] Session hasn't started yet");
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: check is there a session started");
                    RetrieveDynamicSessionTimePreiodInputModel requestModel = new RetrieveDynamicSessionTimePreiodInputModel();

                    requestModel.token = data.dynamicRoomToken;

                    VrMeetingWebServiceHelperForVfbDynamicSession webServiceHelperDynamicSession = new VrMeetingWebServiceHelperForVfbDynamicSession();
                    // An empty or unparsable reply, or one with no sessions, falls through to the
                    // meeting-membership check. Otherwise only the first returned session's token
                    // is used for the user and capacity checks.
                    webServiceHelperDynamicSession.RetrieveDynamicSessionTimePeriodRequest(requestModel, (string msg) => {
                        var result = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
                        if (result == null || result.sessions == null || result.sessions.Length == 0)
                        {
                            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] no session found");

                            // search in meeting
                            OrgMeetingAndTypeModel meetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(data.dynamicRoomToken);
                            // The meeting is looked up locally by the room token; with no match,
                            // the user gets the not-started notification and the panel closes.
                            if (meetingData == null)
                            {
                                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] meeting data is null");
                                ShowNotStartedNotification();
                                return;
                            }

                            // Members are fetched for the building that owns the meeting, and a
                            // match on the logged-in account ID joins directly, without the
                            // capacity check used on the other paths.
                            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(meetingData.belongToContainer, (VfbBuildingMembers buildingMembers) =>
                            {
                                bool isMember = false;
                                // check she / he is member of the meeting
                                foreach (VfbBuildingMember member in buildingMembers.building_members)
                                {
                                    if(member.acc_id == SocialManager.instance.GetLoggedAccountId())
                                    {
                                        isMember = true;
                                        break;
                                    }
                                }

                                if(isMember)
                                {
                                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: user is member");
                                    CreatePortalAndJoin(data);
                                }
                                else
                                {
                                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: user is not member");
                                    ShowNotStartedNotification();
                                }
                            }, (ErrorResponse errorRes) =>
                            {
                                Debug.LogError($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: check member error : {errorRes.Msg}");
                                ShowNotStartedNotification();
                            });

                            return;
                        }

                        // double check is the user who can join the session and the session is not full
                        Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: session found, check is user valid");
                        // The room token checked here comes from the retrieved session, while
                        // CreatePortalAndJoin later uses the original validation data for room ID,
                        // token and scene.
                        IsUserValidAndAdmitted(data, result.sessions[0].dynamicRoomToken);
                    }, (string inResultErr) => {
                        Debug.LogError($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: retrive session error : {inResultErr}");
                        ShowNotStartedNotification();
                    });
                }
                else
                {
                    // double check is the session full
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] Session started, check room ccu");
                    CheckRoomCCU(data, data.dynamicRoomToken);
                }
            }
        }

        /// <summary>
        /// Unlike validation errors, which leave the panel open with error text, this path closes
        /// the panel. It posts a notice notification and a calendar refresh event so the calendar
        /// view can update.
        /// </summary>
        private void ShowNotStartedNotification()
        {
            // show field not start notification
            string content = LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, content));
            EventBus.TriggerEvent(new RefreshCalendarEvent());
            ClosePanel();
            return;
        }

        // Session ID text pressed
        public void OnClickSessionIDInput()
        {
            // Clicking a field moves the highlight and cursor to it and turns off the other
            // field's cursor, so only one field is edited at a time.
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickSessionIDInput]");
            inputHightlightID.SetActive(true);
            inputHightlightCode.SetActive(false);
            inputIdCursor.EnableCursor(tempSessionID);
            inputPwCursor.DisableCursor();
            // In non-VR mode the keyboard reports single keys, so it is preloaded with the current
            // value, or emptied when the placeholder is showing. In VR mode the keyboard returns
            // the whole string on submit, and only real typed text is preloaded.
            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionIDCallback);
                if (!isDefaultSessionID)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionID);
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                }
            }
            else
            {
                OpenKeyboard(OnEnterSessionIDCallback);
                if (!isDefaultSessionID)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionID);
                }
            }
        }

        // Session Code text pressed
        public void OnClickSessionCodeInput()
        {
            // Mirrors OnClickSessionIDInput for the code field; the keyboard is preloaded with the
            // unmasked value even while the field shows asterisks.
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickSessionCodeInput]");
            inputHightlightCode.SetActive(true);
            inputHightlightID.SetActive(false);
            inputIdCursor.DisableCursor();

            string tempCode = "";
            // Builds one asterisk per typed character, so a four-character code shows as "****" in
            // the cursor while masking is on.
            if (hideSessionCode)
            {
                for (var i = 0; i < tempSessionCode.Length; i++)
                {
                    tempCode += "*";
                }
            }
            else
            {
                tempCode = tempSessionCode;
            }
            inputPwCursor.EnableCursor(tempCode);

            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionCodeCallback);
                if (!isDefaultSessionCode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionCode);
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                }
            }
            else
            {
                OpenKeyboard(OnEnterSessionCodeCallback);
                if (!isDefaultSessionCode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionCode);
                }
            }
        }

        // input
        private void OpenKeyboard(System.Action<MultiLanguageKeyboardBaseController.KeyType, string> pressedCallback)
        {
            // Starting a new edit clears any previous error message. The keyboard is registered
            // under this object's instance ID, which CloseKeyboard must pass back to release the
            // same keyboard.
            HideErrorMsg();

            if (VRSystem.instance.IsNonVRMode)
            {
                // The keyboard is placed at the spawner, keeping its pitch and yaw but with roll
                // forced to zero, and CloseKeyboard is passed as its close callback.
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(), keyboardSpawner.transform.position, Vector3.one * keyBoardScale, new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                    CurrentKeyboardPlace.Lobby, true, CloseKeyboard);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.ActiveIME(false);
            }
            else
            {
                // VR mode also wires the key callback and OnInputDirty into creation, then sets
                // English layout and turns off whitespace, private mode, language switching and
                // the settings button.
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(gameObject.GetInstanceID(), keyboardSpawner.transform.position, Vector3.one * keyBoardScale, new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                    CurrentKeyboardPlace.Lobby, true, CloseKeyboard, pressedCallback, OnInputDirty);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetWhiteSpaceButtonEnabled(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
            }
        }

        // xr presser session id
        private void OnEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Every key plays the click event, but only OUTPUT or ENTER submits. The full keyboard
            // text then replaces the session ID through SetText, and the keyboard closes first.
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionID, text);
                inputIdCursor.DisableCursor();
            }
        }

        // xr press session code
        private void OnEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            // Same submit rule as the ID callback, with the text going through SetText to the code
            // field, where it is stored unmasked and displayed according to hideSessionCode.
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionCode, text);
                inputPwCursor.DisableCursor();
            }
        }

        // viewer enter session id
        private void OnViewerEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType keyType,
            string enterString)
        {
            // Non-VR key-by-key editing: BACKSPACE removes one character, OUTPUT appends the key's
            // string, and ENTER only closes the keyboard. The value is not submitted, because the
            // join button reads the backing string directly.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionID);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                AddText(ref sessionID, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        // viewer enter session code
        private void OnViewerEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType keyType,
            string enterString)
        {
            // Same key handling as the ID callback, applied to the code field and its masked
            // display.
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionCode);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                AddText(ref sessionCode, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        // delete text
        private void DeleteText(ref TextMeshProUGUI theText)
        {
            // Any text other than sessionID is treated as the code field. Backspace does nothing
            // while the placeholder is showing, so placeholder characters are never deleted.
            if (theText == sessionID)
            {
                if (isDefaultSessionID)
                {
                    return;
                }
            }
            else if (isDefaultSessionCode)
            {
                return;
            }


            // Trims one character from both the displayed and backing strings. The code field then
            // rebuilds its asterisks from the shorter backing value, so "abc" masked as "***"
            // becomes "ab" shown as "**".
            if (theText.text.Length > 0)
            {
                theText.text = theText.text.Remove(theText.text.Length - 1, 1);
                if (theText == sessionCode)
                {
                    tempSessionCode = tempSessionCode.Remove(tempSessionCode.Length - 1, 1);
                    string tempCode = "";

                    if (hideSessionCode)
                    {
                        for (var i = 0; i < tempSessionCode.Length; i++)
                        {
                            tempCode += "*";
                        }
                    }
                    else
                    {
                        tempCode = tempSessionCode;
                    }

                    inputPwCursor.EnableCursor(tempCode);
                }
                else
                {
                    tempSessionID = tempSessionID.Remove(tempSessionID.Length - 1, 1);
                    inputIdCursor.EnableCursor(tempSessionID);
                }
            }

            // When the last character is removed, the localized placeholder comes back and the
            // field's default flag is set again, so the next keystroke clears it before appending.
            if (theText.text.Length == 0)
            {
                if (theText == sessionID)
                {
                    SetDefaultInputSessionID();
                }
                else
                {
                    SetDefaultInputSessionCode();
                }
            }
        }

        // set text
        private void SetText(ref TextMeshProUGUI theText, string sText)
        {
            // Newlines are stripped and the text is lowercased before storing, so a submitted
            // "AB\nC" is kept as "abc".
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();

            // The code branch replaces the whole backing value and shows either one asterisk per
            // character or the plain text, depending on hideSessionCode.
            if (theText == sessionCode)
            {
                if (isDefaultSessionCode)
                {
                    theText.text = "";
                }

                tempSessionCode = sText;

                if (hideSessionCode)
                {
                    string temp = "";
                    for (var i = 0; i < tempSessionCode.Length; i++)
                    {
                        temp += "*";
                    }

                    theText.text = temp;
                }
                else
                {
                    theText.text = sText;
                }
                inputPwCursor.EnableCursor(theText.text);

                // An empty submission puts the placeholder back instead of leaving a blank field,
                // and a non-empty one clears the default flag.
                if (tempSessionCode.Length == 0)
                {
                    SetDefaultInputSessionCode();
                }
                else
                {
                    isDefaultSessionCode = false;
                }
            }
            else
            {
                // For the ID field the displayed text and backing string are the same string; an
                // empty submission restores the placeholder.
                if (isDefaultSessionID)
                {
                    theText.text = "";
                }

                tempSessionID = sText;
                theText.text = sText;
                inputIdCursor.EnableCursor(tempSessionID);

                if (tempSessionID.Length == 0)
                {
                    SetDefaultInputSessionID();
                }
                else
                {
                    isDefaultSessionID = false;
                }
            }
        }

        // add text
        private void AddText(ref TextMeshProUGUI theText, string sText)
        {
            // Applies the same newline stripping and lowercasing as SetText, but appends, so a
            // shifted key adds its lowercase form.
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();

            if (theText == sessionCode)
            {
                // The placeholder is wiped before the first appended character, so typing "a" over
                // the placeholder shows "a" or "*", not the placeholder followed by the character.
                if (isDefaultSessionCode)
                {
                    theText.text = "";
                }

                isDefaultSessionCode = false;
                tempSessionCode += sText;

                if (hideSessionCode)
                {
                    string temp = "";
                    for (var i = 0; i < tempSessionCode.Length; i++)
                    {
                        temp += "*";
                    }
                    theText.text = temp;
                }
                else
                {
                    theText.text = tempSessionCode;
                }
                inputPwCursor.EnableCursor(theText.text);
            }
            else
            {
                // The ID field appends to both the backing string and the display, which stay
                // equal once the placeholder has been cleared.
                if (isDefaultSessionID)
                {
                    theText.text = "";
                }

                isDefaultSessionID = false;
                tempSessionID += sText;
                theText.text += sText;
                inputIdCursor.EnableCursor(tempSessionID);
            }
        }

        // close keyboard
        private void CloseKeyboard()
        {
            // Releases the keyboard registered under this object's instance ID, then removes both
            // highlights and cursors so neither field still looks active.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());
            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);
            inputIdCursor.DisableCursor();
            inputPwCursor.DisableCursor();
        }

        /// <summary>
        /// Registered as the dirty-input callback in VR mode; it forwards the flag to the keyboard
        /// manager's enter-key state.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);
        }

        // mask the code
        public void OnClickShowSessionCodeBtn()
        {
            // Turns masking on, redraws a non-empty code as asterisks and refreshes the cursor
            // only while the code field is being edited; an empty code keeps its placeholder.
            hideSessionCode = true;
            if (!string.IsNullOrEmpty(tempSessionCode))
            {
                string tempCode = "";
                for (var i = 0; i < tempSessionCode.Length; i++)
                {
                    tempCode += "*";
                }

                sessionCode.text = tempCode;
                if(inputHightlightCode.activeSelf)
                {
                    inputPwCursor.EnableCursor(tempCode);
                }
            }
        }

        // reveal the code
        public void OnClickHideSessionCodeBtn()
        {
            // Turns masking off and shows the plain code. When the code is empty the placeholder
            // is left alone, and the flag alone decides how later input is displayed.
            hideSessionCode = false;
            if (!string.IsNullOrEmpty(tempSessionCode))
            {
                sessionCode.text = tempSessionCode;
                if(inputHightlightCode.activeSelf)
                {
                    inputPwCursor.EnableCursor(tempSessionCode);
                }
            }
        }

        // show error message
        private void ShowErrorMsg(string sValue)
        {
            // Messages stay visible until OpenPanel or OpenKeyboard hides them.
            errorText.text = sValue;
            errorText.gameObject.SetActive(true);
        }

        // hide error message
        private void HideErrorMsg()
        {
            errorText.gameObject.SetActive(false);
        }

        // set default input session id text
        private void SetDefaultInputSessionID()
        {
            // The placeholder text is stored in the same TextMeshPro field as typed text, so the
            // default flag is what tells the two apart.
            sessionID.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterId");
            isDefaultSessionID = true;
        }

        // set default input session code text
        private void SetDefaultInputSessionCode()
        {
            // Setting the code placeholder does not touch tempSessionCode; the callers that show
            // it have already emptied that value or just opened the panel.
            sessionCode.text = LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterCode");
            isDefaultSessionCode = true;
        }

        #region Session Utility

        /// <summary>
        /// Runs only when a not-yet-started session still has a session returned for its token. A
        /// valid user moves on to the capacity check, while a refusal or a request error closes the
        /// panel with the not-started notification.
        /// </summary>
        private void IsUserValidAndAdmitted(DynamicSessionData data, string roomToken)
        {
            Debug.Log($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: CheckUserIsValidToSession");
            CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(roomToken, (bool inResult) =>
            {
                Debug.Log($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: {inResult}");
                if (inResult)
                {
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: user is valid to the session");

                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: check ccu");
                    // double check is ccu full
                    CheckRoomCCU(data, roomToken);
                }
                else
                {
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: user is invalid to the session");
                    ShowNotStartedNotification();
                }
            }, (string inResultErr) =>
            {
                Debug.LogError($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: check valid error : {inResultErr}");
                ShowNotStartedNotification();
            });
        }

        /// <summary>
        /// When the space is full, the panel stays open with a full-space error. When it is not
        /// full, or the capacity request itself fails, the user is sent to CreatePortalAndJoin.
        /// </summary>
        private void CheckRoomCCU(DynamicSessionData data, string roomToken)
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: CheckRoomCCU");
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.IsSpaceCCUFull(roomToken, (bool isFull) =>
            {
                if (isFull)
                {
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: ccu is full");
                    ShowErrorMsg(LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Join_User_Space_Full"));
                }
                else
                {
                    Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: ccu is not full");
                    CreatePortalAndJoin(data);
                }
            }, (ErrorResponse error) => {
                Debug.LogError($"[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: check ccu error : {error.Msg}");
                CreatePortalAndJoin(data);
            });
        }

        /// <summary>
        /// Uses the portal passed to OpenPanel when there is one. Otherwise it builds a portal
        /// model from the session data, with the part code as password, and places it relative to
        /// this panel's transform. It then hides the agenda, dashboard and personal office panels
        /// and closes this dialog.
        /// </summary>
        private void CreatePortalAndJoin(DynamicSessionData data)
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: CreatePortalAndJoin");
            if (doorPortal == null)
            {
                // create a fake portal
                AltatroSuperAppPortalModel fakePortal = new AltatroSuperAppPortalModel();

                fakePortal.RoomId = data.dynamicRoomId;
                fakePortal.RoomToken = data.dynamicRoomToken;
                fakePortal.Password = data.dynamicRoomPartCode;
                fakePortal.sceneKey = data.customScene;

                VfbUiUtil.GetPortalPositionAndRotationForPanel(transform, ref fakePortal.OpenOnPosition, ref fakePortal.OpenOnRotation);
                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(fakePortal, data));
            }
            else
            {
                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(doorPortal, data));
            }
            EventBus.TriggerEvent(new HideAgendaEvent());
            EventBus.TriggerEvent(new HideDashboardEvent());
            EventBus.TriggerEvent(new HidePersonalOfficePanelEvent());
            ClosePanel();
        }

        #endregion
    }
}
