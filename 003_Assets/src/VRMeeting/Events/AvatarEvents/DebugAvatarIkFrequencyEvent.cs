namespace VRMeeting.Events.AvatarEvents
{
    public class DebugAvatarIkFrequencyEvent
    {
        public readonly bool enabledAutoFrequencyAdjust;
        public readonly int specifiedIkFrequency;

        /// <summary>
        /// autoDetect fills enabledAutoFrequencyAdjust and frameCount fills specifiedIkFrequency;
        /// the names differ.
        /// </summary>
        public DebugAvatarIkFrequencyEvent(bool autoDetect, int frameCount)
        {
            enabledAutoFrequencyAdjust = autoDetect;
            specifiedIkFrequency = frameCount;
        }
    }
}
