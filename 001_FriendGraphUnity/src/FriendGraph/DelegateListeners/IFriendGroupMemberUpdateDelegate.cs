/*
 * Listener for friend group membership changes. The add and remove callbacks each get a
 * notification carrying an Iri and a Members string array.
 */
namespace FriendGraph.DelegateListeners
{
    public interface IFriendGroupMemberUpdateDelegate<T>: IDelegateListener where T : FriendGraphSessionBase
    {
        void OnFriendGroupMemberAdd(T session, INotificationEventArgs< IFriendGroupMemberChangeNotification> notification);

        void OnFriendGroupMemberRemove(T session, INotificationEventArgs< IFriendGroupMemberChangeNotification> notification);
    }
}
