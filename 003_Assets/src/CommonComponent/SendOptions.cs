namespace CommonComponent
{
    /// <summary> How a message is sent: a resent message keeps the ack id of its first sending. </summary>
    public class SendOptions
    {
        /// <summary>
        /// A new SendOptions holds false and 0, which describes a first sending.
        /// </summary>
        public bool isResentMessage;
        public int resentMessageAckId;
    }
}
