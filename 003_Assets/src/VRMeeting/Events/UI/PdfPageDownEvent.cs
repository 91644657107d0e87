/*
 * No fields, so the type alone is the message.
 */
namespace VRMeeting.Events.UI
{
    public class PdfPageDownEvent
    {
        public PdfPageDownEvent()
        {
        }
    }
}
