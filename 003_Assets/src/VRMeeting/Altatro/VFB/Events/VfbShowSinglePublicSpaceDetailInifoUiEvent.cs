using VRMeeting.Altatro.PublicMeetingRoom;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the detail ui of one public space.
    public class VfbShowSinglePublicSpaceDetailInifoUiEvent
    {
        public readonly PublicMeetingRoomData data;
        public readonly PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi;
        /// <summary>
        /// With fromUi BULLETIN, false makes Back return to the personal office panel instead of
        /// the list.
        /// </summary>
        public readonly bool isFromPublicSpaceListUi;

        public VfbShowSinglePublicSpaceDetailInifoUiEvent(PublicMeetingRoomData inData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi, bool inIsFromPublicSpaceListUi)
        {
            data = inData;
            fromUi = inFromUi;
            isFromPublicSpaceListUi = inIsFromPublicSpaceListUi;
        }
    }
}
