using VRMeeting.Session;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        // Answer of the get presenter data of all big screens request.
        public delegate void AccessRoomPrenseterDatasRequestCb(PresenterAndWebViewOwnerDatas inData);

        // Answers of the get/set big screen state requests.
        public delegate void GetContentRoomBigScreenCb(BigScreenData inData);
        /// <summary>
        /// Answer with the states of all big screens in one BigScreenDatas, instead of a single
        /// BigScreenData.
        /// </summary>
        public delegate void GetContentRoomBigScreensCb(BigScreenDatas inData);
        public delegate void SetContentRoomBigScreenCb(BigScreenData inData);

        // Answers of the get/set extra (web view) big screen state requests.
        public delegate void GetContentRoomExtraBigScreenCb(BigScreenData inData);
        /// <summary>
        /// Same shape as the get answer: one BigScreenData for the extra screen.
        /// </summary>
        public delegate void SetContentRoomExtraBigScreenCb(BigScreenData inData);
    }
}
