/*
 * Binds a numbered button to a broadcast that asks every listener to stop its audio. SetSource
 * registers StopAllAudio as the only action and places this object at the parent's origin. A local
 * press, or a matching remote click, then triggers CloseAudioEvent on the event bus.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractStopAllAudioController : SpaceInteractObjectBase
    {
        /// <summary>
        /// Always false, so a newly joined player is never sent this one-shot broadcast.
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
            Debug.Log("[SpaceInteractStopAllAudioController][SetSource][Enter]");

            SetControllerActions(nId.ToString(), StopAllAudio, null, null);

            SetBtnClickListener(goBtn);

            this.transform.SetParent(parent);

            this.transform.localPosition = Vector3.zero;
            this.transform.localEulerAngles = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);

            Debug.Log("[SpaceInteractStopAllAudioController][SetSource][Leave]");
        }

        public void StopAllAudio()
        {
            Debug.Log("[SpaceInteractStopAllAudioController][OnClickBtn][Enter]");

            CommonComponent.EventBus.TriggerEvent(new CloseAudioEvent());

            Debug.Log("[SpaceInteractStopAllAudioController][OnClickBtn][Leave]");
        }
    }
}
