using VRMeeting.NORVATEC.UI.Panel;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Room settings part of the host control panel (room size, shared table, clear room, permanent room);
    /// the same panel as the NORVATEC one.
    /// </summary>
    public class PDSPanelRoomSettingController : NORVATECPanelRoomSettingController
    {
    }
}
