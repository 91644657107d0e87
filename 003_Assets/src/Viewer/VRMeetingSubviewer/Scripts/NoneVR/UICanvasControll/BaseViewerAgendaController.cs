namespace VRMeeting.NoneVR
{
    public enum AgendaRoomStatus
    {
        Expire = 0,
        InProgress,
        NotStarted,
        NotDefine = 999
    }
}
