namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> One of my windows stopped being cast to a big screen. </summary>
    public class PDSSelfWindowEndToCastToBigScreenEvent
    {
        /// <summary>
        /// Carries the same id and screen pair as the start event, so handlers can match the two.
        /// </summary>
        public readonly int gameObjId;
        public readonly int screenIndex;

        public PDSSelfWindowEndToCastToBigScreenEvent(int gameObjId, int screenIndex)
        {
            this.gameObjId = gameObjId;
            this.screenIndex = screenIndex;
        }
    }
}
