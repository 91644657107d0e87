/*
 * Change kinds. The mixed-case names alias the upper-case ones, so each pair compares equal.
 */
namespace FriendGraph
{
    public enum Operation
    {
        ADD = 0,
        REMOVE = 1,
        PATCH = 2,
        JOIN = 3,  // for ActionTypeJoinOrLeave
        LEAVE = 4, // for ActionTypeJoinOrLeave

        Add = ADD,
        Remove = REMOVE,
        Join = JOIN,
        Leave = LEAVE,
    }
}
