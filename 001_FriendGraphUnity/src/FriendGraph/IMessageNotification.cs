/*
 * A settable MessageNotification flag for the types that implement it.
 */
namespace FriendGraph
{
    public interface IMessageNotification
    {
        bool MessageNotification { get; set; }
    }
}
