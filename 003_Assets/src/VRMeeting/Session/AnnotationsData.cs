using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// All annotations of a meeting room, as the backend answers them.
    /// </summary>
    [Serializable]
    public class AnnotationsData
    {
        public SingleAnnotationData[] annotations;

        /// <summary>
        /// Returns the first annotation with this guid and skips null entries. Returns null when
        /// annotations is null, when guid is null or empty, or when nothing matches.
        /// </summary>
        public SingleAnnotationData GetDataByGuid(string guid)
        {
            if (annotations == null || string.IsNullOrEmpty(guid))
            {
                return null;
            }

            for (int i = 0; i < annotations.Length; i++)
            {
                if (annotations[i] != null && annotations[i].guid == guid)
                {
                    return annotations[i];
                }
            }
            return null;
        }
    }
}
