/*
 * Asks the UI to show or hide loading. The optional command falls back to HostControlCommand.None
 * when only the show flag is passed.
 */
namespace VRMeeting.Events.HostControl
{
    using VRMeeting.HostControl;

    public class HostControlRequestUiShowLoadingEvent
    {
        public readonly bool show;
        public readonly HostControlCommand command;

        public HostControlRequestUiShowLoadingEvent(bool inShow, HostControlCommand inCommand = HostControlCommand.None)
        {
            this.show = inShow;
            this.command = inCommand;
        }
    }
}
