/*
 * Carries a content category, a file type and a float duration, readonly after construction.
 */
using VRMeeting.Events.UI;
using VRMeeting.Telemetry;
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryViewContentEvent
    {
        public readonly FileType fileType;
        public readonly TelemetryContentCategory telemetryContentCategory;
        public readonly float duration;
        /// <summary>
        /// The category argument is stored as telemetryContentCategory; duration is stored as given
        /// with no range check, so zero or negative values pass through.
        /// </summary>
        public TelemetryViewContentEvent(TelemetryContentCategory category, FileType fileType, float duration)
        {
            telemetryContentCategory = category;
            this.fileType = fileType;
            this.duration = duration;
        }
    }
}
