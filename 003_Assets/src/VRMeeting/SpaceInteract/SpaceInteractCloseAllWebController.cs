/*
 * Wires a numbered controller to a button so that pressing it broadcasts a request to close all
 * web content on the event bus. SetSource registers CloseAllWeb as the only action, hooks the
 * button, and places this object at the origin of the given parent. The base class then calls
 * CloseAllWeb on a local press or on a matching remote click event.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SpaceInteract
{
    [System.Serializable]
    public class CloseWebEvent { }

    public class SpaceInteractCloseAllWebController : SpaceInteractObjectBase
    {
        /// <summary>
        /// Always false, so when another player joins, the master client never sends a sync message
        /// for this one-shot broadcast.
        /// </summary>
        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0;
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn)
        {
            Debug.Log("[SpaceInteractCloseAllWebController]:[SetSource]");

            SetControllerActions(nId.ToString(), CloseAllWeb, null, null);

            SetBtnClickListener(goBtn);

            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);
        }

        public void CloseAllWeb()
        {
            Debug.Log("[SpaceInteractCloseAllWebController]:[OnCloseAllWeb]");
            CommonComponent.EventBus.TriggerEvent(new CloseWebEvent());
        }
    }
}
