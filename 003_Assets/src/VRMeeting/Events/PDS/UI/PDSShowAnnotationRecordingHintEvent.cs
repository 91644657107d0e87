using CommonComponent;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Shows or hides the annotation recording hint on a hand. </summary>
    public class PDSShowAnnotationRecordingHintEvent
    {
        public readonly bool show;
        /// <summary>
        /// Only the hint on this hand is shown or hidden. The event names just one hand.
        /// </summary>
        public readonly Hand hand;

        public PDSShowAnnotationRecordingHintEvent(bool show, Hand hand)
        {
            this.show = show;
            this.hand = hand;
        }
    }
}
