namespace VRMeeting.Events.PDS
{
    /// <summary> The pod setting was turned on or off. </summary>
    public class PDSPodOnOffSettingChangedEvent
    {
        /// <summary>
        /// The new state of the pod setting after the change.
        /// </summary>
        public readonly bool isOn;

        public PDSPodOnOffSettingChangedEvent(bool isOn)
        {
            this.isOn = isOn;
        }
    }
}
