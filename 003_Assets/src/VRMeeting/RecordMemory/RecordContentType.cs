/*
 * Kinds of recorded content: content window pictures, PDFs, movies, or decoration pictures.
 */
namespace VRMeeting.RecordMemory
{
    public enum RecordContentType
    {
        None,
        contentWindowPic,
        decorationPic,
        contentWindowPdf,
        contentWindowMov,
    }
}
