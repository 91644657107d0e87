namespace VRMeeting.ViverseHomeUI.Events
{
    // Answer of ViverseQueryPodStatusEvent.
    public class ViverseReturnPodStatusEvent
    {
        /// <summary>
        /// Carries no goId, only whether the queried pod exists.
        /// </summary>
        public readonly bool isPodExist;

        public ViverseReturnPodStatusEvent(bool inIsPodExist)
        {
            isPodExist = inIsPodExist;
        }
    }
}
