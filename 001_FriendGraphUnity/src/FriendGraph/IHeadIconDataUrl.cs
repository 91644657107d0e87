/*
 * Settable head icon data URL string, mixed into IBusinessUser.
 */
namespace FriendGraph
{
    public interface IHeadIconDataUrl
    {
        string HeadIconDataUrl { get; set; }
    }
}
