namespace VRMeeting.Table
{
    public enum TableShape
    {
        NotDefined = 0,
        Universal,
        Custom,
    };

    public enum TableSize
    {
        NotDefined = 0,
        Small,
        Medium,
        Large,
        Auditorium,
        Custom,
    };
}
