using System;
using System.Linq;
using Backend;
using CommonComponent;
using Photon.Pun;
using UnityEngine;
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
        }

        // Job 35: the sync menu's laser pen button makes the pen in the right hand and turns it on; the button pressed again
        // turns it off.
        [Fact]
        public void LaserPenTurnsOnAndOff()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            var turned = new System.Collections.Generic.List<string>();
            Callback<VRMeeting.Events.LaserPen.EnableSelfLaserPenEvent> on = e => turned.Add("on " + e.handId);
            Callback<VRMeeting.Events.LaserPen.DisableSelfLaserPenEvent> off = e => turned.Add("off " + e.handId);
            EventBus.StartListeningEvent(on);
            EventBus.StartListeningEvent(off);
            EventBus.TriggerEvent(new VRMeeting.Events.LaserPen.CreateSelfLaserPenEvent(Hand.RIGHT));
            EngineHost.RunFrames(10);
            var pen = UnityEngine.Object.FindObjectOfType<VRMeeting.LaserPen>();
            Assert.True(pen != null && pen.IsSelf && pen.HandId == Hand.RIGHT, session.Trace());

            EventBus.TriggerEvent(new VRMeeting.Events.LaserPen.DestroySelfLaserPenEvent());
            EngineHost.RunFrames(10);
            EventBus.StopListeningEvent(on);
            EventBus.StopListeningEvent(off);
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

        // Job 32: the Sketchfab tab's event opens the Sketchfab panel, which the viewer's control bar takes in front of the
        // view; the event again closes it.
        [Fact]
        public void SketchfabPanelOpensAndCloses()
        {
            session = SyncMenuAndDialogTests.EnterRoom(backend);
            EventBus.TriggerEvent(new VRMeeting.Events.Sketchfab.OpenOrCloseSketchfabPanelEvent());
            EngineHost.RunFrames(5);
            var panel = UnityEngine.Object.FindObjectOfType<VRMeeting.Sketchfab.UI.SketchfabPanelController>();
            Assert.True(panel != null, session.Trace());
            Assert.NotNull(panel.transform.parent.GetComponent<Camera>());

            EventBus.TriggerEvent(new VRMeeting.Events.Sketchfab.OpenOrCloseSketchfabPanelEvent());
            EngineHost.RunFrames(5);
            Assert.True(panel == null);
        }

        private static T Read<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);
        }
    }
}
