namespace CommonComponent.Utilities
{
    /// <summary>
    /// Time helpers for the account tokens: the same clock and expiry buffer as the avatar kit's sign-in utility.
    /// </summary>
    public static class AccountAuthUtility
    {
        // Seconds taken off a token's lifetime so that it is refreshed before it really expires.
        public static readonly int ExpriedTimeBuffer = VRAvatar.Networking.AccountAuthUtility.ExpriedTimeBuffer;

        // Unix time now, in milliseconds.
        public static long GetTimestamp()
        {
            // The account handler stores token expiry times in this unit, so they can be compared
            // with this value directly.
            return VRAvatar.Networking.AccountAuthUtility.GetTimestamp();
        }
    }
}
