namespace CommonComponent.Events.Multiplayer
{
    public enum MatchType
    {
        /// <summary>
        /// JoinRoom is 0, the value of an unset field.
        /// </summary>
        JoinRoom = 0,
        CreatePrivateRoom,
        CreatePublicRoom,
        JoinOrCreatePrivateRoom,
        JoinOrCreatePublicRoom,
        FastAutoMatchMaking,
        AccurateAutoMatchMaking,
    }
}
