namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many annotations I published. </summary>
    public class PDSReturnPublishedSelfAnnotationNumEvent
    {
        public readonly int number;

        public PDSReturnPublishedSelfAnnotationNumEvent(int number)
        {
            this.number = number;
        }
    }
}
