using VRMeeting.Session;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        // Answer of the get/set content room presenter requests.
        public delegate void AccessRoomPrenseterDataRequestCb(PresenterAndWebViewOwnerData inData);

        // Answer of the free user remaining/consume usage requests.
        public delegate void FreeUserRemainingUsageDelegate(FreeUserRemaingUsageData inData);
    }
}
