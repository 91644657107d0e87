using System.Collections.Generic;

namespace FriendGraph
{
    /// <summary>
    /// Member type T: user iris in IFriendGroup, online infos in IFriendGroupInfo.
    /// </summary>
    public interface IFriendGroupBase<T>
    {
        string Name { get; }
        string FriendGroupID { get; }
        int MembersNum { get; }
        List<T> Members { get; }
    }

    // A friend group whose members are user iris.
    public interface IFriendGroup : IFriendGroupBase<string>
    {
    }
}
