namespace FriendGraph
{
    /// <summary>
    /// A range of chats: the IChat items plus the data range.
    /// </summary>
    public interface IChats : IDatas<IChat>, IDataRange
    {
    }
}
