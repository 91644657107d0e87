namespace VRMeeting.Events.Clock
{
    public class RespondClockCardEvent
    {
        public readonly string playerId;
        public readonly bool showTimeInfo;
        public readonly string countryName;
        public readonly int utcOffset;

        /// <summary>
        /// All values are taken as given; countryName and utcOffset are kept even when showTimeInfo
        /// is false.
        /// </summary>
        public RespondClockCardEvent(string inPlayerId, bool inShowTimeInfo, string inCountryName, int inUtcOffset)
        {
            playerId = inPlayerId;
            showTimeInfo = inShowTimeInfo;
            countryName = inCountryName;
            utcOffset = inUtcOffset;
        }
    }
}
