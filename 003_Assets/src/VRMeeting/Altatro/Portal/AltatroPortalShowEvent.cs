using UnityEngine;
using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.Altatro.Portal
{
    // Asks to show or hide a portal.
    public class AltatroPortalShowEvent
    {
        public readonly GameObject portalPerfab;
        public readonly bool show;
        public readonly Vector3 showPos;
        public readonly Vector3 showRot;
        public readonly Vector3 showScale;
        public readonly ViversePodPositioner parentPodPositioner;
        public readonly int goId;

        /// <summary>
        /// Fields are readonly, so an event is fixed once built; a listener that needs different
        /// values must raise a new event.
        /// </summary>
        public AltatroPortalShowEvent(GameObject inPortalPerfab, bool inShow, Vector3 inShowPos, Vector3 inShowRot, Vector3 inShowScale, ViversePodPositioner inParentPodPositioner, int inGoId)
        {
            portalPerfab = inPortalPerfab;
            show = inShow;
            showPos = inShowPos;
            showRot = inShowRot;
            showScale = inShowScale;
            parentPodPositioner = inParentPodPositioner;
            goId = inGoId;
        }
    }
}
