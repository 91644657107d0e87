/*
 * Users-list payload: an array of user relationships, shared by the friend, request and chat list
 * listeners.
 */
namespace FriendGraph
{
    public interface IUsersListNotification
    {
        IUserRelationship[] ObjectUserList { get; }
    }
}
