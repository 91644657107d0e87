using VRMeeting.Altatro.Portal;

namespace VRMeeting.Altatro.Events
{
    // Carries the deeplink settings to the posters of the room.
    public class AltatroRequestUpdateDeeplinkSettingsEvent
    {
        /// <summary>
        /// Held by reference, so every listener gets the same settings object.
        /// </summary>
        public readonly AltatroHomeDeeplinkSettingsModel settings;

        public AltatroRequestUpdateDeeplinkSettingsEvent(AltatroHomeDeeplinkSettingsModel inSettings)
        {
            settings = inSettings;
        }
    }
}
