/*
 * Carries a spot name and a scene name, both strings set once and stored unchanged.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryTeleportToSpotEvent
    {
        public readonly string spotName;
        public readonly string sceneName;
        public TelemetryTeleportToSpotEvent(string spotName, string sceneName)
        {
            this.spotName = spotName;
            this.sceneName = sceneName;
        }
    }
}
