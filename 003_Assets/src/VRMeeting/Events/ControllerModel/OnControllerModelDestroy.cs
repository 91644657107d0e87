namespace VRMeeting.Events.ControllerModel
{
    /// <summary> The app's model of a controller was destroyed (it is set up again). </summary>
    public class OnControllerModelDestroy
    {
        /// <summary>
        /// global:: keeps ControllerModel from resolving to this event's own namespace.
        /// </summary>
        public readonly global::VRMeeting.ControllerModel controllerModel;
        public readonly bool isRight;

        public OnControllerModelDestroy(global::VRMeeting.ControllerModel controllerModel, bool isRight)
        {
            this.controllerModel = controllerModel;
            this.isRight = isRight;
        }
    }
}
