using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Events
{
    // Asks the super app portal device to open a portal to the given room and go through it.
    public class AltatroUseSuperAppPortalTransitToOtherRoomEvent
    {
        public readonly AltatroSuperAppPortalModel data;
        public readonly DynamicSessionData dynamicSessionData;

        /// <summary>
        /// Unlike the Viverse event, the session data has no default here, so callers must pass it,
        /// even as null.
        /// </summary>
        public AltatroUseSuperAppPortalTransitToOtherRoomEvent(AltatroSuperAppPortalModel inData, DynamicSessionData inDynamicSessionData)
        {
            data = inData;
            dynamicSessionData = inDynamicSessionData;
        }
    }
}
