namespace FriendGraph.Business
{
    /// <summary>
    /// Business notes, as an IDatas list that is also an IDataRange.
    /// </summary>
    public interface IBusinessNotes : IDatas<IBusinessNote>, IDataRange
    {
    }
}
