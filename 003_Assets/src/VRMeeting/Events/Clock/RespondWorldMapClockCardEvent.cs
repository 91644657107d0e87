namespace VRMeeting.Events.Clock
{
    public class RespondWorldMapClockCardEvent
    {
        public readonly string playerId;
        public readonly bool showTimeInfo;
        public readonly string countryName;
        public readonly int utcOffset;
        /// <summary>
        /// Stored as floats with no range check.
        /// </summary>
        public readonly float longitude;
        public readonly float latitude;

        /// <summary>
        /// Longitude comes before latitude: swapping the two arguments still compiles but moves the
        /// map point.
        /// </summary>
        public RespondWorldMapClockCardEvent(string inPlayerId, bool inShowTimeInfo, string inCountryName, int inUtcOffset, float inLongitude, float inLatitude)
        {
            playerId = inPlayerId;
            showTimeInfo = inShowTimeInfo;
            countryName = inCountryName;
            utcOffset = inUtcOffset;
            longitude = inLongitude;
            latitude = inLatitude;
        }
    }
}
