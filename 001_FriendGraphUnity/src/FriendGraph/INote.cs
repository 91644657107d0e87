/*
 * A chat note with content, create time and timestamp, sender and receiver users, and a settable
 * ReadNum. Its attached files each carry a name, type and URL.
 */
namespace FriendGraph
{
    public interface INote : IIri
    {
        string Content { get; }
        long CreateTime { get; }
        long Timestamp { get; }
        IUser Receiver { get; }
        IUser Sender { get; }
        int ReadNum { get; set; }

        IFile[] Files { get; }

        public interface IFile
        {
            string Name { get; }

            string Type { get; }

            string Url { get; }
        }
    }
}
