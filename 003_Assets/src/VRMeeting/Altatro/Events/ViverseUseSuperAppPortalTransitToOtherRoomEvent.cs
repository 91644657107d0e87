using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Events
{
    // Asks the portal device to open a portal to the given room and go through it.
    public class ViverseUseSuperAppPortalTransitToOtherRoomEvent
    {
        public readonly ViverseSuperAppPortalModel data;
        public readonly DynamicSessionData dynamicSessionData;

        /// <summary>
        /// The session data defaults to null, so a transit without a session needs only the portal
        /// model.
        /// </summary>
        public ViverseUseSuperAppPortalTransitToOtherRoomEvent(ViverseSuperAppPortalModel inData, DynamicSessionData inDynamicSessionData = null)
        {
            data = inData;
            dynamicSessionData = inDynamicSessionData;
        }
    }
}
