using System;
using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.ScreenCapture
{
    // Bound to the trigger (or the pinch) of the hand holding the camera tool: pressing it takes the picture.
    public class ScreenCaptureTakePictureCommand : Command
    {
        private readonly Action takePictureCallback;

        public ScreenCaptureTakePictureCommand(Action inTakePictureCallback)
        {
            takePictureCallback = inTakePictureCallback;
        }

        /// <summary>
        /// Only the press-down triggers the picture. If no callback was given, the press does
        /// nothing, and handId is not used.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            if (null != takePictureCallback)
            {
                takePictureCallback();
            }
        }
    }
}
