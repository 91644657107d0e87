using System;
using System.Collections.Generic;
using Backend;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.Emoji;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Controller tests that boot the app themselves. xUnit makes a new instance for each test, so
    /// each test gets its own backend.
    /// </summary>
    public class ControllerInputTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            Photon.Pun.PhotonNetwork.ApplicationQuit();
            // Ten frames after the quit let the app handle it before the session is disposed.
            // session is null when a test failed before Boot.
            EngineHost.RunFrames(10);
            session?.Dispose();
        }

        // The app started with the account signed in and the headset the platform reports (none: a PC), run to the lobby.
        private void Boot(string headset)
        {
            // Viewer mode turns the controllers' input off for the whole app (a static switch); a fresh start has it on.
            IInputManager.DisableInput(false);
            session = AppSession.Boot(backend, "alice-id", "Alice", headset: headset);
            session.EnterLobby();
        }

        // The mode state picks VR mode only when a headset is worn.
        [Theory]
        [InlineData(null, true, VRHeadSetDevice.PurePc)]
        [InlineData("VIVE Focus 3", false, VRHeadSetDevice.Focus)]
        public void TheWornHeadsetDecidesBetweenVRAndViewerMode(string headset, bool viewerMode, VRHeadSetDevice device)
        {
            Boot(headset);
            Assert.Equal(viewerMode, VRSystem.instance.IsNonVRMode);
            Assert.Equal(device, VRSystem.instance.CurrentHeadSetDevice);
        }

        // In a VR room, with emoji taken into the right hand (the sync menu's emoji button), the emoji's spawn command is bound
        // to the right trigger only: the left trigger spawns nothing, the right one spawns the right hand's emoji, which shows.
        [Fact]
        public void TriggerPressRunsTheCommandBoundToTheRightHandOnly()
        {
            Boot("VIVE Focus 3");
            backend.AddRoom("room-1", "pw", "alice-id");
            session.JoinRoom("room-1", "pw");
            // 120 frames let the room settle before the sync menu is opened.
            EngineHost.RunFrames(120);
            SyncMenuAndDialogTests.PressWedge(SyncMenuAndDialogTests.OpenSyncMenu(session).GetComponentInChildren<VRMeeting.SyncMenu.Tool.PDSEmoteButtonMenuController>());
            EngineHost.RunFrames(5);
            var spawned = new List<Hand>();
            // The listener goes on after the emoji is taken up, so only the trigger presses below
            // are recorded.
            session.Listen<SpawnSelfEmojiEvent>(e => spawned.Add(e.handId));

            // Left goes first, then right. Each press and release gets three frames so both are
            // seen, and the expected list is just RIGHT.
            foreach (var controller in new[] { VRSystem.instance.LeftControllerManager, VRSystem.instance.RightControllerManager })
            {
                controller.SetButtonPressed(ButtonId.TRIGGER, true);
                EngineHost.RunFrames(3);
                controller.SetButtonPressed(ButtonId.TRIGGER, false);
                EngineHost.RunFrames(3);
            }

            Assert.Equal(new[] { Hand.RIGHT }, spawned);
            // The exact type check leaves out subclasses of EmojiTool; isSelf picks the user's own
            // emoji.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<EmojiTool>(), e => e.GetType() == typeof(EmojiTool) && e.isSelf);
        }
    }
}
