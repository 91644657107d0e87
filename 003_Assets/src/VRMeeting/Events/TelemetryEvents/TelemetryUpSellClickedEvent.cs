/*
 * Carries one action string; the two constants are ready-made values, but the constructor accepts
 * any string.
 */
namespace VRMeeting.Events.TelemetryEvents
{
    public class TelemetryUpSellClickedEvent
    {
        public const string upSellActionLearnMore = "Learn more";
        public const string upSellActionNotRightNow = "Not right now";

        public readonly string upSellAction;

        public TelemetryUpSellClickedEvent(string upSellAction)
        {
            this.upSellAction = upSellAction;
        }

    }
}
