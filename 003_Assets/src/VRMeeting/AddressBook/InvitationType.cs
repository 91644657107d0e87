/*
 * Kinds of invitation; None comes first, so it is the default value.
 */
namespace VRMeeting.AddressBook
{
    public enum InvitationType
    {
        None,
        JoinFriendHome,
        InstantInvite,
        MultipleInvite
    }
}
