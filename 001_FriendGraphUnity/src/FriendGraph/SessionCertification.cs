namespace FriendGraph
{
    /// <summary>Account id and token for a request made without an open session.</summary>
    public class SessionCertification : IUserCertification
    {
        /// <summary>
        /// Stored as given, with no check for null or empty values.
        /// </summary>
        public SessionCertification(string accountID, string braribexToken)
        {
            AccountID = accountID;
            BRARIBEXToken = braribexToken;
        }

        public string AccountID { get; private set; }

        public string BRARIBEXToken { get; private set; }
    }
}
