using CommonComponent;

namespace VRMeeting.Events.ControllerModel
{
    /// <summary> The app's model of a controller was created. </summary>
    public class OnControllerModelCreate
    {
        /// <summary>
        /// global:: is needed because inside the namespace VRMeeting.Events.ControllerModel, the
        /// name ControllerModel would resolve to that namespace.
        /// </summary>
        public readonly global::VRMeeting.ControllerModel controllerModel;
        public readonly VRControllerRenderModelType renderModelType;
        public readonly bool isRight;

        public OnControllerModelCreate(global::VRMeeting.ControllerModel controllerModel, VRControllerRenderModelType renderModelType, bool isRight)
        {
            this.controllerModel = controllerModel;
            this.renderModelType = renderModelType;
            this.isRight = isRight;
        }
    }
}
