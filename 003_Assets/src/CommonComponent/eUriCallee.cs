namespace CommonComponent
{
    /// <summary> What opens a sign-in (SSO) url. </summary>
    public enum eUriCallee
    {
        /// <summary>
        /// The only callee, and as 0 it is also the default.
        /// </summary>
        Browser = 0,
    }
}
