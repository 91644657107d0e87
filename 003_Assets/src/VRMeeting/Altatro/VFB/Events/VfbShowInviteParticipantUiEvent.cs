using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the invite participant ui.
    public class VfbShowInviteParticipantUiEvent
    {
        public readonly string orgId;
        public readonly string spaceId;
        public readonly string spaceName;
        /// <summary>
        /// Session input gathered before this step, carried unchanged into the invite ui.
        /// </summary>
        public readonly DynamicSessionDataWithMultiDay addDynamicSessionInputData;
        /// <summary>
        /// Id of the session being edited. It is a long, matching the session id type used by the
        /// sender.
        /// </summary>
        public readonly long editingSessionId;
        /// <summary>
        /// Tells the invite ui whether a reminder email must go out for this session.
        /// </summary>
        public readonly bool needToSendReminderEmail;
        public readonly Vector3 pos;
        public readonly Vector3 rot;

        public VfbShowInviteParticipantUiEvent(string inOrgId, string inSpaceId, string inSpaceName, DynamicSessionDataWithMultiDay inAddDynamicSessionInputData, long inEditingSessionId, bool inNeedToSendReminderEmail, Vector3 inPos, Vector3 inRot)
        {
            orgId = inOrgId;
            spaceId = inSpaceId;
            spaceName = inSpaceName;
            addDynamicSessionInputData = inAddDynamicSessionInputData;
            editingSessionId = inEditingSessionId;
            needToSendReminderEmail = inNeedToSendReminderEmail;
            pos = inPos;
            rot = inRot;
        }
    }
}
