/*
 * Adds From and Size integers to IDatasTotal's Total count.
 */
namespace FriendGraph
{
    public interface IDataRange : IDatasTotal
    {        
        int From { get; }

        int Size { get; }
    }
}
