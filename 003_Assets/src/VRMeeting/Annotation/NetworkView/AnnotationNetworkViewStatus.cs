using System;

namespace VRMeeting.Annotation.NetworkView
{
    /// <summary>
    /// Status of an annotation that another player grabs, sent with the grab trigger message.
    /// </summary>
    [Serializable]
    public class AnnotationNetworkViewStatus
    {
    }
}
