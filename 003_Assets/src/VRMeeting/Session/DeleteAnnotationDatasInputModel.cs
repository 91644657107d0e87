using System;

namespace VRMeeting.Session
{
    // Request body: delete several annotations of a room at once.
    [Serializable]
    public class DeleteAnnotationDatasInputModel
    {
        /// <summary>
        /// Annotations are deleted by numeric ids, not by the guid that GetDataByGuid matches.
        /// </summary>
        public long[] ids;
        public string token;
    }
}
