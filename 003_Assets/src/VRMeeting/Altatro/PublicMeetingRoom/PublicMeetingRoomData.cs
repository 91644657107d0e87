using System;

namespace VRMeeting.Altatro.PublicMeetingRoom
{
    // A public space as the server lists it. Times are unix seconds.
    [Serializable]
    public class PublicMeetingRoomData
    {
        public long id;
        public string roomId;
        public string roomToken;
        public string topic;
        public string desc;
        public string orgId;
        public string orgMeetingType;
        // Building id of the container the space belongs to.
        public string belongToContainer;
        public string hostCode;
        public string partCode;
        public string coverImgS3Key;
        public string thumbnailImg0S3Key;
        public string thumbnailImg1S3Key;
        public string thumbnailImg2S3Key;
        public string thumbnailImg3S3Key;
        /// <summary>
        /// An openEndTime of 9999999999 is read by the bulletin as "no end": only the start is
        /// shown. Several entries can share one roomToken.
        /// </summary>
        public long openStartTime;
        public long openEndTime;
        public bool isOpen;
        public long visited;
        public bool recommend;
        public long recommendRank;
    }
}
