namespace CommonComponent
{
    /// <summary> Who a network message is sent to. </summary>
    public enum NetworkTargets
    {
        /// <summary>
        /// The values travel as ints in RpcSynMessage and are cast back on receipt, so their order
        /// is part of the message.
        /// </summary>
        ALL = 0,
        OTHERS,
        SPECIFIC_PLAYER,
    }
}
