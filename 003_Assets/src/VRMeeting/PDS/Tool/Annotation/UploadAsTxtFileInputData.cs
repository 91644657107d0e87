using System;

namespace VRMeeting.PDS.Tool.Annotation
{
    // Request body: save the annotation as a text file in the room's files.
    [Serializable]
    public class UploadAsTxtFileInputData
    {
        /// <summary>
        /// Same annotation id plus room token pair as the editing-user request.
        /// </summary>
        public string guid;
        public string belongRoomToken;
    }
}
