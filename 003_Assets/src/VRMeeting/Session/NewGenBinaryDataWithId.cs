using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Binary data (avatar file or snapshot) to upload for an avatar, sent as a form.
    /// </summary>
    [Serializable]
    public class NewGenBinaryDataWithId
    {
        public long id;
        /// <summary>
        /// Raw bytes for the form; filename names the uploaded file.
        /// </summary>
        public byte[] BinaryData;
        public string filename;
    }
}
