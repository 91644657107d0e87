/*
 * Friend group member change payload: an Iri plus an array of member strings.
 */
namespace FriendGraph
{
    public interface IFriendGroupMemberChangeNotification : IIri
    {
        string[] Members { get; }
    }
}
