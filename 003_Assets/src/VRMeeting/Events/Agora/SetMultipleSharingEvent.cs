namespace VRMeeting.Events.Agora
{
    /// <summary>
    /// Asks to turn multiple sharing on or off, as given by isOn.
    /// </summary>
    public class SetMultipleSharingEvent
    {
        public readonly bool isOn;

        public SetMultipleSharingEvent(bool isOn)
        {
            this.isOn = isOn;
        }
    }
}
