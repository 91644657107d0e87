/*
 * Chat view generic over its member type; Member pairs a data list with a total count.
 */
namespace FriendGraph
{
    public interface IChatBase<T> where T : IUser
    {
        IDatas<T> Member { get; }

        string Name { get; }

        INote Note { get; }

        string Summary { get; }

        string Type { get; }

        string TargetIri { get; }

        IReadStatus ReadStatus { get; }
    }
}
