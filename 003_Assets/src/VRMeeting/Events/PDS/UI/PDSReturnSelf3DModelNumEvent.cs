namespace VRMeeting.Events.PDS.UI
{
    /// <summary> How many 3D models I placed. </summary>
    public class PDSReturnSelf3DModelNumEvent
    {
        public readonly int number;

        public PDSReturnSelf3DModelNumEvent(int number)
        {
            this.number = number;
        }
    }
}
