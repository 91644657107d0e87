/*
 * Empty menu view used as the component type for the in-room tools panel.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerInRoomToolsPanelView : MenuView
    {
    }
}
