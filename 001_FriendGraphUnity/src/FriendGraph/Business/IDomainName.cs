/*
 * Exposes a read-only domain name string to implementing types.
 */
namespace FriendGraph.Business
{
    public interface IDomainName
    {
        string DomainName { get; }
    }
}
