namespace FriendGraph
{
    // The friends of one user (Iri).
    public interface IUserFriendInfos : IUsers, IIri
    {
    }
}
