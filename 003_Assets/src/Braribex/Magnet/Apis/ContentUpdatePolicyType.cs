namespace Braribex.Magnet.Apis
{
    // Update policy of the contents (Automatic is the local control client name of Auto).
    public enum ContentUpdatePolicyType
    {
        Auto,
        Manual,
        Mixed,
        /// <summary>
        /// Automatic has the same value as Auto, so the two compare equal.
        /// </summary>
        Automatic = Auto
    }
}
