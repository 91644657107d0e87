/*
 * Picture content window menu view; it inherits all behavior from the base menu view.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using UnityEngine.EventSystems;
using VRMeeting.PDS.UI.Panel;
using UniRx;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowPicMenuView : PDSContentWindowBaseMenuView
    {

    }
}
