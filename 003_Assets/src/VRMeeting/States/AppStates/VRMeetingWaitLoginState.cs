/*
 * Runs the lobby login step: entry subscribes to the lobby's menu and button events, makes sure a
 * teleporter and a self avatar exist, then either goes straight on with a file room already joined
 * successfully or builds the login menu. Confirming the menu sends a join-file-room request with
 * the room ID and code held in session data. The reply stores the file room data, points the web
 * request manager at the returned area address, re-assigns the network and voice app IDs, starts
 * per-area speed checks and then asks for the wait or personal office state. ExitState undoes
 * every subscription EnterState made.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using VRMeeting.Users;
using VRMeeting.Menu;
using VRMeeting.Session;
using VRMeeting.Events.UI;
using VRMeeting.Events.AppEvents;
using CommonComponent;
using CommonComponent.Session;
using VRMeeting.Events.TelemetryEvents;
using SmartLocalization;
using VRMeeting.NewLobby;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingWaitLoginState : IState
    {
        /// <summary>
        /// Seconds from a login button press to the success or fail sound; PlayLoginSuccessSound
        /// and PlayLoginFailSound subtract the time already spent waiting for the server from it.
        /// </summary>
        private readonly float SoundDelayBetweenBtnPressedAndLogin = 0.8f;
        private LoginMenuController loginMenuController;
        private LobbySettingMenuController lobbySettingMenuController;
        private UploadLogMenuController uploadLogMenuController;
        /// <summary>
        /// True while a join request is in flight, so repeated confirm clicks send only one
        /// request; it is cleared on missing credentials, on the reply and on the error callback.
        /// </summary>
        private bool isJoiningFileRoom;
        /// <summary>
        /// Time.time of the last confirm press, read by both sound methods; it stays 0 when the
        /// login came through the 2D UI path and no button was pressed here.
        /// </summary>
        private float timeAtPressedLoginBtn;

        public override void EnterState()
        {
            // Each subscription here has a matching StopListeningEvent in ExitState; adding one
            // without the other would leave a handler on the bus after the state ends.
            EventBus.StartListeningEvent<LobbySettingMenuOpenEvent>(OnLobbySettingMenuOpen);
            EventBus.StartListeningEvent<LobbySettingMenuCloseEvent>(OnLobbySettingMenuClose);
            EventBus.StartListeningEvent<LobbyUploadLogMenuOpenEvent>(OnUploadLogMenuOpen);
            EventBus.StartListeningEvent<UploadLogMenuDisableEvent>(OnUploadLogMenuDisabled);
            EventBus.StartListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StartListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StartListeningEvent<NewLobbyBtnClickedEvent>(OnSignOutBtnClicked);
            // Checks before it creates, so entering this state again does not add a second
            // teleporter.
            EnableTeleportIfNeed();

            // Create the self avatar for lobby
            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                // Only creates the avatar when none exists, placing it at the origin with no
                // rotation; ExitState destroys it again through DestroySelfAvatar.
                VRMeetingAvatarManager.instance.CreateSelfAvatar(
                    VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex,
                    Vector3.zero,
                    Quaternion.identity,
                    false,
                    false,
                    false
                );
            }
            // quick login pop up 2d login menu
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.success)
            {
                // A successful file room is already in session data here, so the menu and the join
                // request are skipped and only the app ID, save and state change steps run.
                StartCoroutine(GoToNextStateBy2DUILoginSuccessCoroutine());
            }
            else
            {
                StartCoroutine(ShowLoginMenus());
            }

        }

        public override void ExitState()
        {
            // The self avatar made in EnterState is removed on every exit, whichever state comes
            // next.
            DestroySelfAvatar();
            EventBus.StopListeningEvent<LobbySettingMenuOpenEvent>(OnLobbySettingMenuOpen);
            EventBus.StopListeningEvent<LobbySettingMenuCloseEvent>(OnLobbySettingMenuClose);
            EventBus.StopListeningEvent<LobbyUploadLogMenuOpenEvent>(OnUploadLogMenuOpen);
            EventBus.StopListeningEvent<UploadLogMenuDisableEvent>(OnUploadLogMenuDisabled);
            EventBus.StopListeningEvent<UI2DRoomIdPasswordConfirmClickEvent>(On2DUIConfirmClicked);
            EventBus.StopListeningEvent<RecurrentMeetingClickedConfirmEvent>(OnRecurrentMeetingConfirmClicked);
            EventBus.StopListeningEvent<NewLobbyBtnClickedEvent>(OnSignOutBtnClicked);
        }

        public override void UpdateState()
        {
        }

        public void DestroySelfAvatar()
        {
            VRMeetingAvatarManager.instance.DestroySelfAvatar();
        }

        private void OnLobbySettingMenuOpen(LobbySettingMenuOpenEvent eventArg)
        {
            // Open Setting Menu
            if (null == lobbySettingMenuController)
            {
                // The settings menu is built once, on first open, and reused on later opens; it
                // uses the login menu's spot, turned half a turn about the vertical axis.
                GameObject settingMenu = Object.Instantiate(
                    VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.lobbySettingMenuPrefab,
                    new Vector3(0, 0, -2.827f), Quaternion.Euler(180.0f * Vector3.up));
                lobbySettingMenuController = settingMenu.GetComponent<LobbySettingMenuController>();
            }

            // Opening and closing each trigger a page event for "FTUE_Settings": the page-in here,
            // the page-out in OnLobbySettingMenuClose.
            lobbySettingMenuController.Open();
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_Settings"));
        }

        private void OnLobbySettingMenuClose(LobbySettingMenuCloseEvent eventArg)
        {
            // Show Login Menus
            if (null == loginMenuController)
            {
                // The login menu is expected to exist once settings can be opened; if it does not,
                // a fresh one is built instead of leaving the user with no menu.
                Debug.LogError(loginMenuController + " is unexpectedly null");
                StartCoroutine(ShowLoginMenus());
            }
            else
            {
                EventBus.TriggerEvent(new UIPageOutEvent("FTUE_Settings", ""));
                loginMenuController.Open();
            }
        }

        private void OnUploadLogMenuOpen(LobbyUploadLogMenuOpenEvent eventArg)
        {
            if (null == uploadLogMenuController)
            {
                // Like the settings menu, the upload log menu is created lazily and kept, but Init
                // is called on every open, not only after creation.
                GameObject uploadLogMenu = Object.Instantiate(
                    VRMeetingPrefabManager.instance.CommonPrefab.MenuPrefabsCategory.uploadLogMenuPrefab,
                     new Vector3(0, 1.53f, -3.427f), Quaternion.Euler(180.0f * Vector3.up));
                uploadLogMenuController = uploadLogMenu.GetComponent<UploadLogMenuController>();
            }

            uploadLogMenuController.Init();
            uploadLogMenuController.Open();
        }

        private void OnUploadLogMenuDisabled(UploadLogMenuDisableEvent eventArg)
        {
            // Closing the upload log menu returns to the login menu, falling back to building a
            // new one when none is held.
            if (null == loginMenuController)
            {
                Debug.LogError(loginMenuController + " is unexpectedly null");
                StartCoroutine(ShowLoginMenus());
            }
            else
            {
                loginMenuController.Open();
            }
        }

        private IEnumerator ShowLoginMenus()
        {
            // Every call builds a new login menu instance; the callbacks wired below are removed
            // again in DestroyMenu before the object is destroyed.
            GameObject loginMenu = Object.Instantiate(
                       VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.loginMenuPrefab,
                       new Vector3(0, 0, -2.827f), Quaternion.Euler(180.0f * Vector3.up));
            // The controller is fetched, wired and opened only after a frame has passed since
            // Instantiate.
            yield return null;

            // Set LoginMenu
            loginMenuController = loginMenu.GetComponent<LoginMenuController>();
            loginMenuController.ConfirmedCallback += OnConfirmedButtonClicked;
            loginMenuController.PortraitClickedCallback += OnPortraitClicked;
            // The avatar portrait is set only when a snapshot is present; the bool passed is true
            // only for the male customization gender.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus
                == UserAvatarInfo.AvatarDataStatus.HasData)
            {
                yield return null;
                loginMenuController.SetAvatarIcon(
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot,
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender ==
                AvatarCustomizationWindowController.Gender.Male);
            }

            loginMenuController.Open();
            // Paired with the "FTUE_RoomLogin" page-out raised in DestroyMenu.
            EventBus.TriggerEvent(new UIPageInEvent("FTUE_RoomLogin"));
        }

        private void OnConfirmedButtonClicked()
        {
            // The press time is recorded even when a join is already running, so the later sound
            // delay counts from the most recent press.
            PlayBtnClickedSound();
            if (!isJoiningFileRoom)
            {
                JoinFileRoom();
            }
        }

        // The viewer's 2D login canvas hands over the room it was given to the login menu, which checks it as its own confirm does.
        private void On2DUIConfirmClicked(UI2DRoomIdPasswordConfirmClickEvent theEvent)
        {
            // Relies on loginMenuController having been set by ShowLoginMenus; the 2D event values
            // overwrite whatever the menu's fields held.
            loginMenuController.SetRoomId(theEvent.roomId);
            loginMenuController.SetPassword(theEvent.password);
            loginMenuController.OnConfirmClicked();
        }

        // The viewer's lobby canvas joins a picked office or agenda meeting (its room ID and code) as its room ID join does.
        private void OnRecurrentMeetingConfirmClicked(RecurrentMeetingClickedConfirmEvent theEvent)
        {
            On2DUIConfirmClicked(new UI2DRoomIdPasswordConfirmClickEvent(theEvent.id, theEvent.pwd));
        }

        // The viewer's lobby canvas signs out as the new lobby's landing does: the login manager asks, signs out, then the sign-in.
        private void OnSignOutBtnClicked(NewLobbyBtnClickedEvent theEvent)
        {
            if (theEvent.btnType != NewLobbyLandingBtnType.SignOutBtn)
            {
                return;
            }
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            // The callback clears itself first, so a later logout confirmation does not run this
            // state's menu teardown and state change again.
            VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = () =>
            {
                VRMeetingUserLoginManager.instance.ConfirmedLogoutCallback = null;
                DestroyMenu();
                EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.CheckSSOState));
            };
            VRMeetingUserLoginManager.instance.OpenLogoutMenu();
        }

        private void OnPortraitClicked()
        {
            // The login menu is torn down before either avatar state is requested, so its
            // callbacks are detached first.
            DestroyMenu();

            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarDataStatus ==
                UserAvatarInfo.AvatarDataStatus.HasData)
            {
                // Go to AvatarCustomizationWindow
                GotoAvatarHeadSelectionState();
            }
            else
            {
                // Go to AvatarCodeEditWindow
                GotoEnterAvatarCodeState();
            }
        }

        private void JoinFileRoom()
        {
            Debug.Log("Joining file room.");
            isJoiningFileRoom = true;

            var fileRoomInfo = new EnterContentRoomData();
            // The room ID and code come from the session's current meeting room data, not read
            // from the menu here; an empty value for either ends the attempt with only a log and
            // the busy flag cleared.
            fileRoomInfo.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            fileRoomInfo.password = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;
            if (string.IsNullOrEmpty(fileRoomInfo.roomId) || string.IsNullOrEmpty(fileRoomInfo.password))
            {
                Debug.LogError("File room ID or password is null.");
                isJoiningFileRoom = false;
                return;
            }

            VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
            // A new helper is made per request; the reply arrives later through
            // OnJoinOrCreateFileRoomComplete or OnJoinOrCreateFileRoomError.
            webService.JoinFileRoomRequest(fileRoomInfo, OnJoinOrCreateFileRoomComplete, OnJoinOrCreateFileRoomError);
        }

        private void OnJoinOrCreateFileRoomComplete(VRMeeting.Session.FileRoomData fileRoomData)
        {
            // The web callback hands off to a coroutine so the reply handling can wait frames and
            // seconds between its steps.
            StartCoroutine(OnJoinOrCreateFileRoomCompleteCoroutine(fileRoomData));
        }

        private IEnumerator OnJoinOrCreateFileRoomCompleteCoroutine(FileRoomData fileRoomData)
        {
            Debug.Log("[VRMeetingWaitLoginState::OnJoinOrCreateFileRoomCompleteCoroutine]");
            if (null == VRMeetingDataManager.instance.SessionData)
            {
                Debug.LogError("[OnJoinOrCreateFileRoomCompleteCoroutine] SessionData is null");
                yield break;
            }
            // The busy flag is cleared only after the session data check, so a later click can
            // retry once the reply has been handled.
            isJoiningFileRoom = false;

            if (fileRoomData != null)
            {
                if (fileRoomData.success)
                {
                    // Must come before the app ID step below, which reads CurrentFileRoomData
                    // through DecryptString.
                    VRMeetingDataManager.instance.SessionData.SetFileRoomData(fileRoomData);

                    if (string.IsNullOrEmpty(fileRoomData.areaAddress))
                    {
                        // In case, server returned an empty URL, use the default "join room" URL instead
                        ManagerComponent<WebRequestManager>.Instance.ResetServerUrl();
                        Debug.LogWarning("Server returned empty URL, use the default \"join room\" URL instead");
                    }
                    else
                    {
                        ManagerComponent<WebRequestManager>.Instance.ServerUrl = fileRoomData.areaAddress;
                    }

                    // Host or attendee (false is default, but make sure false is also set)
                    VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = fileRoomData.isHost;
                    yield return null;
                }
                else
                {

                    {
                        // Log in flow: Join file room failure
                        string defaultErrorMsg = "";
                        // The error code is mapped to a localization key; if that key gives no
                        // text, the generic incorrect-info text is shown instead, and the state
                        // stays on the login menu for a retry.
                        string errorMsgL10nKey = ManagerComponent<WebRequestManager>.Instance.GetErrorMsgL10nKey(fileRoomData.error);
                        defaultErrorMsg = LanguageManager.Instance.GetTextValue(errorMsgL10nKey);
                        if (string.IsNullOrEmpty(defaultErrorMsg))
                        {
                            defaultErrorMsg = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_IncorrectInfo");
                        }

                        loginMenuController.SetErrorMessageText(defaultErrorMsg);
                        PlayLoginFailSound();
                        Debug.Log("[Leave][OnJoinOrCreateFileRoomComplete] join room success is false, time : " + Time.realtimeSinceStartup);
                        yield break;
                    }


                }
            }
            else
            {

                // A null reply only logs and plays the fail sound; no error text is put on the
                // menu.
                Debug.LogError("Joining file room successfully but the file room data does not exist.");
                PlayLoginFailSound();
                Debug.Log("[Leave][OnJoinOrCreateFileRoomComplete] join room return data is null, time : " + Time.realtimeSinceStartup);
                yield break;
            }
            Debug.Log($"[VRMeetingWaitLoginState::OnJoinOrCreateFileRoomCompleteCoroutine] IsChinaSku: {Version.IsChinaSku}");

            // Version.IsChinaSku picks which encrypted IDs are used: the multiplayer manager's
            // china fields, or the license data's photon fields; both are passed through the file
            // room data's DecryptString.
            if (Version.IsChinaSku)
            {
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.chinaNetworkAppId));

                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.chinaVoiceAppId));
            }
            else
            {
                string appId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(appId));

                string voiceAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(voiceAppId));
            }

            // The success sound is scheduled before the menu is destroyed; it still fires after
            // the delay because the coroutine runs on this state.
            PlayLoginSuccessSound();
            DestroyMenu();
            yield return null;

            // Update personal saved data of the ftue state.
            if (null == VRMeetingDataManager.instance.PersonalSavedData)
            {
                Debug.LogError("[OnJoinOrCreateFileRoomCompleteCoroutine] PersonalSavedData is null, the data from server might be incorrect");
                yield break;
            }
            // Marks the lobby login page as passed and sends the saved data to the server before
            // leaving the state.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            if (fileRoomData.areaList != null)
            {
                Debug.Log("[OnJoinOrCreateFileRoomComplete] The \"areaList\" data is not empty, try to check the speed");
                // Speed checks are started and not awaited; their replies may arrive after the
                // state has changed.
                CheckAreaSpeed(fileRoomData.areaList);
            }

            yield return new WaitForSeconds(0.01f);

            Debug.Log($"[OnJoinOrCreateFileRoomComplete] isPersonalOffice {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice}");
            // The isPersonalOffice flag of the stored file room data chooses between the two next
            // states.
            if (!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                GotoWaitState();
            }
            else
            {
                GotoRTMPersonalOfficeState();
            }
        }

        /// <summary>
        /// Repeats the tail of OnJoinOrCreateFileRoomCompleteCoroutine for a file room that was
        /// already joined: app IDs, sound, menu teardown, progress save, speed checks, then the
        /// state change.
        /// </summary>
        private IEnumerator GoToNextStateBy2DUILoginSuccessCoroutine()
        {
            Debug.Log($"[VRMeetingWaitLoginState::GoToNextStateBy2DUILoginSuccessCoroutine] IsChinaSku: {Version.IsChinaSku}");

            if (Version.IsChinaSku)
            {

                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.chinaNetworkAppId));

                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.chinaVoiceAppId));
            }
            else
            {

                string appId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(appId));

                string voiceAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(voiceAppId));

            }

            PlayLoginSuccessSound();
            // No login menu exists on this path, so DestroyMenu only raises the "FTUE_RoomLogin"
            // page-out event.
            DestroyMenu();
            yield return null;

            // Update personal saved data of the ftue state.
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.areaList != null)
            {
                Debug.Log("[OnJoinOrCreateFileRoomComplete] The \"areaList\" data is not empty, try to check the speed");
                CheckAreaSpeed(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.areaList);
            }

            yield return new WaitForSeconds(0.01f);

            if (!VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                GotoWaitState();
            }
            else
            {
                GotoRTMPersonalOfficeState();
            }
        }

        private void OnJoinOrCreateFileRoomError(string errorMessage)
        {
            isJoiningFileRoom = false;
            // The first two checks ignore case and swap in fixed localized texts; the three keys
            // below match only exact case and are looked up as given; any other message is shown
            // unchanged.
            if ("unknown error" == errorMessage.ToLower())
            {
                errorMessage = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_UnknownError");
            }
            else if ("invalidmeetingroomid" == errorMessage.ToLower())
            {
                errorMessage = LanguageManager.Instance.GetTextValue("STRING_LoginMenu_Error_Invalid_RoomId_Password");
            }
            else if (
                      "STRING_Web_Request_Error_MeetingRoom_NotStart" == errorMessage ||
                      "STRING_Web_Request_Error_MeetingRoom_Expired" == errorMessage ||
                      "STRING_Web_Request_Error_Request_Timeout" == errorMessage
                    )
            {
                errorMessage = LanguageManager.Instance.GetTextValue(errorMessage);
            }

            string defaultString = LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_LoginFailed");
            // Shown as "<login failed text>: <message>", e.g. the localized failure text, a colon,
            // then the localized invalid room ID text for "InvalidMeetingRoomId".
            loginMenuController.SetErrorMessageText(defaultString + ": " + errorMessage);
            PlayLoginFailSound();

            Debug.LogError(string.Format("Joining file room failed: {0}", errorMessage));
        }

        private void DestroyMenu()
        {
            // Both callbacks are removed before the object is destroyed; the page-out event below
            // is raised whether or not a menu existed.
            if (null != loginMenuController)
            {
                loginMenuController.ConfirmedCallback -= OnConfirmedButtonClicked;
                loginMenuController.PortraitClickedCallback -= OnPortraitClicked;
                Object.Destroy(loginMenuController.gameObject);
            }

            EventBus.TriggerEvent(new UIPageOutEvent("FTUE_RoomLogin", ""));
        }

        private void GotoRTMPersonalOfficeState()
        {
            Debug.Log("[VRMeetingWaitLoginState] GotoRTMPersonalOfficeState");
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.RTMPersonalOfficeState));
        }

        private void GotoWaitState()
        {
            Debug.Log("[VRMeetingWaitLoginState] GotoWaitState");
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitState));
        }

        private void GotoEnterAvatarCodeState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.WaitForEnterAvatarCodeState));
        }

        private void GotoAvatarHeadSelectionState()
        {
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AvatarHeadSelectionState));
        }

        private void PlayBtnClickedSound()
        {
            // Stores the press time that later offsets the sound delay.
            timeAtPressedLoginBtn = Time.time;
            EventBus.TriggerEvent(new ConfirmationEvent());
        }

        private void PlayLoginFailSound()
        {
            // Waits 0.8 s minus the time since the press, so with a press at t = 10.0 and a reply
            // at t = 10.3 the wait is 0.5 s and the sound plays about 0.8 s after the press.
            StartCoroutine(WaitToPlaySound(
                () =>
                {
                    EventBus.TriggerEvent(new NonselectableEvent());
                },
                SoundDelayBetweenBtnPressedAndLogin - Time.time + timeAtPressedLoginBtn));
        }

        private void PlayLoginSuccessSound()
        {
            // Uses the same delay formula as the fail sound, so either result sound lands about
            // the same time after the press.
            StartCoroutine(WaitToPlaySound(
                () =>
                {
                    EventBus.TriggerEvent(new VRMeeting.Events.AppFlow.PlayCompletionSoundEvent());
                },
                SoundDelayBetweenBtnPressedAndLogin - Time.time + timeAtPressedLoginBtn));
        }

        private IEnumerator WaitToPlaySound(System.Action playSoundFunc, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            playSoundFunc();
        }

        private void CheckAreaSpeed(AreaVsAddressData[] inAreaData)
        {
            Debug.Log("[VRMeetingWaitLoginState][CheckAreaSpeed][Enter]");

            // Sends one speed check request per area, each with its own helper, the area key and
            // the full app version; an empty array sends none.
            for (int i = 0; i < inAreaData.Length; i++)
            {
                Debug.Log("[VRMeetingWaitLoginState][CheckAreaSpeed] check area : " + inAreaData[i].area + "  address : " + inAreaData[i].address);

                VrMeetingWebServiceHelper webService = new VrMeetingWebServiceHelper();
                CheckSpeedInputData inputData = new CheckSpeedInputData();
                inputData.areaKey = inAreaData[i].area;
                inputData.version = Version.GetFullVersion();
                webService.CheckSpeedRequest(inAreaData[i].address, inputData, OnCheckSpeedComplete, OnCheckSpeedErrorComplete);
            }
            Debug.Log("[VRMeetingWaitLoginState][CheckAreaSpeed][Leave]");
        }

        private void OnCheckSpeedComplete(string inData)
        {
            Debug.Log("[VRMeetingWaitLoginState][OnCheckSpeedComplete][Enter] string : " + inData);
            if (!string.IsNullOrEmpty(inData))
            {
                // The reply is split on '|': the first part must parse as a float, and the second
                // part loses its first and last character to give the area, so "12.5|(a1)" records
                // 12.5 for area "a1".
                string[] stringSplit = inData.Split('|');
                if ((null != stringSplit) && (stringSplit.Length >= 2))
                {
                    float checkSpeed = 100.0f;
                    string responseTimeString = stringSplit[0];
                    string areaString = stringSplit[1].Substring(1, (stringSplit[1].Length - 2));

                    if (true == float.TryParse(responseTimeString, out checkSpeed))
                    {
                        // Speed data is stored only when the web request manager instance is a
                        // VRMeetingWebRequestManager; otherwise the parsed value is dropped.
                        VRMeetingWebRequestManager webRequestManager = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
                        if (null != webRequestManager)
                        {
                            webRequestManager.AddSpeedData(areaString, checkSpeed);
                        }
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingWaitLoginState][OnCheckSpeedComplete] Return string is invalid, response time string : " + responseTimeString);
                    }
                }
                else
                {
                    Debug.LogError("[VRMeetingWaitLoginState][OnCheckSpeedComplete] Return string is invalid");
                }
            }
            Debug.Log("[VRMeetingWaitLoginState][OnCheckSpeedComplete][Leave]");
        }

        private void EnableTeleportIfNeed()
        {
            // A teleporter is created only when none is found in the scene, so re-entering does
            // not duplicate it.
            if (FindObjectOfType<VRMeeting.Teleport.Teleporter>() == null)
            {
                Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.MovingToolPrefabsCategory.teleporterPrefab);
            }
        }

        private void OnCheckSpeedErrorComplete(string inData)
        {
            Debug.Log("[VRMeetingWaitLoginState][OnCheckSpeedErrorComplete]");
        }
    }
}
