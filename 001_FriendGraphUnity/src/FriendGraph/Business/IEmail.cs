/*
 * A read-only title and e-mail address, mixed into IBusinessUserStatus.
 */
namespace FriendGraph.Business
{
    public interface IEmail
    {
        string Title { get; }
        string Email { get; }
    }
}
