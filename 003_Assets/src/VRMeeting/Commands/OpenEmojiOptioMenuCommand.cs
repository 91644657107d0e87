using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> Opens (or closes) the emoji option menu of the hand that presses the button. </summary>
    public class OpenEmojiOptioMenuCommand : Command
    {
        public event Action<Hand> OpenEmojiOptionMenuCallback;

        public override void ExecutePressDown(Hand handId)
        {
            // Fires once on press down with the pressing hand; press up does nothing.
            OpenEmojiOptionMenuCallback?.Invoke(handId);
        }
    }
}
