namespace Braribex.Magnet.Apis
{
    // Entry page of the login.
    public enum LoginEntryType
    {
        /// <summary>
        /// SignIn is value 0 and the default. Inserting members shifts the values after them.
        /// </summary>
        SignIn,
        SignUp,
        Redeem
    }
}
