namespace FriendGraph.Business
{
    /// <summary>
    /// Business chats, as an IDatas list that is also an IDataRange.
    /// </summary>
    public interface IBusinessChats : IDatas<IBusinessChat>, IDataRange
    {
    }
}
