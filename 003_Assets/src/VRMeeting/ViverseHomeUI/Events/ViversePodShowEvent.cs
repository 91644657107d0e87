namespace VRMeeting.ViverseHomeUI.Events
{
    // Asks the portal device to show a pod at a positioner, or to hide the pod of a game object.
    public class ViversePodShowEvent
    {
        /// <summary>
        /// When show is true, positioner says where the pod goes. goId names the game object whose
        /// pod is meant.
        /// </summary>
        public readonly bool show;
        public readonly ViversePodPositioner positioner;
        public readonly int goId;

        public ViversePodShowEvent(bool inShow, ViversePodPositioner inPositioner, int inGoId)
        {
            show = inShow;
            positioner = inPositioner;
            goId = inGoId;
        }
    }
}
