namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Dialog to clear the objects (published windows, snapshots) a user placed in the room.
    /// </summary>
    public class ClearObjectDialogCtrl : CommonDialogCtrl
    {
    }
}
