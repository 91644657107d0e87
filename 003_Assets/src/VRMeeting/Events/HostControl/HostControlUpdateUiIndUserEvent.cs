/*
 * Carries a dictionary of HostControlIndividualUserData; the field is readonly, but the dictionary
 * stays mutable and is shared with whoever built the event.
 */
using System.Collections.Generic;

using VRMeeting.HostControl;

namespace VRMeeting.Events.HostControl
{
    public class HostControlUpdateUiIndUserEvent
    {
        public readonly Dictionary<string, HostControlIndividualUserData> individualUsersData;

        public HostControlUpdateUiIndUserEvent(Dictionary<string, HostControlIndividualUserData> inData)
        {
            individualUsersData = inData;
        }
    }
}
