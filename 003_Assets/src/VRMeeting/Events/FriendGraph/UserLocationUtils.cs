using VRMeeting.AddressBook;

namespace VRMeeting.Events.FriendGraph
{
    // The online location string of the friend graph service: "<kind>|<data>", e.g. "inspace|Team room|ownerId".
    public static class UserLocationUtils
    {
        /// <summary>
        /// UNKNOWN is only ever written; when parsed it falls to the default case, which still
        /// gives Unknown.
        /// </summary>
        public const string UNKNOWN = "unknown";
        public const string AT_HOME = "athome_";
        public const string IN_SPACE = "inspace";
        public const string IN_MEETING = "inmeeting";

        private const char SEPARATOR = '|';

        public static string GetLocationString(LocationType locationType, string locationData)
        {
            // The separator is always written: (Space, null) gives "inspace|", which parses back
            // to Space with empty data.
            return GetKindString(locationType) + SEPARATOR + (locationData ?? string.Empty);
        }

        public static void GetUserLocation(string location, out LocationType locationType, out string locationData)
        {
            locationType = LocationType.Unknown;
            locationData = string.Empty;
            if (string.IsNullOrEmpty(location))
            {
                return;
            }

            // Only the first separator splits, so the data may hold '|': "inspace|Team
            // room|ownerId" keeps "Team room|ownerId".
            int index = location.IndexOf(SEPARATOR);
            string kind = index >= 0 ? location.Substring(0, index) : location;
            locationData = index >= 0 ? location.Substring(index + 1) : string.Empty;

            // Exact, case-sensitive match, including the trailing underscore of AT_HOME; any other
            // kind, or a string with no separator, gives Unknown.
            switch (kind)
            {
                case AT_HOME:
                    locationType = LocationType.AtHome;
                    break;
                case IN_SPACE:
                    locationType = LocationType.Space;
                    break;
                case IN_MEETING:
                    locationType = LocationType.Meeting;
                    break;
                default:
                    locationType = LocationType.Unknown;
                    break;
            }
        }

        private static string GetKindString(LocationType locationType)
        {
            switch (locationType)
            {
                case LocationType.AtHome:
                    return AT_HOME;
                case LocationType.Space:
                    return IN_SPACE;
                case LocationType.Meeting:
                    return IN_MEETING;
                default:
                    return UNKNOWN;
            }
        }
    }
}
