namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeCanvasDisplayEvent{
        public readonly int uiId;
        public readonly bool isShow;

        public ViewerModeCanvasDisplayEvent(int uiId, bool isShow = true){
            this.uiId = uiId;
            this.isShow = isShow;
        }
    }
}
