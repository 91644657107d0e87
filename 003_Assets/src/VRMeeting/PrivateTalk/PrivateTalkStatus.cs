/*
 * States of a private talk, from Disabled (0) through invite, start, hold and disconnect.
 */
namespace VRMeeting.PrivateTalk
{
    public enum PrivateTalkStatus
    {
        Disabled,
        WaitingForResponse,
        ReceivedInvite,
        RejectedPrivateTalk,
        StartPrivateTalk,
        HoldPrivateTalk,
        ChannelDisconnected,
        BeingHeldPrivateTalk
    }
}
