using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary>
    /// Teleport with the touchpad (or thumbstick): pressing shows the parabola, holding keeps
    /// ray casting for a target, releasing teleports to it.
    /// </summary>
    public class TeleportCommand : Command
    {
        /// <summary> Called on press down with the hand and whether the press came from hand tracking. </summary>
        public event Action<Hand, bool> ShowTeleportVisualizationCallback;
        public event Action RayCastCallback;
        public event Action DoTeleportCallback;

        readonly VRControllerRenderModelType renderModelType;

        public TeleportCommand(VRControllerRenderModelType renderModelType)
        {
            this.renderModelType = renderModelType;
        }

        public VRControllerRenderModelType RenderModelType => renderModelType;

        public override string HintNameKey => "STRING_CallOutHint_Teleport";

        public override void ExecutePressDown(Hand handId)
        {
            // Always passes false as the hand tracking flag.
            ShowTeleportVisualizationCallback?.Invoke(handId, false);
        }

        /// <summary>
        /// Raised on every held frame, so the target is searched again while the pointer moves.
        /// </summary>
        public override void ExecutePress(Hand handId)
        {
            RayCastCallback?.Invoke();
        }

        /// <summary>
        /// Raised once on release, after the last RayCastCallback of the hold.
        /// </summary>
        public override void ExecutePressUp(Hand handId)
        {
            DoTeleportCallback?.Invoke();
        }
    }
}
