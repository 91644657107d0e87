namespace VRMeeting.Events.PersonalMusic
{
    /// <summary>
    /// A request to play the personal music; it carries only who asked.
    /// </summary>
    public class PersonalMusicPlayEvent
    {
        // Who asks (e.g. a tutorial), for the log
        public readonly string requester;

        public PersonalMusicPlayEvent(string requester)
        {
            this.requester = requester;
        }
    }
}
