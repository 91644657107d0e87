namespace VRMeeting.Events.SafeZone
{
    // The safe zone state that a user last sent: on or off, and its radius.
    public class UserSafeZoneInfo
    {
        public bool IsSafeZoneEnabled;
        /// <summary>
        /// Set apart from the enabled flag; the radius keeps its value while the zone is off.
        /// </summary>
        public float SafeZoneRadius;
    }
}
