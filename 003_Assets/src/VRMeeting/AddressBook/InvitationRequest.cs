/*
 * Serializable data shapes for an invitation message. An outer request holds a type code and a
 * payload of initiator and responder identity and profile fields, and a payload subclass presets
 * the payload's own type code.
 */
using UnityEngine;
using VRMeeting.AddressBook;

namespace VRMeeting.AddressBook
{
    [System.Serializable]
    public class InvitationRequest
    {
        public int invitationType;
        public InvitationBasicData requestData;
    }
    [System.Serializable]
    public class InvitationBasicData
    {
        public string initiatorRtmClientId;
        public string initiatorDisplayName;
        public string initiatorBRARIBEXAccountId;
        public string responderBRARIBEXAccountId;
        public string initiatorPublicId;
        public string initiatorAvatarIndex;
        public string initiatorAvatarId;
        public string initiatorCommunityPreferredName;
        public string responderCommunityPreferredName;
        public string initiatorHeadIconUrl;
        public string initiatorfriendsDisplayName;
        public int invitationType;
    }
    [System.Serializable]
    public class JoinFriendHomeRequestData: InvitationBasicData
    {
        public JoinFriendHomeRequestData()
        {
            // Sets only the payload's invitationType. The outer InvitationRequest.invitationType
            // is a separate field, which stays at its default of 0 unless set elsewhere.
            this.invitationType = 1;
        }
    }
}
