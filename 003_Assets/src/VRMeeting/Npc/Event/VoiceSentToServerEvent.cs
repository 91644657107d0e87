namespace VRMeeting.Npc.Event
{
    // The user's voice question was sent to the assistant service
    public class VoiceSentToServerEvent
    {
        /// <summary>
        /// Carries no data; receivers can react only to its arrival.
        /// </summary>
        public VoiceSentToServerEvent()
        {
        }
    }
}
