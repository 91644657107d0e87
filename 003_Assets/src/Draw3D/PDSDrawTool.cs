using CommonComponent;
using VRMeeting;
using VRMeeting.Commands;

namespace Draw3D
{
    /// <summary>
    /// The local user's drawing tools: the pen and eraser on the controller model of the active hand,
    /// the trigger command that draws with them, and which of them is in the hand (Mode).
    /// </summary>
    public class PDSDrawTool
    {
        public Draw3DPenVRMeetingControllerModel Pen;
        public Draw3DEraserVRMeetingControllerModel Eraser;
        /// <summary>
        /// The right hand until set otherwise.
        /// </summary>
        public Hand activeHand = Hand.RIGHT;

        /// <summary> Whether the tools are there to be switched on and off. </summary>
        public bool shouldUpdate = false;

        /// <summary> Whether draw3DTriggerCommand is registered to the trigger. </summary>
        public bool cmdRegistered = false;

        public readonly Draw3DTriggerCommand draw3DTriggerCommand = new Draw3DTriggerCommand();

        /// <summary> DrawingPen or DrawingEraser while a tool is in the hand, else Default. </summary>
        public ControllerModel.Mode Mode = ControllerModel.Mode.Default;

        /// <summary>
        /// shouldUpdate is true only when ready and both tools are given. Pen and Eraser are stored
        /// even when null, so check them before use.
        /// </summary>
        public void SetTool(bool isReady, Draw3DPenVRMeetingControllerModel pen, Draw3DEraserVRMeetingControllerModel eraser)
        {
            shouldUpdate = isReady && pen != null && eraser != null;
            Pen = pen;
            Eraser = eraser;
        }
    }
}
