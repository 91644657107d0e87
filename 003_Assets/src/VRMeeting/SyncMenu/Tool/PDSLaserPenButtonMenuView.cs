/*
 * Laser pen button view; all behavior comes from PDSIToolButtonMenuView.
 */
using UnityEngine;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSLaserPenButtonMenuView : PDSIToolButtonMenuView
    {

    }
}
