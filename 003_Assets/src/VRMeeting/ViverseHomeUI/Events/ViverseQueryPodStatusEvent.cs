namespace VRMeeting.ViverseHomeUI.Events
{
    // Asks whether the pod of the given game object exists.
    public class ViverseQueryPodStatusEvent
    {
        /// <summary>
        /// Id of the game object whose pod is asked about. The answer comes as a
        /// ViverseReturnPodStatusEvent.
        /// </summary>
        public readonly int goId;

        public ViverseQueryPodStatusEvent(int inGoId)
        {
            goId = inGoId;
        }
    }
}
