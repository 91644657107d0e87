namespace VRMeeting.RecordMemory
{
    /// <summary>
    /// Asks the stack ui device for its content window texture memory records; it answers with ReceiveContentWindowTextureMemoryUsageListEvent.
    /// </summary>
    public class GetContentWindowTextureMemoryUsageListEvent
    {
    }
}
