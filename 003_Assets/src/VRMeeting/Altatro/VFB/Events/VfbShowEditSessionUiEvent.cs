using UnityEngine;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the session ui to edit a session.
    public class VfbShowEditSessionUiEvent
    {
        public readonly Vector3 pos;
        public readonly Vector3 rot;
        public readonly DynamicSessionData data;
        /// <summary>
        /// Email addresses passed along with the session being edited. They are kept apart from
        /// data.
        /// </summary>
        public readonly string[] emails;

        public VfbShowEditSessionUiEvent(Vector3 inPos, Vector3 inRot, DynamicSessionData inData, string[] inEmails)
        {
            pos = inPos;
            rot = inRot;
            data = inData;
            emails = inEmails;
        }
    }
}
