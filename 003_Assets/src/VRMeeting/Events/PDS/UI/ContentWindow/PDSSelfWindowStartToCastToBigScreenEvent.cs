namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> One of my windows started to be cast to a big screen. </summary>
    public class PDSSelfWindowStartToCastToBigScreenEvent
    {
        /// <summary>
        /// Opens a cast that PDSSelfWindowEndToCastToBigScreenEvent closes with the same id and
        /// screen.
        /// </summary>
        public readonly int gameObjId;
        public readonly int screenIndex;

        public PDSSelfWindowStartToCastToBigScreenEvent(int gameObjId, int screenIndex)
        {
            this.gameObjId = gameObjId;
            this.screenIndex = screenIndex;
        }
    }
}
