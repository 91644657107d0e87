/*
 * Plain data holders for invitations: InvitationRequestData carries an invitee account and a
 * content string, and InvitationData records one invitation's channel, owner, timestamps, state,
 * result and the agora_rtm LocalInvitation.
 */
using agora_rtm;

namespace VRMeeting.AgoraRtm
{
    public class InvitationRequestData
    {
        public string inviteeAccount;
        public string invitationContent;
    }
    public class InvitationData
    {
        public enum InvitationState
        {
            idle,
            inviting,
            completed
        }

        public enum InvitationResult
        {
            none = 0,
            noResponse,
            accepted,
            declined,
            cancelled,
            failure
        }

        /// <summary>
        /// Fields are zero-initialised, so a new instance starts with state idle and result none,
        /// both enum value 0.
        /// </summary>
        public string inviteeAccount;
        public string channelId;
        public string channelOwnerId;
        public long startInviteTimestamp;
        public long expireTimestamp;
        public InvitationState invitationState;
        public InvitationResult invitationResult;
        public LocalInvitation localInvitation;
        public string invitationContent;
        public string spaceOwnerAccount;
    }
}
