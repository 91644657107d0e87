/*
 * Declares a MenuView subclass that adds no fields or methods of its own.
 */
using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerCommonWebCavnasView : VRMeeting.Menu.MenuView
    {
    }
}
