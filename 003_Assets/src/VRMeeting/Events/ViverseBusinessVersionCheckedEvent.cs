namespace VRMeeting.Events
{
    public class ViverseBusinessVersionCheckedEvent
    {
        public readonly BasicVersionMetaInfo versionMetaInfo;

        /// <summary>
        /// The value is stored as passed; no null check is made.
        /// </summary>
        public ViverseBusinessVersionCheckedEvent(BasicVersionMetaInfo versionInfo)
        {
            versionMetaInfo = versionInfo;
        }
    }
}
