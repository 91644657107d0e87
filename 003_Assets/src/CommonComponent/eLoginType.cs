namespace CommonComponent
{
    /// <summary> How the account signed in. </summary>
    public enum eLoginType
    {
        /// <summary>
        /// notLogin is 0, so an unset value means not signed in.
        /// </summary>
        notLogin = 0,
        byInputMailUI,
        byWebViewAuthCode,
        byLocalFile,
        bySSO,
    }
}
