namespace VRMeeting.NewLobby.Events
{
    // The calibration found the user's height out of the allowed range (isInvalid) or back in it.
    public class DetectInvaildHeightEvent
    {
        public readonly bool isInvalid;

        /// <summary>
        /// Sent for both changes, so listeners must handle false as well as true.
        /// </summary>
        public DetectInvaildHeightEvent(bool isInvalid)
        {
            this.isInvalid = isInvalid;
        }
    }
}
