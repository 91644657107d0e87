using VRMeeting.Users;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// The host's dialog to clear the objects (published windows, snapshots) placed in the room: its confirm clears the whole
    /// room, so it calls back with no user.
    /// </summary>
    public class ClearObjectDialogCtrl : CommonDialogCtrl
    {
        public override void SetUser(User user)
        {
            // Passing null keeps the id null and the name text empty, whatever user the caller
            // gives.
            base.SetUser(null);
        }
    }
}
