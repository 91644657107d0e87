namespace FriendGraph
{
    /// <summary>
    /// A range of notes: the INote items plus the data range.
    /// </summary>
    public interface INotes : IDatas<INote>, IDataRange
    {
    }
}
