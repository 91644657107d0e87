using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> Opens or closes the sync menu with the button of the hand that pressed it. </summary>
    public class OpenCloseSyncMenuCommand : Command
    {
        public delegate void HandDelegate(Hand handId);

        public event HandDelegate OpenCloseSyncMenuCommandCallback;

        public override void ExecutePressDown(Hand handId)
        {
            // Fires once on press down with the pressing hand; press up does nothing.
            OpenCloseSyncMenuCommandCallback?.Invoke(handId);
        }
    }
}
