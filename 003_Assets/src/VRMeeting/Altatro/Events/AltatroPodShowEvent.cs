using VRMeeting.ViverseHomeUI.Events;

namespace VRMeeting.Altatro.Events
{
    // Asks to show a pod at a positioner, or to hide the pod of a game object.
    public class AltatroPodShowEvent
    {
        public readonly bool show;
        public readonly ViversePodPositioner positioner;
        /// <summary>
        /// All three values are always set. Which of them matter depends on show.
        /// </summary>
        public readonly int goId;

        public AltatroPodShowEvent(bool inShow, ViversePodPositioner inPositioner, int inGoId)
        {
            show = inShow;
            positioner = inPositioner;
            goId = inGoId;
        }
    }
}
