/*
 * Opens the minimap with a disableInteraction flag, which is false when the argument is omitted.
 */
namespace VRMeeting.Events.Minimap
{
    public class OpenMinimapEvent
    {
        public readonly bool disableInteraction;

        public OpenMinimapEvent(bool disableInteraction = false)
        {
            this.disableInteraction = disableInteraction;
        }
    }
}
