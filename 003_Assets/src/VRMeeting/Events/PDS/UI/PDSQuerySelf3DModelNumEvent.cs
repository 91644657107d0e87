namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks how many 3D models I placed. </summary>
    public class PDSQuerySelf3DModelNumEvent
    {
        /// <summary>
        /// No data. The type alone asks for my 3D model count.
        /// </summary>
        public PDSQuerySelf3DModelNumEvent()
        {
        }
    }
}
