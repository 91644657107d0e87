/*
 * Message asking to show or hide a canvas identified by an integer UI id; isShow defaults to true.
 */
namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeCanvasDisplayEvent{
        public readonly int uiId;
        public readonly bool isShow;

        /// <summary>
        /// Each CanvasType value is cast from ViewerModeCanvasUiId, so a typed value converts to
        /// the same integer id.
        /// </summary>
        public enum CanvasType{
            BasicInfoCanvas = (int)VRMeeting.NoneVR.UICanvas.ViewerModeCanvasUiId.BasicInfoCanvas,
        }

        public ViewerModeCanvasDisplayEvent(int uiId, bool isShow = true){
            this.uiId = uiId;
            this.isShow = isShow;
        }

        /// <summary>
        /// Casts the CanvasType to int and chains to the int constructor, so both paths fill uiId
        /// and isShow the same way.
        /// </summary>
        public ViewerModeCanvasDisplayEvent(CanvasType canvasType, bool isShow = true) : this((int)canvasType, isShow){
        }
    }
}
