using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> Grabs a gizmo handle while the button is held. </summary>
    public class Gizmo3DGrabCommand : Command
    {
        public event Action<Hand> OnPressDown;
        public event Action<Hand> OnPressUp;

        /// <summary>
        /// Fires once per press; Reset also fires OnPressUp, so unbinding releases the grab.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            OnPressDown?.Invoke(handId);
        }

        public override void ExecutePressUp(Hand handId)
        {
            OnPressUp?.Invoke(handId);
        }
    }
}
