using System.Collections.Generic;
using VRMeeting.NoneVR;

namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// The office list was read again (or edited): the personal offices it now holds.
    /// </summary>
    public class PersonalOfficeListUpdateEvent
    {
        public List<PersonalOfficeRoomInfo> officeRoomInfoList;

        /// <summary>
        /// Holds the caller's list, not a copy, so later changes to it show here.
        /// </summary>
        public PersonalOfficeListUpdateEvent(List<PersonalOfficeRoomInfo> inOfficeRoomInfoList)
        {
            officeRoomInfoList = inOfficeRoomInfoList;
        }
    }
}
