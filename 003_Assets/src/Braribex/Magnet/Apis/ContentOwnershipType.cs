namespace Braribex.Magnet.Apis
{
    // Ownership of a content by a user.
    public enum ContentOwnershipType
    {
        /// <summary>
        /// NotOwned is member zero, so an unset OwnershipType reads as NotOwned.
        /// </summary>
        NotOwned,
        Owned,
        Subscribed,
        SubscriptionExpired,
        Revoked,
        External,
        Preloaded
    }
}
