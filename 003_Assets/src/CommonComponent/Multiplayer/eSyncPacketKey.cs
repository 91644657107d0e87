namespace CommonComponent.Multiplayer
{
    /// <summary> Keys of the binary sync packet (one byte each). </summary>
    public enum eSyncPacketKey : byte
    {
        /// <summary>
        /// Values follow declaration order, e.g. tdCameraRig is 8. Inserting or reordering entries
        /// changes every later byte on the wire.
        /// </summary>
        PacketBegin = 0,
        PacketEnd,
        Version,
        nTimestamp,
        szPlayerId,
        szObjId,
        ObjBegin,
        ValueEnd,
        tdCameraRig,
        tdHead,
        tdLeftHand,
        tdRightHand,
        tdGeneric,
        v3Pos,
        v3Scale,
        v3Left,
        v3Right,
        v3Vec,
        qtRotate,
        CustomValueBegin,
        CustomValueEnd,
    }
}
