using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Commands;
using Xunit;

namespace Program.Tests
{
    public class ControllerInputTests
    {
        private static VRSystem FreshVRSystem(string headset)
        {
            EngineHost.Reset();
            // Viewer mode turns the controllers' input off for the whole app (a static switch); a fresh start has it on.
            IInputManager.DisableInput(false);
            Start.Boot.WearHeadset(headset);
            return VRSystem.instance;
        }

        [Fact]
        public void NoHeadsetGivesViewerModeAndVRModeStaysOff()
        {
            var vr = FreshVRSystem(null);
            Assert.True(vr.IsNonVRMode);
            Assert.Equal(VRHeadSetDevice.PurePc, vr.CurrentHeadSetDevice);
            vr.SetNonVRMode(false);
            Assert.True(vr.IsNonVRMode);
        }

        [Fact]
        public void WornHeadsetGivesVRMode()
        {
            var vr = FreshVRSystem("VIVE Focus 3");
            Assert.False(vr.IsNonVRMode);
            Assert.Equal(VRHeadSetDevice.Focus, vr.CurrentHeadSetDevice);
        }

        [Fact]
        public void TriggerPressRunsTheBoundCommandOnTheRightHandOnly()
        {
            var vr = FreshVRSystem(null);
            var hotKeys = new GameObject("HotKeys").AddComponent<VRMeetingControllerHotKeyManager>();
            int down = 0, held = 0, up = 0;
            var scroll = new ScrollBarScrollDownByControllerButtonCommand
            {
                OnPressedDown = () => down++,
                Callback = () => held++,
                OnPressedUp = () => up++,
            };
            hotKeys.RegisterTriggerButtonCommand(scroll, Command.TriggerHand.RightOnly);
            EngineHost.RunFrames(2);

            vr.LeftControllerManager.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(3);
            vr.LeftControllerManager.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(2);
            Assert.Equal((0, 0, 0), (down, held, up));

            vr.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, true);
            EngineHost.RunFrames(3);
            Assert.Equal(1, down);
            Assert.True(held >= 2);
            vr.RightControllerManager.SetButtonPressed(ButtonId.TRIGGER, false);
            EngineHost.RunFrames(2);
            Assert.Equal((1, 1), (down, up));
            Assert.Same(scroll, hotKeys.GetTriggerButtonPressedCommand(Hand.RIGHT));
        }
    }
}
