using System;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.SyncMenu.Panel;
using Xunit;

namespace Program.Tests
{
    // Media and tools in the room: each test enters the room as the app does (from the start, signed in,
    // through the lobby's login menu), then only does what the user does there.
    public class RoomMediaTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own
        /// backend and starts with no rooms, files or playlists from another test.
        /// </summary>
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        /// <summary>
        /// The network is quit and the engine run for 10 frames before the session goes, so that
        /// whatever the quit sets off runs while the session's objects still exist.
        /// </summary>
        public void Dispose()
        {
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            // The session is null when a test failed before it entered the room.
            session?.Dispose();
        }

        // On a headset the sync menu's laser pen button makes the pen in the right hand and turns it on; the button
        // pressed again turns it off.
        [Fact]
        public void LaserPenTurnsOnAndOff()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend, "VIVE Focus 3");
            // Each event is recorded as "on" or "off" with its hand, so one list shows both what
            // happened and in which order.
            var turned = new System.Collections.Generic.List<string>();
            session.Listen<VRMeeting.Events.LaserPen.EnableSelfLaserPenEvent>(e => turned.Add("on " + e.handId));
            session.Listen<VRMeeting.Events.LaserPen.DisableSelfLaserPenEvent>(e => turned.Add("off " + e.handId));
            var button = SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSLaserPenButtonMenuController>();
            SyncMenuAndDialogTests.PressWedge(button);
            EngineHost.RunFrames(10);
            // The pen is found once here, while it is active; FindObjectOfType skips inactive
            // objects, so the assertion after the second press has to use this reference.
            var pen = UnityEngine.Object.FindObjectOfType<VRMeeting.LaserPen>();
            Assert.True(pen != null && pen.IsSelf && pen.HandId == Hand.RIGHT, session.Trace());

            SyncMenuAndDialogTests.PressWedge(button);
            EngineHost.RunFrames(10);
            Assert.False(pen.gameObject.activeSelf);
            // Distinct lets an event raised more than once for a press pass, but the order must
            // still be on first, then off, and only for the right hand.
            Assert.Equal(new[] { "on RIGHT", "off RIGHT" }, turned.Distinct());
        }

        // On a headset the sync menu's camera button makes the capture tool in front of the user; its capture button
        // takes a picture of what the tool's camera sees at the screenshot resolution of the settings; the host Bob's snapshot
        // lock, sent through the room, puts the tool away.
        [Fact]
        public void CaptureToolTakesAPictureAndTheHostsSnapshotLockPutsItAway()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend, "VIVE Focus 3");
            RenderTexture taken = null;
            // The listener keeps only the last picture's texture; it is set back to null before
            // the second capture so that the second wait sees a new one.
            session.Listen<VRMeeting.Events.ScreenCapture.ScreenCaptureEvent>(e => taken = e.renderTexture);
            SyncMenuAndDialogTests.PressWedge(SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSCameraButtonMenuController>());
            EngineHost.RunFrames(10);
            var tool = UnityEngine.Object.FindObjectOfType<VRMeeting.ScreenCapture.ScreenCaptureController>();
            Assert.True(tool != null && tool.IsEnable, session.Trace());

            // The view may be inactive; passing true to GetComponentInChildren finds it anyway.
            tool.GetComponentInChildren<VRMeeting.ScreenCapture.ScreenCaptureView>(true).CaptureBtn.OnPressedUpEvent.Invoke();
            session.RunUntil(() => taken != null, "no picture taken");
            // With the settings untouched, the picture has the default screenshot resolution, 1920
            // by 1080.
            Assert.Equal((1920, 1080), (taken.width, taken.height));
            // 4K picked in the tool's menu: the next picture is taken at 4K
            var view = tool.GetComponentInChildren<VRMeeting.ScreenCapture.ScreenCaptureView>(true);
            view.SetResolution4KBtn.OnPressedUpEvent.Invoke();
            // The 4K pick runs for 120 frames before the next capture, so the capture comes after
            // the pick has been taken up.
            EngineHost.RunFrames(120);
            taken = null;
            view.CaptureBtn.OnPressedUpEvent.Invoke();
            session.RunUntil(() => taken != null, "no second picture taken");
            // 4K is 3840 by 2160, twice the default in each direction.
            Assert.Equal((3840, 2160), (taken.width, taken.height));

            // Sent as though it came from the other player, who is the room's host.
            var bob = AppSession.OtherPlayerJoins("bob-id", "Bob");
            RoomCommunicationTests.FromPlayer(bob, VRMeeting.Multiplayer.VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockSnapshot,
                new VRMeeting.Multiplayer.VRMeetingMultiplayerHostControlLockSnapshotRoomMessage("bob-id", 1, "alice-id", true));
            // The lock destroys the tool, and Unity's == makes a destroyed object compare equal to
            // null, which is what this wait relies on.
            session.RunUntil(() => tool == null, "the tool stayed");
        }

        // The user's PC runs the remote desktop program, a client of the same message service in the user's discover
        // channel with its name and screens; the sync menu's desktop button opens the panel, which lists the PC; the user picks
        // it, types its pin code, picks the second screen of the list, and a virtual desktop window opens and asks the PC to
        // share that screen; the PC answers with the screen's size and sends the screen to the share channel of the video
        // service, and the window shows it; its keyboard button opens the keyboard; the trigger on its screen clicks the PC's
        // mouse there (the hand's leaving lets it go).
        [Fact]
        public void VirtualDesktopWindowShowsThePcsScreen()
        {
            var (pc, window, share) = OpenAScreenOfThePc();
            // The second screen in the list has Id 1 in the PC's SCREENS attribute, and the pin
            // code is the one that OpenAScreenOfThePc types.
            Assert.Equal(("StartShare", 1, "ab12"), (share.Type, share.ScreenId, share.PinCode));

            // The size given here is screen 1's in the SCREENS attribute, so the window's aspect
            // ratio checked below is 2560 / 1440 ≈ 1.778.
            pc.Answer(2560, 1440);
            // The frame is 4 × 2 pixels of RGBA, which makes 4 × 2 × 4 = 32 bytes; every pixel is
            // (200, 10, 30, 255).
            var screen = new byte[4 * 2 * 4];
            for (int i = 0; i < screen.Length; i += 4) (screen[i], screen[i + 1], screen[i + 2], screen[i + 3]) = (200, 10, 30, 255);
            // The PC joins the share channel with its Uid before it pushes, and the same Uid is
            // used for both calls.
            Agora.Rtc.RtcChannels.JoinRemoteUser(share.ChannelName, Pc.Uid);
            Agora.Rtc.RtcChannels.PushVideoFrame(share.ChannelName, Pc.Uid, 4, 2, screen);
            var image = AppSession.Part<UnityEngine.UI.RawImage>(window, "rawImage");
            // The wait is for the width of the pushed frame, 4, and not just for any texture.
            session.RunUntil(() => image.texture != null && image.texture.width == 4, "the PC's screen in the window");
            // GetPixel(3, 1) is the last pixel of the 4 × 2 frame: x runs from 0 to 3 and y from 0
            // to 1.
            Assert.Equal((4, 2, new Color32(200, 10, 30, 255)), (image.texture.width, image.texture.height, (Color32)((Texture2D)image.texture).GetPixel(3, 1)));
            Assert.Equal(2560f / 1440f, window.aspectRatioFitter.aspectRatio);
            EngineHost.RunFrames(30);
            // Only an active keyboard counts here, because the keyboard object can exist while it
            // is hidden.
            Assert.Null(UnityEngine.Object.FindObjectsOfType<MultiLanguageKeyboardBaseController>().FirstOrDefault(k => k.gameObject.activeInHierarchy));
            RoomContentTests.Press(window.virtualDesktopKeyboardControl, "keyboardBtn");
            Assert.NotNull(session.Find<MultiLanguageKeyboardBaseController>());
            // the right hand on the screen's upper left quarter: its trigger takes the PC's mouse, the next one clicks there
            session.RunUntil(() => session.Logged("[SetUseRemoteDesktop] True"), "the PC's mouse");
            // The screen's hit target; every hand event below is raised on it directly, with the
            // hit's texture coordinate in onScreen.
            var screenHit = AppSession.Part<HoverInteractable>(window.virtualDesktopMouseControl, "targetCollider");
            var onScreen = new InputInfo();
            // Texture v is counted from the bottom, while the click's Y is counted from the top of
            // the screen: 1 − 0.75 = 0.25, which is what the click message below expects.
            onScreen.RightControl.raycastHit = new RaycastHit { textureCoord = new Vector2(0.25f, 0.75f) };
            screenHit.everySingleHandHoverEnterEvents.Invoke(Hand.RIGHT, onScreen);
            screenHit.buttonPressEvents.Invoke(Hand.RIGHT, onScreen);
            // Hover-stay is raised again on each frame of the wait, because the position reaches
            // the PC only while the hand stays on the screen.
            session.RunUntil(() => { screenHit.everySingleHandHoverStayEvents.Invoke(Hand.RIGHT, onScreen); return pc.Asked.Contains("MousePos"); }, "the mouse at the PC");
            VRSystem.instance.RightControllerManager.SetTriggerValue(1f);
            session.RunUntil(() => { screenHit.everySingleHandHoverStayEvents.Invoke(Hand.RIGHT, onScreen); return pc.Asked.Contains("MouseAction"); }, "the click at the PC");
            // Asked holds only the last message the PC got, so it is parsed only after the wait
            // has seen a MouseAction.
            var click = JsonUtility.FromJson<VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.MouseActionMessage>(pc.Asked);
            Assert.Equal(("Left", "Down", 0.25f, 0.25f), (click.Button, click.Action, click.X, click.Y));
            // its grip (the screen's hit target of the grip) right-clicks there
            var grip = screenHit.GetComponents<HoverInteractable>().Single(target => target.rightInfo.useGrip);
            grip.buttonPressDownEvents.Invoke(Hand.RIGHT, onScreen);
            // These are substring checks on Asked's raw JSON, because Asked is overwritten by
            // every message.
            session.RunUntil(() => pc.Asked.Contains("\"Button\":\"Right\",\"Action\":\"Down\""), "the right click at the PC");
            grip.buttonPressUpEvents.Invoke(Hand.RIGHT, onScreen);
            session.RunUntil(() => pc.Asked.Contains("\"Button\":\"Right\",\"Action\":\"Up\""), "the right button let go at the PC");
            screenHit.everySingleHandHoverExitEvents.Invoke(Hand.RIGHT, onScreen);
            // The hand leaving the screen lets go of the mouse, which sends an Up.
            session.RunUntil(() => pc.Asked.Contains("\"Action\":\"Up\""), "the mouse let go at the PC");
            // The trigger is put back and the PC taken out of the share channel before its client
            // is disposed.
            VRSystem.instance.RightControllerManager.SetTriggerValue(0f);
            Agora.Rtc.RtcChannels.LeaveRemoteUser(share.ChannelName, Pc.Uid);
            pc.Dispose();
        }

        // The remote desktop program quits while it shares: its leaving the share's control channel stops the window's
        // image and tells the user that the device is disconnected.
        [Fact]
        public void VirtualDesktopWindowTellsOfThePcLeavingTheShare()
        {
            var (pc, window, share) = OpenAScreenOfThePc();
            pc.Answer(1920, 1080);
            // The PC joins the share's control channel under the share's own channel name, because
            // its leaving that channel is what the window watches.
            var control = pc.Client.CreateChannel(share.ChannelName, new agora_rtm.RtmChannelEventHandler());
            control.Join();
            // The frames let the join reach the app before the check, so the dialog is known to be
            // hidden while the PC is still in the channel.
            EngineHost.RunFrames(5);
            Assert.False(AppSession.Part<GameObject>(window, "remoteDesktopDisconnectDialog").activeSelf);

            control.Leave();
            session.RunUntil(() => AppSession.Part<GameObject>(window, "remoteDesktopDisconnectDialog").activeSelf, "the disconnected dialog");
            // The window's image renderer has stopped as well as the dialog showing.
            Assert.False(AppSession.Part<SyncImage.SyncImageRenderer>(window, "imageRenderer").IsStarted());
            pc.Dispose();
        }

        // The user's PC in the remote desktop program: logged in to the message service, in the user's discover channel with its
        // name and screens; it hears the app's requests and answers a share request with the shared screen's size.
        private sealed class Pc : IDisposable
        {
            /// <summary>
            /// The PC's sender id in the share channel. Joining and pushing both use it, so they
            /// have to match.
            /// </summary>
            public const uint Uid = SyncImage.AgoraEncodeSender.SenderIdMin + 7;
            public readonly agora_rtm.RtmClient Client;
            /// <summary>
            /// Asked is the text of the last message from a peer and App is that peer's id, the one
            /// Answer replies to. Both are overwritten by each message and are null until the first
            /// one.
            /// </summary>
            public string Asked, App;

            public Pc(BackendServer backend)
            {
                var events = new agora_rtm.RtmClientEventHandler();
                events.OnMessageReceivedFromPeer = (id, peer, message) => (Asked, App) = (message.GetText(), peer);
                Client = new agora_rtm.RtmClient(backend.AgoraAppId, events);
                Client.Login("rtm-pc", "office-pc");
                long request = 0;
                // The app's panel reads these attributes: NAME is the device name checked in the
                // panel, and the two entries of SCREENS, with Ids 0 and 1, become the two screen
                // entries.
                Client.SetLocalUserAttributes(new[]
                {
                    new agora_rtm.RtmAttribute { key = "NAME", value = "Office PC" },
                    new agora_rtm.RtmAttribute { key = "SCREENS", value = "[{\"Id\":0,\"Width\":1920,\"Height\":1080},{\"Id\":1,\"Width\":2560,\"Height\":1440}]" },
                }, ref request);
                // The channel name is built from the app's RTM user id, so a Pc can only be made
                // after the app's RTM manager is inited.
                Client.CreateChannel("RD_DISCOVER_" + VRMeeting.AgoraRtm.SyncRTMManager.instance.GetUserId(), new agora_rtm.RtmChannelEventHandler()).Join();
            }

            public void Answer(int width, int height)
            {
                // ScreenId is always 1, the second screen that the tests pick.
                var result = new VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.StartShareResultMessage
                    { ScreenId = 1, ScreenWidth = width, ScreenHeight = height, EnableEncryption = true };
                // The reply goes to App, so Answer must only be called after a request has come
                // in, which OpenAScreenOfThePc waits for.
                Client.SendMessageToPeer(App, Client.CreateMessage(VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.ToJson(result, "StartShareResult")));
            }

            public void Dispose() => Client.Dispose();
        }

        // A pin code without a letter typed on the keys is refused: the pin code dialog shows its error, and its access
        // lists no screen; its pin field pressed opens the keyboard again, and the right code typed there lists the PC's screens.
        [Fact]
        public void PinCodeWithoutALetterIsRefusedAndTheRightOneTypedAgainListsTheScreens()
        {
            // "0000" has no letter, so the app refuses it.
            TypeThePcsPinCode("0000");
            var dialog = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSDesktopViewerPinCodeDlgController>();
            Assert.True(AppSession.Part<GameObject>(dialog, "errorPinCodeMsgObj").activeSelf);
            // Access is pressed even though the code was refused; no screen entry may appear.
            MeetingPlatformTests.Click(dialog, "AccessBtnClick");
            EngineHost.RunFrames(10);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>());

            MeetingPlatformTests.Click(dialog, "PinCodeInputClick");
            // The trailing "\n" enters the code.
            AppSession.TypeOnKeys(UnityEngine.Object.FindObjectOfType<MultiLanguageKeyboardBaseController>(), "ab12\n");
            MeetingPlatformTests.Click(dialog, "AccessBtnClick");
            session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>().Length == 2, "the PC's screens");
        }

        // From the start into the room with a headset's account (whose id is as long as the RTM client id that the app cuts from
        // it); the user opens the desktop panel from the sync menu, picks the PC, types its pin code on the keyboard and picks its
        // second screen: the window that opens and the share request that the PC got.
        private (Pc, VRMeeting.PDS.UI.ContentWindow.PDSContentWindowVirtualDesktopMenuController, VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.StartShareMessage) OpenAScreenOfThePc()
        {
            var pc = TypeThePcsPinCode("ab12");
            MeetingPlatformTests.Click(UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSDesktopViewerPinCodeDlgController>(), "AccessBtnClick");
            var screens = Array.Empty<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>();
            // The assignment inside the wait keeps the last list that was found, and the wait ends
            // once it holds the PC's two screens.
            session.RunUntil(() => (screens = UnityEngine.Object.FindObjectsOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>()).Length == 2, "the PC's screens");

            // The second screen is the one whose name ends with "2".
            MeetingPlatformTests.Click(screens.Single(s => AppSession.Part<TMPro.TextMeshProUGUI>(s, "screenNameText").text.EndsWith("2")), "ScreenClick");
            // Waiting for the request also sets App, which Answer needs.
            session.RunUntil(() => pc.Asked != null, "the share request at the PC");
            var window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowVirtualDesktopMenuController>();
            Assert.True(window != null && window.IsRemoteDesktop(), session.Trace());
            return (pc, window, JsonUtility.FromJson<VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.StartShareMessage>(pc.Asked));
        }

        // Into the room on a headset, the desktop panel opened from the sync menu and the PC picked there: the pin code typed on the
        // keyboard's keys and entered.
        private Pc TypeThePcsPinCode(string pinCode)
        {
            // a headset's account, whose id is as long as the RTM client id that the app cuts from it
            AddressBookUtils.IsSupportFriendGraph = true;
            // The account id is 36 characters long.
            const string alice = "a11ce000-0000-4000-8000-00000000a11c";
            session = AppSession.Boot(backend, alice, "Alice", headset: "VIVE Focus 3");
            backend.AddRoom("room-1", "pw", alice);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            // The Pc reads the RTM manager's user id in its constructor, so it is made only once
            // the manager is inited.
            session.RunUntil(() => VRMeeting.AgoraRtm.SyncRTMManager.instance.IsInited, "the RTM client did not start");
            var pc = new Pc(backend);
            // The frames let the PC's join of the discover channel reach the app before the panel
            // is opened.
            EngineHost.RunFrames(5);

            SyncMenuAndDialogTests.PressWedge(SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<PDSDesktopViewerPanelButtonMenuController>());
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopDeviceController device = null;
            session.RunUntil(() => (device = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopDeviceController>()) != null, "the PC in the panel");
            Assert.Equal("Office PC", AppSession.Part<TMPro.TextMeshProUGUI>(device, "deviceNameText").text);

            MeetingPlatformTests.Click(device, "DeviceClick");
            EngineHost.RunFrames(5);
            var keyboard = UnityEngine.Object.FindObjectOfType<MultiLanguageKeyboardBaseController>();
            Assert.True(keyboard != null, session.Trace());
            // The trailing "\n" enters the code.
            AppSession.TypeOnKeys(keyboard, pinCode + "\n");
            return pc;
        }

        // A movie of the account's storage, picked in the file browser (without spherical metadata it offers no 360 button)
        // and opened, plays in its window: the window's player streams the file from the address the file service gives, under its
        // name and with the length of its movie header (it asks for its HD version too, which isn't there).
        [Fact]
        public void MoviePickedInTheFileBrowserPlaysInItsWindow()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            // Movie(90, …) writes a length of 90 000 at a time scale of 1000, which is 90 s, the
            // slider's maximum checked below.
            byte[] clip = Movie(90, spherical: false);
            backend.AddFile("alice-id", "clip.mp4", "video", clip.Length, clip);
            var window = RoomContentTests.Open<PDSFileDisplayerForMov, PDSContentWindowMovMenuController>(session, "clip.mp4", "video", d =>
            {
                Assert.False(Offers360(d));
                RoomContentTests.Press(d, "openBtn");
            });
            var player = PlayerOf("clip.mp4");
            session.RunUntil(() => session.Logged("not find hd movie data"), "the HD version asked for");
            Assert.Equal(JalveVik.MovieTexture.State.Start, player.GetComponent<JalveVik.MovieTexture>().GetState());
            Assert.True(window.IsPlay && !window.Is360Video);
            // The player's path is fetched over HTTP, and the bytes must be the stored file's
            // bytes.
            Assert.Equal(clip, new System.Net.Http.HttpClient().GetByteArrayAsync(player.MediaPath.Path).Result);
            Assert.Equal(("clip.mp4", 90f), (AppSession.Part<TMPro.TextMeshProUGUI>(window, "titleText").text, AppSession.Part<UnityEngine.UI.Slider>(window, "playTimeSlider").maxValue));
            Assert.IsType<RenderTexture>(AppSession.Part<MeshRenderer>(window, "moviePlane").material.mainTexture);
        }

        // On a headset, a 360 video (one with spherical metadata) picked in the file browser offers its "open as 360" button;
        // opened so, the video surrounds the user on the room's 360 sphere, paused (the laser's press on the sphere hides the 360
        // panel, the trigger shows it again), and the 360 panel's play button plays it there; the play
        // mode menu's top-bottom button shows it so, and the exit button leaves the sphere.
        [Fact]
        public void VideoOpenedAs360PlaysOnTheSphere()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend, "VIVE Focus 3");
            backend.AddFile("alice-id", "dive.mp4", "video", 100, Movie(120, spherical: true));
            SyncMenuAndDialogTests.PressWedge(AppSession.Part<PDSFilePanelButtonMenuController>(SyncMenuAndDialogTests.OpenSyncMenu(session), "File"));
            var window = RoomContentTests.Open<PDSFileDisplayerForMov, PDSContentWindowMovMenuController>(session, "dive.mp4", "video", d =>
            {
                Assert.True(Offers360(d));
                RoomContentTests.Press(d, "openAs360VideoBtn");
            });
            var spheres = JalveVik.Video360SphereManager.Instance;
            var sphere = AppSession.Part<RenderHeads.Media.AVProVideo.ApplyToMesh>(spheres, "sphereObj");
            // The sphere may show before the player has been set, so the wait needs both.
            session.RunUntil(() => spheres.IsShow && sphere.Player != null, "the 360 sphere");
            EngineHost.RunFrames(5);
            // Opened as 360, the video starts paused, both on the sphere and in its window.
            Assert.False(sphere.Player.IsPlaying() || window.IsPlay);
            // the laser's press on the sphere hides the 360 panel, the trigger let go shows it again
            var panelObj = AppSession.Part<GameObject>(AppSession.Part<JalveVik.Control360PanelController>(spheres, "controlPanel"), "panelObj");
            AppSession.Part<HoverInteractable>(spheres, "sphereObj").buttonPressDownEvents.Invoke(Hand.RIGHT, new InputInfo());
            Assert.False(panelObj.activeSelf);
            EngineHost.RunFrames(40);
            // The trigger is pressed and let go with frames after each, so that both the press and
            // the release are seen.
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(2);
            VRSystem.instance.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(2);
            Assert.True(panelObj.activeSelf);

            RoomContentTests.Press(AppSession.Part<JalveVik.Control360PanelController>(spheres, "controlPanel"), "playBtn");
            session.RunUntil(() => sphere.Player.IsPlaying(), "the 360 video playing");
            // The sphere plays the window's own player, not a copy of it.
            Assert.Same(PlayerOf("dive.mp4"), sphere.Player);
            Assert.True(window.IsPlay && window.Is360Video);

            var panel = AppSession.Part<JalveVik.Control360PanelController>(spheres, "controlPanel");
            // The play mode is changed only once the content window has been published.
            session.RunUntil(() => session.Logged("[SyncPublishedData] Published a content window"), "the playing kept on the backend");
            RoomContentTests.Press(panel, "openPlayModeMenuBtn");
            Assert.True(AppSession.Part<GameObject>(panel, "playModeMenu").activeSelf);
            MeetingPlatformTests.Click(panel, "PlayModeUpDownBtnClick");
            Assert.Equal(JalveVik.Control360PanelController.PlayMode.UpDown, panel.GetPlayMode());
            MeetingPlatformTests.Click(panel, "ExitClicked");
            session.RunUntil(() => !spheres.IsShow, "the sphere left");
        }

        // A file that the file service can't read gives the file request error and nothing plays; the error
        // carries no message, so the error handling opens no dialog for it.
        [Fact]
        public void UnreadableMovieGivesTheFileError()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            // With no content given, the file service has nothing to read.
            backend.AddFile("alice-id", "broken.mp4", "video", 100);
            int fileErrors = 0;
            session.Listen<VRMeeting.Events.UI.FileRequestErrorEvent>(e => fileErrors++);
            RoomContentTests.Open<PDSFileDisplayerForMov, PDSContentWindowMovMenuController>(session, "broken.mp4", "video", d => RoomContentTests.Press(d, "openBtn"));
            session.RunUntil(() => fileErrors > 0, "the file request error");
            // A player whose path is null does not count; ?. and == true keep the check from
            // throwing on it.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<RenderHeads.Media.AVProVideo.MediaPlayer>(), p => p.MediaPath.Path?.EndsWith("broken.mp4") == true);
            Assert.False(VRMeeting.Dialog.VRMeetingDialogManager.instance.IsDialogOpened("FileRequestErrorDialog"));
            Assert.False(session.Logged("openmoviefilewithtokenandUid_hls, exception"), "the movie window threw on the file error");
        }

        // Whether the file browser's preview of a movie offers to open it as a 360 video, once the file service has told.
        private bool Offers360(PDSFileDisplayerForMov preview)
        {
            // The open button becomes enabled once the file service's data has come, and only
            // after that does the 360 button's state mean anything.
            session.RunUntil(() => AppSession.Part<VRMeeting.Menu.InteractionMenu.InteractButton>(preview, "openBtn").IsEnable, "the movie's data");
            return AppSession.Part<GameObject>(preview, "openAs360VideoBtn").activeSelf;
        }

        // On a PC, the room's lo-fi music player starts the newest track of the account's playlist (kept on the backend, as
        // the web window's playlist button adds them); the user presses next, then play, and the player plays the other track.
        [Fact]
        public void LofiPlayerPlaysTheTrackPickedFromTheAccountsPlaylist()
        {
            session = AppSession.Boot(backend, "alice-id", "Alice", platform: RuntimePlatform.WindowsPlayer);
            backend.AddRoom("room-1", "pw", "alice-id");
            backend.AddPlaylistTrack("alice-id", "Rain", "https://www.youtube.com/watch?v=aaaaaaaaaaa");
            // The track added last is the newest, so it plays first; Next then moves on to the
            // other track.
            backend.AddPlaylistTrack("alice-id", "Night", "https://www.youtube.com/watch?v=bbbbbbbbbbb");
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            var music = VRMeeting.Lofi.LofiMusicPlayerDataCenter.GetMusicInPersonalSpaceInstance();
            session.RunUntil(() => music.GetTitle() == "Night", "the newest track");

            var player = UnityEngine.Object.FindObjectOfType<VRMeeting.Lofi.LofiMusicPlayerHandler>();
            player.Next();
            player.Play();
            EngineHost.RunFrames(5);
            Assert.Equal(("Rain", true), (music.GetTitle(), music.IsPlay()));
            // The pause button only shows while the player is playing.
            Assert.True(AppSession.Part<GameObject>(player, "pauseButton").activeSelf);
        }

        // The playlist is the account's own: another account's tracks are not played, and with none the player's
        // next and play buttons (pressed by mistake) play nothing.
        [Fact]
        public void LofiPlaylistIsTheAccountsOwn()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            backend.AddAccount("bob-id", "bob-token", "Bob");
            backend.AddPlaylistTrack("bob-id", "Bob's track", "https://www.youtube.com/watch?v=ccccccccccc");
            var music = VRMeeting.Lofi.LofiMusicPlayerDataCenter.GetMusicInPersonalSpaceInstance();
            // The wait lets the account's playlist load (it is empty) before Next and Play are
            // pressed.
            session.RunUntil(() => session.Logged("OnGetPlaylistRequestComplete"), "the playlist");
            var player = UnityEngine.Object.FindObjectOfType<VRMeeting.Lofi.LofiMusicPlayerHandler>();
            player.Next();
            player.Play();
            EngineHost.RunFrames(5);
            Assert.Empty(music.GetMusics());
            Assert.False(music.IsPlay());
            // The other account's track does exist on the backend, so the empty list comes from
            // the playlist being the account's own.
            Assert.Equal(new[] { "Bob's track" }, backend.GetPlaylist("bob-id"));
        }

        // The window's player of the movie of that name, once it plays.
        private RenderHeads.Media.AVProVideo.MediaPlayer PlayerOf(string name)
        {
            RenderHeads.Media.AVProVideo.MediaPlayer player = null;
            // Only a playing player counts, matched by the end of its media path.
            session.RunUntil(() => (player = UnityEngine.Object.FindObjectsOfType<RenderHeads.Media.AVProVideo.MediaPlayer>()
                .FirstOrDefault(p => p.IsPlaying() && p.MediaPath.Path.EndsWith(name))) != null, name + " playing");
            return player;
        }

        // An MP4 movie as far as the file service reads it: its movie header (time scale 1000, the length), and for a 360 video
        // the spherical video box.
        private static byte[] Movie(int seconds, bool spherical)
        {
            var movie = new System.Collections.Generic.List<byte>();
            // An MP4 box is a 4-byte big-endian size that counts its own 8-byte header, followed
            // by the 4-letter type and the content. HostToNetworkOrder puts the bytes in
            // big-endian order whatever the host's byte order is.
            void Box(string type, params byte[] content)
            {
                movie.AddRange(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(8 + content.Length)));
                movie.AddRange(System.Text.Encoding.ASCII.GetBytes(type));
                movie.AddRange(content);
            }
            // A version-0 mvhd holds version and flags, creation time and modification time at
            // offsets 0–11, the time scale at 12 and the duration at 16. For 90 s the duration is
            // 90 000, that is 00 01 5F 90, and the box is 28 bytes in all.
            var header = new byte[20];
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(1000)).CopyTo(header, 12);
            // seconds × 1000 overflows int above 2 147 483 s.
            BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(seconds * 1000)).CopyTo(header, 16);
            Box("mvhd", header);
            // An empty sv3d box is just its 8-byte header; its presence is what marks the movie as
            // spherical.
            if (spherical) Box("sv3d");
            return movie.ToArray();
        }
    }
}
