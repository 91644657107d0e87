using VRMeeting.Menu;

namespace VRMeeting.Events.NameCard
{
    // The user changed the nameplate setting; sent to telemetry.
    public class TelemetrySetNameCardModeEvent
    {
        /// <summary>
        /// The newly chosen mode, sent for telemetry rather than to change the nameplates.
        /// </summary>
        public readonly NameCardController.VisibilityMode visibilityMode;

        public TelemetrySetNameCardModeEvent(NameCardController.VisibilityMode visibilityMode)
        {
            this.visibilityMode = visibilityMode;
        }
    }
}
