/*
 * Flat-UI picture content window view that uses the base hover show and hide behavior as is.
 */
using CommonComponent;
using VRMeeting.PDS.UI.Panel;
using UniRx;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PdsFlatUiContentWindowPicView : PdsFlatUiContentWindowBaseView
    {

    }
}
