using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Backend;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.UICanvas;
using Xunit;

namespace Program.Tests
{
    // The app without a headset (viewer mode): the 2D menu shows each state's canvas, the login canvas takes a room,
    // and in the room the control bar and the avatar move controller run.
    public class ViewerModeTests
    {
        // Each state the app enters brings its canvas into the 2D menu, and the previous one goes; in the lobby the login
        // canvas takes the room ID and password the user types, and its join button hands them on and the app joins that room;
        // a mistake before (the room ID left empty, a wrong password) shows its message on the canvas. Closing the window in the
        // room (the engine's quit) ends the app, the community service told that the user is offline.
        [Fact]
        public void EachStateShowsItsCanvasAndTheLoginCanvasTakesARoom()
        {
            // the business community, as a fresh process has it (a headset's run turns it off)
            AddressBookUtils.IsSupportBusinessCommunity = true;
            // Disposing the session ends the app even when an assertion fails.
            using (var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice"))
            {
                var room = session.Backend.AddRoom("123456", "secret");
                session.RunUntil("SelectAccountState");
                Assert.True(VRSystem.instance.IsNonVRMode);
                Assert.NotNull(VRMeeting2DMenuManager.instance.GetComponentInChildren<SelectAccountStateController>());

                // Signed in, the app reaches the login.
                session.EnterLobby();
                // The frames let the previous state's canvas leave the 2D menu before its absence
                // is checked.
                EngineHost.RunFrames(5);
                Assert.Null(VRMeeting2DMenuManager.instance.GetComponentInChildren<SelectAccountStateController>());
                var login = VRMeeting2DMenuManager.instance.GetComponentInChildren<WaitLoginStateCanvasController>()
                    .GetComponentInChildren<WaitLoginStateLoginCanvasController>();

                // The code view opens and its close goes back to the agenda.
                AppSession.Part<UnityEngine.UI.Button>(login, "switchToCodeViewBtn").onClick.Invoke();
                Assert.True(AppSession.Part<GameObject>(login, "codeViewRoot").activeSelf);
                AppSession.Part<UnityEngine.UI.Button>(login, "PcCloseCodeViewUiButtonClick").onClick.Invoke();
                Assert.False(AppSession.Part<GameObject>(login, "codeViewRoot").activeSelf);
                Assert.Contains(session.LogLines(), l => l.Contains("[WaitLoginStateLoginCanvasController::SetMode] mode:Agenda_SelfOffice_PersonalOffice"));
                // its switch goes between the agenda and the special rooms
                int switched = session.LogLines().Count;
                AppSession.Part<UnityEngine.UI.Button>(login, "ToggleSwitchAgendaSpecialRoomModeButtonClick").onClick.Invoke();
                AppSession.Part<UnityEngine.UI.Button>(login, "ToggleSwitchAgendaSpecialRoomModeButtonClick").onClick.Invoke();
                // Two clicks give two mode lines, in order; 5 is the length of "mode:", so the
                // text after it is kept.
                Assert.Equal(new[] { "Agenda", "SpecialRoom" }, session.LogLines(switched).Where(l => l.Contains("::SetMode] mode:"))
                    .Select(l => l.Substring(l.IndexOf("mode:") + 5)).ToArray());

                // A mistake shows its message on the canvas and turns its join button back on: the room ID left empty, then a
                // wrong password.
                AppSession.Part<UnityEngine.UI.Button>(login, "switchToCodeViewBtn").onClick.Invoke();
                var loginBtn = AppSession.Part<GameObject>(login, "loginBtn");
                // (the agenda's join button, beside the code view, takes its fields too)
                var agendaJoin = AppSession.Part<UnityEngine.UI.Button>(login.GetComponentInChildren<ViewerAgendaController>(true), "joinButton");
                Assert.True(agendaJoin.interactable);
                // Both fields are still empty here; the log shows the agenda's button took the
                // join.
                agendaJoin.onClick.Invoke();
                Assert.Contains(session.LogLines(), l => l.Contains("[WaitLoginStateLoginCanvasController::OnJoinRoomClick] Join by agenda:True"));
                // The join button turns off while a try runs and comes back once it has failed.
                session.RunUntil(() => loginBtn.activeSelf, "the join button stayed off");
                // The room ID is still empty, so this try gives the empty-field message and not
                // the wrong-password one.
                login.passwordField.text = "secret";
                AppSession.Part<UnityEngine.UI.Button>(login, "loginBtn").onClick.Invoke();
                session.RunUntil(() => loginBtn.activeSelf, "the join button stayed off");
                Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_EmptyField"), login.messages.text);
                login.roomIdInputField.text = "123456";
                login.passwordField.text = "wrong";
                AppSession.Part<UnityEngine.UI.Button>(login, "loginBtn").onClick.Invoke();
                // The button goes off at once, before the backend answers the try.
                Assert.False(loginBtn.activeSelf);
                session.RunUntil(() => loginBtn.activeSelf, "the join button stayed off");
                Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FTUE_LoginMenuErr_IncorrectInfo"), login.messages.text);

                // The next good try joins.
                var joined = new List<string>();
                // The listener is only on around the click, so just this click's event is
                // recorded.
                var callback = new Callback<UI2DRoomIdPasswordConfirmClickEvent>(e => joined.Add(e.roomId + "/" + e.password));
                EventBus.StartListeningEvent(callback);
                login.passwordField.text = "secret";
                // The button must be shown in the hierarchy, not only active, for the click to
                // stand for a user's.
                Assert.True(loginBtn.activeInHierarchy);
                AppSession.Part<UnityEngine.UI.Button>(login, "loginBtn").onClick.Invoke();
                EventBus.StopListeningEvent(callback);

                Assert.Equal(new[] { "123456/secret" }, joined);
                session.RunUntil("OnlineRoomState");
                Assert.Contains("alice-id", room.Present);

                int logged = session.LogLines().Count;
                EngineHost.Quit();
                // Quitting tells the community service that the user is offline; a 200 from that
                // request is the proof.
                Assert.Contains(session.LogLines(logged), l => l.Contains("[VRMeetingVFBCommunityManager][DoWebRequestWait] res code: 200"));
            }
        }

        // A new viewer's guided tutorial, which opens as the room is entered, skipped on its welcome page.
        internal static void SkipTutorial(AppSession session)
        {
            VRMeeting.NoneVR.Tutorial.ViewerVfbTutorialPanelGeneralController page = null;
            // The page is kept from inside the condition so the click below uses the same visible
            // one.
            session.RunUntil(() => (page = UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.Tutorial.ViewerVfbTutorialPanelGeneralController>()
                .FirstOrDefault(p => p.IsUiVisible)) != null, "no tutorial");
            MeetingPlatformTests.Click(page, "CancelButtonClick");
            // The frames let the tutorial close before the room is used.
            EngineHost.RunFrames(5);
        }

        // In the room the viewer canvas holds the avatar move controller, which turns the view while E is held and takes the
        // walk while W is held; its agenda button and its buttons' hints (the control bar's file button: RoomContentTests).
        [Fact]
        public void InTheRoomTheKeysTurnAndWalkTheAvatar()
        {
            using (var session = SyncMenuAndDialogTests.EnterRoom(new BackendServer()))
            {
                SkipTutorial(session);
                var canvas = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
                Assert.NotNull(canvas);

                Assert.NotNull(canvas.GetComponentInChildren<NoneVRAvatarMoveController>());
                // the canvas's agenda button asks for the agenda; a button's hint shows while the pointer is on it
                bool agendaAsked = false;
                session.Listen<VRMeeting.Events.ViewerMode.ViewerModeControlVRAgendaVisibleEvent>(e => agendaAsked = e.isVisible);
                MeetingPlatformTests.Click(canvas, "agendaButton");
                Assert.True(agendaAsked);
                // The agenda is only reached through the agenda button; no object of this name is
                // left on the canvas.
                Assert.Empty(canvas.GetComponentsInChildren<Transform>(true).Where(t => t.name == "AgendaButtonClick"));
                foreach (string button in new[] { "standSit", "sendLog" })
                {
                    var pointer = AppSession.Part<UnityEngine.EventSystems.EventTrigger>(canvas, button + "Button");
                    // The events are sent directly, so an event data without an event system is
                    // enough.
                    pointer.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(null));
                    Assert.True(AppSession.Part<GameObject>(canvas, button + "TextUGUI").activeSelf, button);
                    pointer.OnPointerExit(new UnityEngine.EventSystems.PointerEventData(null));
                    Assert.False(AppSession.Part<GameObject>(canvas, button + "TextUGUI").activeSelf, button);
                }
                Transform head = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                float yaw = head.eulerAngles.y;
                Input.SetKey(KeyCode.E, true);
                EngineHost.RunFrames(20);
                Input.SetKey(KeyCode.E, false);
                // The view turns 1.5 degrees a frame: 20 frames give 30 degrees, compared to one
                // decimal place.
                Assert.Equal(yaw + 20 * 1.5f, head.eulerAngles.y, 1);

                // Walking: the move is taken and reported; the room scene has no floor here, so the avatar stays where it stood.
                int moves = 0;
                var moved = new Callback<ViewerModeAvatarMoveEvent>(e => moves++);
                EventBus.StartListeningEvent(moved);
                Vector3 before = head.position;
                Input.SetKey(KeyCode.W, true);
                EngineHost.RunFrames(10);
                Input.SetKey(KeyCode.W, false);
                EventBus.StopListeningEvent(moved);
                // A move event is sent for each frame W is held: 10 frames, 10 events.
                Assert.Equal(10, moves);
                // With no floor the move is reported but not applied, so the head stays put.
                Assert.Equal(before, head.position);

                // the leave dialog's overlay cancels it; its "don't show again", ticked, is saved as the leave is confirmed
                var quit = UnityEngine.Object.FindObjectOfType<ViewerInRoomControlBarController>();
                // Looked up again at each call, as the dialog is shown anew each time; First
                // throws when none is displaying.
                System.Func<CommonMessageDlgCanvasController> dialog = () => UnityEngine.Object.FindObjectsOfType<CommonMessageDlgCanvasController>()
                    .First(d => d.DialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrInRoomQuit && d.IsDialogDisplaying);
                MeetingPlatformTests.Click(quit, "quitButton");
                // A click on the dark overlay cancels the leave, so no dialog stays displayed.
                MeetingPlatformTests.Click(dialog(), "BlackCanvasClick");
                Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CommonMessageDlgCanvasController>(), d => d.IsDialogDisplaying);
                MeetingPlatformTests.Click(quit, "quitButton");
                // Ticked before the confirm, as the choice is saved when the leave is confirmed.
                AppSession.Part<UnityEngine.UI.Toggle>(dialog(), "extendCheckToggle").isOn = true;
                RoomContentTests.Press(dialog(), "confirmBtn");
                session.RunUntil("DetermineNextRoomState");
                // The \W+ lets any quotes, colons or braces stand between the key, its field and
                // the value in the body.
                Assert.Contains(session.Backend.Requests, r => r.Path.EndsWith("setpersonaldata") && Regex.IsMatch(r.Body, "LeaveMeetingDialog\\W+dontShowAgain\\W+true"));
            }
        }

