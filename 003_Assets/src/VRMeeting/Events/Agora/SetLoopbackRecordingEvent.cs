namespace VRMeeting.Events.Agora
{
    /// <summary>
    /// Asks to turn loopback recording on or off, as given by isEnable.
    /// </summary>
    public class SetLoopbackRecordingEvent
    {
        public readonly bool isEnable;

        public SetLoopbackRecordingEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }
}
