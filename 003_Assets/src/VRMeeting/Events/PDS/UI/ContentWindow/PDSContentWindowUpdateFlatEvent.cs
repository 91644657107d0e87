namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary> A published window was made flat or curved. </summary>
    public class PDSContentWindowUpdateFlatEvent
    {
        /// <summary>
        /// Identifies the window by a guid string, unlike events that use int instance ids.
        /// </summary>
        public readonly string guid;
        public readonly bool isFlat;

        public PDSContentWindowUpdateFlatEvent(string guid, bool isFlat)
        {
            this.guid = guid;
            this.isFlat = isFlat;
        }
    }
}
