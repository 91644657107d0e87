/*
 * Reports member strings split into Duplicate, Fail and Success lists.
 */
using System.Collections.Generic;

namespace FriendGraph
{
    public interface IGroupChatMemberResponse
    {
        List<string> Duplicate { get; }

        List<string> Fail { get; }

        List<string> Success { get; }
    }
}
