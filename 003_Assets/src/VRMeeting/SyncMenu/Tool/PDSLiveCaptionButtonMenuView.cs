/*
 * Live caption button view; all behavior comes from PDSIToolButtonMenuView.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSLiveCaptionButtonMenuView : PDSIToolButtonMenuView
    {

    }
}