        // In the room the control bar's mute button (its lock hidden, as nothing locks the mic) mutes my mic
        // and unmutes it again, its map button asks for the minimap (which the room scene's floor data would show), and the web view button of the tools panel (its tools toggle) opens a web page window.
        // A button's hint shows while the pointer is on it (the mute's, the calendar's).
        [Fact]
        public void TheControlBarsMuteMapAndWebViewButtonsReachTheirFunctions()
        {
            using (var session = SyncMenuAndDialogTests.EnterRoom(new BackendServer()))
            {
                // Without a System using, Object here is Unity's.
                var controlBar = Object.FindObjectOfType<ViewerInRoomControlBarController>();
                var voice = VRMeetingVoiceChatManager.instance;
                // Muting is only tested once the voice chat has joined the room's session.
                session.RunUntil(() => voice.IsJoinedVoiceChatSession(), "the voice chat did not join the room");
                Assert.False(AppSession.Part<GameObject>(controlBar, "lockMicIconObject").activeSelf);
                MeetingPlatformTests.Click(controlBar, "muteButton");
                Assert.True(voice.IsLocalPlayerMute());
                MeetingPlatformTests.Click(controlBar, "muteButton");
                Assert.False(voice.IsLocalPlayerMute());
                // The control bar's hints are named as the button plus "Text", unlike the room
                // canvas's "TextUGUI".
                foreach (string button in new[] { "muteButton", "calendarButton" })
                {
                    var pointer = AppSession.Part<UnityEngine.EventSystems.EventTrigger>(controlBar, button);
                    pointer.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(null));
                    Assert.True(AppSession.Part<GameObject>(controlBar, button + "Text").activeSelf, button);
                    pointer.OnPointerExit(new UnityEngine.EventSystems.PointerEventData(null));
                    Assert.False(AppSession.Part<GameObject>(controlBar, button + "Text").activeSelf, button);
                }

                bool mapAsked = false;
                session.Listen<VRMeeting.Events.Minimap.OpenMinimapEvent>(e => mapAsked = true);
                MeetingPlatformTests.Click(controlBar, "mapButton");
                Assert.True(mapAsked);

                // The tools toggle is turned on first, as the web view button belongs to the tools
                // panel.
                AppSession.Part<UnityEngine.UI.Toggle>(controlBar, "toolsToggle").isOn = true;
                MeetingPlatformTests.Click(controlBar, "webViewButton");
                // The window is made after the click, so it is waited for.
                session.RunUntil(() => Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowWebPageMenuController>() != null, "no web page window");
            }
        }
    }
}
