/*
 * A read-only Summary string for the types that implement it.
 */
namespace FriendGraph
{ 
    public interface ISummary
    {
        string Summary { get; }
    }
}
