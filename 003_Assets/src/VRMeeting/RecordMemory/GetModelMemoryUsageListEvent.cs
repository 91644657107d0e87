namespace VRMeeting.RecordMemory
{
    /// <summary>
    /// Asks the model viewing device for its model memory records; it answers with ReceiveModelMemoryUsageListEvent.
    /// </summary>
    public class GetModelMemoryUsageListEvent
    {
    }
}
