/*
 * Carries one HostControlStatusData value in a readonly field, stored as the constructor receives
 * it.
 */
using VRMeeting.HostControl;

namespace VRMeeting.Events.HostControl
{
    public class HostControlUpdateUiRoomScaleBtnStatusEvent
    {
        public readonly HostControlStatusData statusData;

        public HostControlUpdateUiRoomScaleBtnStatusEvent(HostControlStatusData inData)
        {
            statusData = inData;
        }
    }
}
