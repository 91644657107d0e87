namespace VRMeeting.Events.UI {
    public class OpenTargetFileEvent {
        public readonly int fileIdx;

        public OpenTargetFileEvent(int fileIdx) {
            this.fileIdx = fileIdx;
        }
    }
}
