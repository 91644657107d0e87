namespace VRMeeting.BigScreenState
{
    public enum BigScreenStateEnum
    {
        IMSharing,
        OtherSharing,
        NoSharing,
        Size
    }
}
