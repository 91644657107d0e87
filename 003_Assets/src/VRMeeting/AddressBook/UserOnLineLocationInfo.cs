using FriendGraph;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Users;

namespace VRMeeting.AddressBook
{
    // A user's online status and location as the service sends them, and parsed.
    public class UserOnLineLocationInfo
    {
        public string Iri;
        public string OnlineStatus;
        public string OnlineLocation;
        public string OnlineLocationUrl;

        public LocationType parsedLocationType = LocationType.Unknown;
        public string parsedLocationData = string.Empty;
        public UserStatus parsedStatusType = UserStatus.Offline;

        public UserOnLineLocationInfo()
        {
        }

        /// <summary>
        /// A null status leaves the defaults: Unknown location, empty location data and Offline.
        /// The parsed fields are computed only here, so later changes to the raw fields do not
        /// update them.
        /// </summary>
        public UserOnLineLocationInfo(IUserHeartBeatStatus status)
        {
            if (status == null)
            {
                return;
            }
            Iri = status.Iri;
            OnlineStatus = status.OnlineStatus;
            OnlineLocation = status.OnlineLocation;
            OnlineLocationUrl = status.OnlineLocationUrl;
            UserLocationUtils.GetUserLocation(OnlineLocation, out parsedLocationType, out parsedLocationData);
            parsedStatusType = UserStatusUtils.GetStatusType(OnlineStatus);
        }
    }
}
