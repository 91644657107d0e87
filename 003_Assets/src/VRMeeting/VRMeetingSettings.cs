/*
 * Constant names for three kinds of saved note, screenshot images, speech-to-text files and issue
 * reports, each with a folder name, a file type name and an extension given without a dot.
 */
namespace VRMeeting
{
    public static class VRMeetingSettings
    {
        public const string ScreenCaptureNoteFolderName = "screenshot";
        public const string ScreenCaptureNoteFileTypeName = "Image";
        public const string ScreenCaptureNoteFileExtension = "png";

        public const string SpeechToTextNoteFolderName = "speechtext";
        public const string SpeechToTextNoteFileTypeName = "Speechtext";
        public const string SpeechToTextNoteFileExtension = "txt";

        public const string IssueReportFolderName = "IssueReport";
        public const string IssueReportFileTypeName = "IssueReport";
        public const string IssueReportFileExtension = "txt";
    }
}
