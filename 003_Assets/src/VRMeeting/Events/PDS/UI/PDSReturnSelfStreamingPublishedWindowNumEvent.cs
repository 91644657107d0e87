namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many streaming windows I published. </summary>
    public class PDSReturnSelfStreamingPublishedWindowNumEvent
    {
        public readonly int number;

        public PDSReturnSelfStreamingPublishedWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
