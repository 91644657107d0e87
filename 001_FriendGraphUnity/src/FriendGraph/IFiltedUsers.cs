/*
 * Filtered users with range info. The nested Data interface splits relationships into all, online
 * and same-location lists.
 */
using System.Collections.Generic;

namespace FriendGraph
{
    public interface IFiltedUsers : IDataRange
    {
        IFiltedUsersData Data { get; }

        public interface IFiltedUsersData
        {
            IList<IUserRelationship> All { get; }
            IList<IUserRelationship> Online { get; }
            IList<IUserRelationship> SameLocation { get; }
        }
    }
}
