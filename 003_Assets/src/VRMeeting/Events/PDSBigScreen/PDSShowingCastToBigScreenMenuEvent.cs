namespace VRMeeting.Events.PDSBigScreen
{
    /// <summary> The cast to big screen menu of a window is showing. </summary>
    public class PDSShowingCastToBigScreenMenuEvent
    {
        /// <summary>
        /// Names the object by an int id rather than by reference.
        /// </summary>
        public readonly int gameObjId;

        public PDSShowingCastToBigScreenMenuEvent(int gameObjId)
        {
            this.gameObjId = gameObjId;
        }
    }
}
