namespace VRMeeting.Events.AppEvents
{
    /// <summary>
    /// Asks to check whether the app runs as the China SKU.
    /// </summary>
    public class CheckChinaSkuEvent
    {
    }
}
