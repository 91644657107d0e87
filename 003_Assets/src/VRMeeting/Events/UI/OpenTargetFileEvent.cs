namespace VRMeeting.Events.UI {
    public class OpenTargetFileEvent {
        // Index of the test file in the file browser list.
        public enum EnumFileType {
            PdfImage = 0,
            PdfText,
            Video
        }

        /// <summary>
        /// Any int is accepted; nothing here limits it to EnumFileType's 0 to 2.
        /// </summary>
        public readonly int fileIdx;

        public OpenTargetFileEvent(int fileIdx) {
            this.fileIdx = fileIdx;
        }
    }
}
