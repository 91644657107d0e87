using CommonComponent;
using VRMeeting.Session;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// Tells where the user is (a meeting, own or other's personal office, own AR personal space)
    /// from the room the user joined and the headset.
    /// </summary>
    public class PDSLocationInfoMenuService
    {
        /// <summary>
        /// Personal office is tested before the AR personal flag, so a room flagged as both counts
        /// as an office. A missing manager, session or room reads as SyncMeeting.
        /// </summary>
        public LocationType GetLocationDeviceType()
        {
            FileRoomData roomData = null;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData)
            {
                roomData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
            }

            if (null == roomData)
            {
                return LocationType.SyncMeeting;
            }

            if (roomData.isPersonalOffice)
            {
                if (!roomData.isHost)
                {
                    return LocationType.OtherPersonalOffice;
                }

                // A missing VRSystem counts as a non-Eyra headset.
                bool isEyra = null != VRSystem.instance && VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra;
                return isEyra ? LocationType.MyPersonalOfficeEyra : LocationType.MyPersonalOfficeNonEyra;
            }

            if (roomData.isPersonal && roomData.isHost)
            {
                return LocationType.MyARPersonal;
            }

            return LocationType.SyncMeeting;
        }
    }
}
