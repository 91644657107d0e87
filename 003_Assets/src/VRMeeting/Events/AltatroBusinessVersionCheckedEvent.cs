/*
 * Event that carries a BasicVersionMetaInfo, set once in the constructor and readonly afterwards.
 */
namespace VRMeeting.Events
{
    public class AltatroBusinessVersionCheckedEvent
    {
        public readonly BasicVersionMetaInfo versionMetaInfo;

        public AltatroBusinessVersionCheckedEvent(BasicVersionMetaInfo versionInfo)
        {
            versionMetaInfo = versionInfo;
        }
    }
}
