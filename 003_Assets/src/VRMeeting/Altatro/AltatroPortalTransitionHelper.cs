using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.Altatro
{
    // A portal of the home space: plays its idle / hover animation and, when entered, leaves the room for the portal scene.
    public class AltatroPortalTransitionHelper : MonoBehaviour
    {
        /// <summary>
        /// Trigger names must match the parameters defined on the portal's Animator controller.
        /// </summary>
        private const string NORMAL_ANIM_TRIGGER = "Normal";
        private const string HOVER_ANIM_TRIGGER = "Hover";

        [SerializeField]
        protected Animator portalAnimator;

        private bool isLeaving = false;

        // The pod position the portal was opened from.
        public ViversePodPositioner ParentPodPositioner { get; set; }

        public void PlayNormalAnim()
        {
            if (null != portalAnimator)
            {
                portalAnimator.SetTrigger(NORMAL_ANIM_TRIGGER);
            }
        }

        public void PlayHoverAnim()
        {
            if (null != portalAnimator)
            {
                portalAnimator.SetTrigger(HOVER_ANIM_TRIGGER);
            }
        }

        /// <summary>
        /// Requests the state change at most once per instance; isLeaving is never reset, so
        /// repeated entries are ignored.
        /// </summary>
        public void DisconnectAndGotoPortalScene()
        {
            if (isLeaving)
            {
                return;
            }
            // Set before the event fires, so a re-entrant call during the state change returns
            // early.
            isLeaving = true;
            Debug.Log("[AltatroPortalTransitionHelper][DisconnectAndGotoPortalScene]");
            EventBus.TriggerEvent(new StateToChangeEvent(VRMeetingStateEnum.AltatroRoomDisconnectionGoToPortalState));
        }
    }
}
