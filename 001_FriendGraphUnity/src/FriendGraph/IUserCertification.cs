/*
 * Account ID and BRARIBEXToken strings that IUserSession inherits.
 */
namespace FriendGraph
{
    public interface IUserCertification
    {
        string AccountID { get; }

        string BRARIBEXToken { get; }
    }
}
