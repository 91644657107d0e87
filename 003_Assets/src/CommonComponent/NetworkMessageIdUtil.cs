namespace CommonComponent
{
    /// <summary>
    /// Ranges of the network message ids: below 200 the unreliable ones (sent as Photon events, whose codes
    /// stop at 200), 200 to 999 the common multiplayer messages, from 1000 the app's own messages.
    /// </summary>
    public static class NetworkMessageIdUtil
    {
        public const int CommonMultiplayerMessageBegin = 200;
        public const int AppMessageBegin = 1000;

        public static bool IsCommonUnreliableMultiplayerMessage(int messageId)
        {
            // Negative ids fall in no range.
            return messageId >= 0 && messageId < CommonMultiplayerMessageBegin;
        }

        public static bool IsCommonMultiplayerMessage(int messageId)
        {
            return messageId >= CommonMultiplayerMessageBegin && messageId < AppMessageBegin;
        }

        public static bool IsAppMessage(int messageId)
        {
            // There is no upper bound: every id from 1000 up counts.
            return messageId >= AppMessageBegin;
        }

        /// <summary> Whether an event code is one of the unreliable messages (not one of Photon's own events). </summary>
        public static bool UnreliableMessageFilter(byte eventCode)
        {
            // A byte code runs 0 to 255, so codes 200 to 255 are rejected here.
            return IsCommonUnreliableMultiplayerMessage(eventCode);
        }
    }
}
