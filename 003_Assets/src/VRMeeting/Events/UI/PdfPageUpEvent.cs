/*
 * Empty type, so receivers act on its type.
 */
namespace VRMeeting.Events.UI
{
    public class PdfPageUpEvent
    {
        public PdfPageUpEvent()
        {
        }
    }
}
