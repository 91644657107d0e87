namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many windows I published. </summary>
    public class PDSReturnSelfPublishedWindowNumEvent
    {
        public readonly int number;

        public PDSReturnSelfPublishedWindowNumEvent(int number)
        {
            this.number = number;
        }
    }
}
