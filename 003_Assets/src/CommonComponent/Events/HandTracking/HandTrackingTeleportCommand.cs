using System;
using VRMeeting.Commands;

namespace CommonComponent.Events.HandTracking
{
    /// <summary> A hand gesture command that calls back on gesture start, hold and end. </summary>
    public class HandTrackingTeleportCommand : GestureCommand
    {
        readonly Action<Hand> onPressDown;
        /// <summary>
        /// Any callback may be null; that step is then skipped.
        /// </summary>
        readonly Action<Hand> onPress;
        readonly Action<Hand> onPressUp;

        public HandTrackingTeleportCommand(Action<Hand> onPressDown, Action<Hand> onPress, Action<Hand> onPressUp)
        {
            this.onPressDown = onPressDown;
            this.onPress = onPress;
            this.onPressUp = onPressUp;
        }

        public override void ExecutePressDown(Hand handId)
        {
            // Only press down runs the base behaviour first; hold and release call just the given
            // callbacks.
            base.ExecutePressDown(handId);
            onPressDown?.Invoke(handId);
        }

        public override void ExecutePress(Hand handId)
        {
            onPress?.Invoke(handId);
        }

        public override void ExecutePressUp(Hand handId)
        {
            onPressUp?.Invoke(handId);
        }
    }
}
