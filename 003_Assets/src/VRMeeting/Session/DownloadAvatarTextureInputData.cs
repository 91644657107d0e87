using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Request body to download an avatar texture (face or snapshot) of an account; resize 0 keeps the size.
    /// </summary>
    [Serializable]
    public class DownloadAvatarTextureInputData
    {
        /// <summary>
        /// This is capitalized, unlike tellemexId in RetrievePersonalInfoInputData; keep each as
        /// is.
        /// </summary>
        public string TellemexId;
        public int resize;
    }
}
