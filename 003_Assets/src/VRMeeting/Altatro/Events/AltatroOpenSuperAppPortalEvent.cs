using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Events
{
    // Asks the super app portal device to open a portal.
    public class AltatroOpenSuperAppPortalEvent
    {
        public readonly AltatroSuperAppPortalModel data;
        public readonly string telemetryIndex;
        /// <summary>
        /// All three values are fixed at construction. The session data is held by reference, not
        /// copied.
        /// </summary>
        public readonly DynamicSessionData sessionData;

        public AltatroOpenSuperAppPortalEvent(AltatroSuperAppPortalModel inData, string inTelemetryIndex, DynamicSessionData inSessionData)
        {
            data = inData;
            telemetryIndex = inTelemetryIndex;
            sessionData = inSessionData;
        }
    }
}
