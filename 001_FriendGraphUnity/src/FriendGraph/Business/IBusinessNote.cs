/*
 * A note whose Sender and Receiver are redeclared with new as IBusinessUserInfo.
 */
namespace FriendGraph.Business
{
    public interface IBusinessNote : INote
    {
        new IBusinessUserInfo Receiver { get; }
        new IBusinessUserInfo Sender { get; }
    }
}
