/*
 * A Total count, plus a list of data items typed by T.
 */
using System.Collections.Generic;

namespace FriendGraph
{
    public interface IDatasTotal
    {
        int Total { get; }
    }

    public interface IDatas<T>: IDatasTotal
    {
        List<T> Data { get; }
    }
}
