using System;

namespace VRMeeting.PDS.Tool.Annotation
{
    // Request body: who is editing the annotation (empty id = nobody).
    [Serializable]
    public class SetAnnotationEditingUserIdInputData
    {
        /// <summary>
        /// Identifies the annotation; the room token below scopes it.
        /// </summary>
        public string guid;
        public string belongRoomToken;
        public string editingUserId;
    }
}
