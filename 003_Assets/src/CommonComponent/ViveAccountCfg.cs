namespace CommonComponent
{
    /// <summary>
    /// Keys of the local account config file (a json text file in the app's data folder) that can switch the
    /// account environment (or name the account and profile domains), the client id, the enterprise check and the paid type.
    /// </summary>
    public static class ViveAccountCfg
    {
        /// <summary>
        /// Read from the app's data folder through LocalFileUtility. Without this file, the server
        /// location config is used instead.
        /// </summary>
        public static readonly string _FileName = "ViveAccountCfg.json";
        /// <summary>
        /// Values "PRD", "STG" or "LOCAL". Other values keep the domains set in code.
        /// </summary>
        public static readonly string _AccountEnvironment = "AccountEnvironment";
        public static readonly string _BPEnvironment = "BPEnvironment";
        /// <summary>
        /// Explicit domains that override those of the environment.
        /// </summary>
        public static readonly string _AccountDomain = "AccountDomain";
        public static readonly string _ProfileDomain = "ProfileDomain";
        /// <summary>
        /// A non-empty value overrides the client id of the environment.
        /// </summary>
        public static readonly string _ClientId = "ClientId";
        /// <summary>
        /// A boolean. It counts as false when missing.
        /// </summary>
        public static readonly string _KeyCheckEnterprise = "CheckEnterprise";
        public static readonly string _KeyPaidType = "PaidType";
    }
}
