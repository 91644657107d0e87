namespace FriendGraph
{
    // Marks a listener that can be registered with FriendGraphManager.RegistDelegate.
    public interface IDelegateListener
    {
    }
}
