/*
 * Ids for the buttons on the new lobby landing screen, numbered implicitly from CalendarBtn at 0.
 */
namespace VRMeeting.NewLobby
{
    public enum NewLobbyLandingBtnType
    {
        CalendarBtn,

        LoginRoomBtn,

        AgendaBackToTodayBtn,
        BookMeetingBackToTodayBtn,

        BookMeetingBtn,

        CancelBookingMeetingBtn,
        QRCodeScanBtn,

        MenuBtn,
        AudioSettingBtn,
        SettingBtn,
        AvatarCreatorBtn, // Go to editor
        RecalibrateBtn,//ReCalibrate
        EditHeightBtn, //Static Height
        SignOutBtn,

        RoomLoginBtn,//confirm login
        CancelRoomLoadingBtn,

        StartMeetingBtn,//Go to Webview Page
        CreateMeetingBtn,
        CreateMeetingStartDateBtn,
        UpsellBtn,

        LobbyPersonalSpaceBtn,
        CancelSelectPersonalSpaceBtn,
        EnterPersonalSpaceBtn,

        SelfOfficeBtnClicked,

        JoinOfficeFailDBCancelBtn,
        OfficeListEditBtn,
        OfficeListDeleteBtn,
        OfficeListCancelBtn,

        CreateMeetingCancelBtn,
        RecurrentDevBtn,

        /// <summary>
        /// End follows the last button, so its value, 30, equals the number of buttons declared
        /// before it; adding a button above it raises End by one.
        /// </summary>
        End
    }
}
