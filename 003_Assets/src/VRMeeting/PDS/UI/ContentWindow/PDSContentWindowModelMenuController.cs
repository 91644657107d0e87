/*
 * Model content window controller with one added action: the close button fires
 * PDSCloseModelWindowEvent naming the right hand and this GameObject, with null as the last
 * argument.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Menu.InteractionMenu;
using SmartLocalization;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowModelMenuController : PDSContentWindowBaseController
    {
        public void OnCloseBtnPressUp()
        {
            EventBus.TriggerEvent(new PDSCloseModelWindowEvent(CommonComponent.Hand.RIGHT, gameObject, null));
        }
    }
}
