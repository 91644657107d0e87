/*
 * Carries a device name string, devName, for local mic setup; it is readonly.
 */
namespace VRMeeting.Events.LocalMic
{
    public class LocalMicSetupEvent
    {
        public readonly string devName;

        public LocalMicSetupEvent(string devName)
        {
            this.devName = devName;
        }
    }
}
