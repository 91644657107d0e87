/*
 * A read-only Searchable flag for the types that implement it.
 */
namespace FriendGraph
{
    public interface ISearchable
    {
        bool Searchable { get; }
    }
}
