using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary>
    /// The trigger of the hand holding the drawing pen (or eraser): drawing or erasing goes on while it is held.
    /// </summary>
    public class Draw3DTriggerCommand : Command
    {
        /// <summary> Whether the tool in the hand is the eraser (else the pen). </summary>
        public bool isEraserModeOn = false;

        /// <summary> Called with the hand and whether the trigger went down (true) or up (false). </summary>
        public event Action<Hand, bool> TriggerCallback;

        public override void ExecutePressDown(Hand handId)
        {
            // True on press down and false on press up; Reset also sends false, so unbinding
            // mid-stroke ends drawing.
            TriggerCallback?.Invoke(handId, true);
        }

        public override void ExecutePressUp(Hand handId)
        {
            TriggerCallback?.Invoke(handId, false);
        }
    }
}
