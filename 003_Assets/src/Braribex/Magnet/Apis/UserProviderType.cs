namespace Braribex.Magnet.Apis
{
    // Account provider of a user.
    public enum UserProviderType
    {
        /// <summary>
        /// Unknown is the zero value, which Convert.ToTypeByName returns when no member name
        /// matches.
        /// </summary>
        Unknown,
        Braribex,
        Facebook,
        Google,
        Weibo,
        Qq,
        Steam
    }
}
