/*
 * Base user: a Name, plus the nickname, iri and preferred username from its parents.
 */
namespace FriendGraph
{
    public interface IUser : INickName, IIri, IPreferredUsername
    {
        string Name { get; }
    }
}
