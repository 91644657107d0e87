namespace VRMeeting.AddressBook
{
    // Ids of the messages sent on the invitation channel (InvitationChannelMessage.messageId).
    public enum InvitationSyncChannelMessageId
    {
        /// <summary>
        /// Default of the enum; a message id that was never set reads as this.
        /// </summary>
        None = 0,
        // Room status of the inviter (current users and capacity), sent to the invited friends.
        StatusUpdate = 1,
    }
}
