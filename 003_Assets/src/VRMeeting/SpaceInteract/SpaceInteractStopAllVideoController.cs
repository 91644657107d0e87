/*
 * Binds a numbered button to a broadcast of CloseVideoEvent. Every enabled
 * SpaceInteractVideoController handles that event by stopping and hiding its video.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractStopAllVideoController : SpaceInteractObjectBase
    {
        /// <summary>
        /// Always false, so nothing is synced to a joining player for this controller.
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
            Debug.Log("[SpaceInteractStopAllVideoController]:[SetSource]");

            SetControllerActions(nId.ToString(), StopAllVideo, null, null);

            SetBtnClickListener(goBtn);

            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);
        }

        public void StopAllVideo()
        {
            Debug.Log("[SpaceInteractStopAllVideoController]:[StopAllVideo]");
            CommonComponent.EventBus.TriggerEvent(new CloseVideoEvent());
        }
    }
}
