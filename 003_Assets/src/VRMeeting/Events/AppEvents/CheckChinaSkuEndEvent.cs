namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Sent when the China SKU check is done.
    /// </summary>
    public class CheckChinaSkuEndEvent
    {
    }
}
