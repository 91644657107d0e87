namespace FriendGraph.Business
{
    /// <summary>
    /// Business users, as an IDatas list that is also an IDataRange.
    /// </summary>
    public interface IBusinessUsers : IDatas<IBusinessUser>, IDataRange
    {
    }
}
