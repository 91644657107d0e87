namespace VRMeeting.Events.PersonalMusic
{
    /// <summary>
    /// A request to pause the personal music; it carries only who asked.
    /// </summary>
    public class PersonalMusicPauseEvent
    {
        // Who asks (e.g. a tutorial), for the log
        public readonly string requester;

        public PersonalMusicPauseEvent(string requester)
        {
            this.requester = requester;
        }
    }
}
