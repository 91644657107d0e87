/*
 * Turns a button click into a broadcast that closes all images. SetSource registers CloseAllImage
 * as the controller's only action, wires the button and parents this object at its origin.
 * CloseAllImage only publishes a CloseImageEvent on the event bus. The class keeps no state, so it
 * never reports executing and its playing time is 0.
 */
using UnityEngine;
using common = CommonComponent;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractCloseAllImageController : SpaceInteractObjectBase
    {
        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0.0;
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn)
        {
            Debug.Log("[SpaceInteractCloseAllImageController]:[SetSource]");
            SetControllerActions(nId.ToString(), CloseAllImage, null, null);
            SetBtnClickListener(goBtn);
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        public void CloseAllImage()
        {
            Debug.Log("[SpaceInteractCloseAllImageController]:[OnCloseAllImage]");
            common.EventBus.TriggerEvent(new CloseImageEvent());
        }
    }
}
