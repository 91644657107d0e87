/*
 * A session carrying certification that is opened against a FriendGraphManager and then closed;
 * IsOpen reports its state.
 */
namespace FriendGraph
{
    public interface IUserSession: IUserCertification
    {
        FriendGraphManager FriendGraphManager { get; }

        void Open(FriendGraphManager friendGraphManager);

        void Close();

        bool IsOpen { get; }
    }
}
