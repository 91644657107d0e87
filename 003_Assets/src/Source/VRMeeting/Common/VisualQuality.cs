namespace VRMeeting
{
    public enum VisualQuality
    {
        Low = 0,
        Mid,
        High,
        Size
    }
}
