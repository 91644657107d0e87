using FriendGraph;
using FriendGraph.Business;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary> Look-ups of users of the address book (friends, chat members, org members). </summary>
    public static partial class AddressBookCommonUtils
    {
        /// <summary> Whether the user belongs to an organization of the business community. </summary>
        public static bool HasOrganization(IBusinessUser inUser)
        {
            // A null user, null OrgIds or an empty OrgIds all count as having no organization.
            return null != inUser && null != inUser.OrgIds && inUser.OrgIds.Length > 0;
        }

        /// <summary> The friend that an invitation was sent to (the invitee account is the friend's preferred user name). </summary>
        public static IUserRelationship GetUserRelationshipData(InvitationData inInvitation)
        {
            // Returns null if the invitation, the invitee account or the data manager is missing.
            if (null == inInvitation || string.IsNullOrEmpty(inInvitation.inviteeAccount) || null == VRMeetingAddressBookDataManager.instance)
            {
                return null;
            }
            return VRMeetingAddressBookDataManager.instance.GetFriendByPreferredName(inInvitation.inviteeAccount);
        }

        public static IBusinessUser GetChatBusinessUserByIri(IBusinessChat inChat, string inIri)
        {
            if (null == inChat || null == inChat.Member || null == inChat.Member.Data || string.IsNullOrEmpty(inIri))
            {
                return null;
            }
            // Returns the first member with this Iri; null entries in the member list are skipped.
            return inChat.Member.Data.Find(user => null != user && user.Iri == inIri);
        }

        public static IBusinessUser GetChatBusinessUserByName(IBusinessChat inChat, string inName)
        {
            if (null == inChat || null == inChat.Member || null == inChat.Member.Data || string.IsNullOrEmpty(inName))
            {
                return null;
            }
            // A match on either the nickname or the name counts, and the first hit wins.
            return inChat.Member.Data.Find(user => null != user && (user.NickName == inName || user.Name == inName));
        }

        /// <summary> A chat member, looked up in the members of the organization of the chat list. </summary>
        public static IBusinessUser GetChatBusinessUserByOrgMembers(IBusinessChat inChat, string inIri)
        {
            // Org members are checked first, and the chat's own members only when none matches. If
            // the org member list is null, null is returned without checking the chat.
            if (string.IsNullOrEmpty(inIri) || null == AddressBookChatListController.sOrgMembers)
            {
                return null;
            }
            foreach (var member in AddressBookChatListController.sOrgMembers)
            {
                if (null != member && member.Iri == inIri)
                {
                    return member;
                }
            }
            return GetChatBusinessUserByIri(inChat, inIri);
        }
    }
}
