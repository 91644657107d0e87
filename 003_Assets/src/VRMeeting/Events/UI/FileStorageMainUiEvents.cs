using System;
using VRMeeting.Session;

namespace VRMeeting.Events.UI
{
    // Events of the file storage main menu.
    public static class FileStorageMainUiEvents
    {
        // The join button of a file room was clicked: carries the room that the backend answered to the join request.
        [Serializable]
        public class JoinFileRoomBtnClickEvent : FileRoomData
        {
        }
    }
}
