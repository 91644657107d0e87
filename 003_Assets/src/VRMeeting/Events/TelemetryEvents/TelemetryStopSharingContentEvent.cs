/*
 * Carries a content category, a file type, a sharing target and a content identifier; FileType
 * comes from VRMeeting.Events.UI and the telemetry types from VRMeeting.Telemetry.
 */
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;

namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryStopSharingContentEvent
    {
        public readonly TelemetryContentCategory contentCategory;
        public readonly FileType fileType;
        public readonly TelemetrySharingTarget sharingTarget;
        public readonly string contentId;

        /// <summary>
        /// contentId is optional; when omitted it is an empty string, not null.
        /// </summary>
        public TelemetryStopSharingContentEvent(TelemetryContentCategory contentCategory, FileType fileType, TelemetrySharingTarget sharingTarget, string contentId ="")
        {
            this.contentCategory = contentCategory;
            this.fileType = fileType;
            this.sharingTarget = sharingTarget;
            this.contentId = contentId;
        }        
    }
}
