using System;

namespace VRMeeting
{
    // Request body: read an annotation text file of the room.
    [Serializable]
    public class GetAnnotationTxtInputData
    {
        /// <summary>
        /// Field names become the keys of the serialized body; renaming one changes the request.
        /// </summary>
        public string belongRoomToken;
        public string filename;
    }
}
