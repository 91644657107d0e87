using System;

namespace VRMeeting
{
    // Content of an annotation text file.
    [Serializable]
    public class AnnotationTxtData
    {
        /// <summary>
        /// The whole text of the file is kept as one string.
        /// </summary>
        public string contents;
    }
}
