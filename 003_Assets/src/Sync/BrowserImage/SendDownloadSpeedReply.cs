using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Sync.BrowserImage
{
    /// <summary>
    /// Answer to SendDownloadSpeedRequest ("fail" when not taken).
    /// </summary>
    public sealed class SendDownloadSpeedReply : IMessage<SendDownloadSpeedReply>
    {
        public static readonly MessageParser<SendDownloadSpeedReply> Parser = new MessageParser<SendDownloadSpeedReply>(() => new SendDownloadSpeedReply());

        public string Msg { get; set; } = "";

        public MessageDescriptor Descriptor => null;

        /// <summary>
        /// An empty Msg in other is treated as unset and leaves this Msg unchanged.
        /// </summary>
        public void MergeFrom(SendDownloadSpeedReply other)
        {
            if (other != null && other.Msg.Length != 0)
            {
                Msg = other.Msg;
            }
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // Only field 1 (tag 10, a length-delimited string) is known; any other field is
            // skipped.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 10: Msg = input.ReadString(); break;
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            if (Msg.Length != 0) { output.WriteRawTag(10); output.WriteString(Msg); }
        }

        public int CalculateSize()
        {
            // One tag byte plus the length-prefixed string; an empty Msg is not written and counts
            // as zero bytes.
            return Msg.Length != 0 ? 1 + CodedOutputStream.ComputeStringSize(Msg) : 0;
        }

        public SendDownloadSpeedReply Clone()
        {
            return new SendDownloadSpeedReply { Msg = Msg };
        }

        public bool Equals(SendDownloadSpeedReply other)
        {
            return other != null && Msg == other.Msg;
        }
    }
}
