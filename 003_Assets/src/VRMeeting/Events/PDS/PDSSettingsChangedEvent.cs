namespace VRMeeting.Events.PDS
{
    /// <summary> A setting was changed; newSettingValue holds the new value (bool, int, string or enum, by setting). </summary>
    public class PDSSettingsChangedEvent
    {
        public readonly SettingsItemId settingItemId;
        /// <summary>
        /// Boxed as object, so handlers must cast it to the type that settingItemId implies.
        /// </summary>
        public readonly object newSettingValue;

        public PDSSettingsChangedEvent(SettingsItemId settingItemId, object newSettingValue)
        {
            this.settingItemId = settingItemId;
            this.newSettingValue = newSettingValue;
        }
    }
}
