namespace VRMeeting.Events.Caption
{
    /// <summary>
    /// After creating or grabbing a caption, user should be able to edit the caption position by the pointer.
    /// </summary>
    public class CaptionEditPositionEvent
    {
        /// <summary>
        /// Carries no payload; neither the caption nor the pointer is part of the event.
        /// </summary>
        public CaptionEditPositionEvent()
        { }
    }
}
