using VRMeeting.Data;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Session;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        // Answer of the get/set/clear content room data requests.
        public delegate void AccessRoomDataRequestCb(RequestRoomDataEvent inData);

        // Answer of the get avatar data requests: the avatar data and the avatar key of the account.
        public delegate void AvatarDataAndKeyDelegate(string inAvatarData, string inAvatarKey);

        // Answer of the cloud storage access check: whether the account may use the cloud storage.
        public delegate void CheckCloudStorageAccessDelegate(bool inIsGranted);

        // Answer of the get uploaded size request.
        public delegate void GetUploadedSizeDelegate(GetUploadedSizeResponseData inData);

        // Answer of the retrieve private special rooms request (null when there is none).
        public delegate void RetrievePrivateSpecialRoomsCb(SpecialRoomDatas inData);

        // Answers of the get content room pdf requests (null when no pdf is shared).
        public delegate void GetContentRoomPdfCb(PdfFileData inData);
        /// <summary>
        /// Same requests, but the answer carries the pdf data of every screen together instead of a
        /// single pdf, so one answer covers all screens.
        /// </summary>
        public delegate void GetContentRoomPdfWithScreenIndexCb(PdfFileDataForAllScreens inData);
    }
}
