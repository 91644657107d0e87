namespace VRMeeting.Events.PDS.UI
{
    /// <summary> An annotation asks to be published. </summary>
    public class PDSAnnotationRequestPublishEvent
    {
        /// <summary>
        /// Carries no data, so it does not say which annotation is asking.
        /// </summary>
        public PDSAnnotationRequestPublishEvent()
        {
        }
    }
}
