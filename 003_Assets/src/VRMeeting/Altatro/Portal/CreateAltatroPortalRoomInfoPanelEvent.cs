using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.Portal
{
    // Asks to show the room info panel of the portal's rooms.
    public class CreateAltatroPortalRoomInfoPanelEvent
    {
        /// <summary>
        /// The list is kept by reference, not copied; readonly fixes only the reference, so later
        /// changes to the list show through the event.
        /// </summary>
        public readonly List<AltatroSuperAppPortalModel> portals;
        public readonly Vector3 pos;
        public readonly Quaternion rot;

        public CreateAltatroPortalRoomInfoPanelEvent(List<AltatroSuperAppPortalModel> inPortals, Vector3 inPos, Quaternion inRot)
        {
            portals = inPortals;
            pos = inPos;
            rot = inRot;
        }
    }
}
