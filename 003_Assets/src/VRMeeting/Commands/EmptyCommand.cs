namespace VRMeeting.Commands
{
    /// <summary> Does nothing: bound over a button to keep the command under it (e.g. teleport) from running while a menu is pointed at. </summary>
    public class EmptyCommand : Command
    {
    }
}
