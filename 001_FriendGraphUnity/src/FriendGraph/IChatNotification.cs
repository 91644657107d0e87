/*
 * Chat notification keyed by the target chat iri; the profile variant adds name and summary.
 */
namespace FriendGraph
{
    public interface IChatNotification
    {
        string TargetChatIri { get; }
    }

    public interface IChatProfileNotification : IChatNotification
    {
        string Summary { get; }

        string Name { get; }
    }
}
