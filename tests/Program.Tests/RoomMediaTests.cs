using System;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.SyncMenu.Panel;
using Xunit;

namespace Program.Tests
{
    // Media and tools in the room (jobs 30, 32, 35): each test enters the room as the app does (from the start, signed in,
    // through the lobby's login menu), then only does what the user does there.
    public class RoomMediaTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            session?.Dispose();
            VRSystem.ConnectedHeadSetName = null;
        }

        // Job 35: the sync menu's laser pen button makes the pen in the right hand and turns it on; the button pressed again
        // turns it off.
        [Fact]
        public void LaserPenTurnsOnAndOff()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            var turned = new System.Collections.Generic.List<string>();
            session.Listen<VRMeeting.Events.LaserPen.EnableSelfLaserPenEvent>(e => turned.Add("on " + e.handId));
            session.Listen<VRMeeting.Events.LaserPen.DisableSelfLaserPenEvent>(e => turned.Add("off " + e.handId));
            EventBus.TriggerEvent(new VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent(Hand.RIGHT));
            EngineHost.RunFrames(10);
            var pen = UnityEngine.Object.FindObjectOfType<VRMeeting.LaserPen>();
            Assert.True(pen != null && pen.IsSelf && pen.HandId == Hand.RIGHT, session.Trace());

            EventBus.TriggerEvent(new VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent());
            EngineHost.RunFrames(10);
            Assert.False(pen.gameObject.activeSelf);
            Assert.Equal(new[] { "on RIGHT", "off RIGHT" }, turned.Distinct());
        }

        // Job 30: the sync menu's camera button makes the capture tool in front of the user; its capture button takes a
        // picture of what the tool's camera sees at the screenshot resolution of the settings, and the review takes it in;
        // the host's snapshot lock puts the tool away.
        [Fact]
        public void CaptureToolTakesAPictureAndTheReviewTakesItIn()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            EventBus.TriggerEvent(new VRMeeting.Events.ScreenCapture.CreateScreenCaptureToolEvent(Hand.RIGHT));
            EngineHost.RunFrames(10);
            var tool = UnityEngine.Object.FindObjectOfType<VRMeeting.ScreenCapture.ScreenCaptureController>();
            Assert.True(tool != null && tool.IsEnable, session.Trace());
            var view = tool.GetComponentInChildren<VRMeeting.ScreenCapture.ScreenCaptureView>(true);
            var review = tool.GetComponentInChildren<VRMeeting.ScreenCapture.ScreenCaptureReviewHelper>(true);

            view.CaptureBtn.OnPressedUpEvent.Invoke();
            Texture2D taken = null;
            session.RunUntil(() => (taken = Read<Texture2D>(review, "lastCapturedImageAtLocal")) != null, "the picture in the review");
            Assert.Equal((1920, 1080), (taken.width, taken.height));

            // the host's lock of the snapshots puts the tool away
            EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlBeRequestedToLockSnapshotEvent(true));
            EngineHost.RunFrames(5);
            Assert.True(tool == null);
        }

        // Job 29: the user's PC runs the remote desktop program, a client of the same message service in the user's discover
        // channel with its name and screens; the sync menu's desktop button opens the panel, which lists the PC; the user picks
        // it, types its pin code, picks the second screen of the list, and a virtual desktop window opens and asks the PC to
        // share that screen.
        [Fact]
        public void VirtualDesktopPanelListsThePcsScreensAndOpensOneInAWindow()
        {
            // a headset's account, whose id is as long as the RTM client id that the app cuts from it
            VRSystem.ConnectedHeadSetName = "VIVE Focus 3";
            AddressBookUtils.IsSupportFriendGraph = true;
            const string alice = "a11ce000-0000-4000-8000-00000000a11c";
            session = AppSession.Boot(backend, alice, "Alice");
            backend.AddRoom("room-1", "pw", alice);
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            session.RunUntil(() => VRMeeting.AgoraRtm.SyncRTMManager.instance.IsInited, "the RTM client did not start");
            string asked = null;
            var pcEvents = new agora_rtm.RtmClientEventHandler();
            pcEvents.OnMessageReceivedFromPeer = (id, peer, message) => asked = message.GetText();
            var pc = new agora_rtm.RtmClient(backend.AgoraAppId, pcEvents);
            pc.Login("rtm-pc", "office-pc");
            long request = 0;
            pc.SetLocalUserAttributes(new[]
            {
                new agora_rtm.RtmAttribute { key = "NAME", value = "Office PC" },
                new agora_rtm.RtmAttribute { key = "SCREENS", value = "[{\"Id\":0,\"Width\":1920,\"Height\":1080},{\"Id\":1,\"Width\":2560,\"Height\":1440}]" },
            }, ref request);
            pc.CreateChannel("RD_DISCOVER_" + VRMeeting.AgoraRtm.SyncRTMManager.instance.GetUserId(), new agora_rtm.RtmChannelEventHandler()).Join();
            EngineHost.RunFrames(5);

            EventBus.TriggerEvent(new VRMeeting.Events.SyncMenu.PDSOpenSyncMenuEvent(Hand.RIGHT));
            EngineHost.RunFrames(30);
            UnityEngine.Object.FindObjectOfType<PDSDesktopViewerPanelButtonMenuController>().SelectionOnPanelButton(Hand.RIGHT, new InputInfo());
            VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopDeviceController device = null;
            session.RunUntil(() => (device = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopDeviceController>()) != null, "the PC in the panel");
            Assert.Equal("Office PC", Read<TMPro.TextMeshProUGUI>(device, "deviceNameText").text);

            device.OnDeviceClick();
            EngineHost.RunFrames(5);
            var keyboard = UnityEngine.Object.FindObjectOfType<MultiLanguageKeyboardBaseController>();
            Assert.True(keyboard != null, session.Trace());
            foreach (char c in "ab12") keyboard.OnKeyEnter(c.ToString());
            keyboard.OnEnterKeyPressed();
            UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSDesktopViewerPinCodeDlgController>().OnAccessBtnClick();
            var screens = Array.Empty<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>();
            session.RunUntil(() => (screens = UnityEngine.Object.FindObjectsOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowRemoteDesktopScreenController>()).Length == 2, "the PC's screens");

            screens.Single(s => Read<int>(s, "screenId") == 1).OnScreenClick();
            session.RunUntil(() => asked != null, "the share request at the PC");
            var window = UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.ContentWindow.PDSContentWindowVirtualDesktopMenuController>();
            Assert.True(window != null && window.IsRemoteDesktop(), session.Trace());
            var share = JsonUtility.FromJson<VRMeeting.RemoteDesktop.RemoteDesktopMessageUtils.StartShareMessage>(asked);
            Assert.Equal(("StartShare", 1, "ab12"), (share.Type, share.ScreenId, share.PinCode));
            pc.Dispose();
        }

        private static T Read<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }
    }
}
