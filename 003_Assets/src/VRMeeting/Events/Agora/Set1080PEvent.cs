namespace VRMeeting.Events.Agora
{
    /// <summary>
    /// Asks to turn 1080p on or off, as given by isOn.
    /// </summary>
    public class Set1080PEvent
    {
        public readonly bool isOn;

        public Set1080PEvent(bool isOn)
        {
            this.isOn = isOn;
        }
    }
}
