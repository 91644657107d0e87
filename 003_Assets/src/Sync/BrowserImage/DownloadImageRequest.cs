using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Sync.BrowserImage
{
    /// <summary>
    /// Asks the browser image service for the room's image newer than Idx.
    /// </summary>
    public sealed class DownloadImageRequest : IMessage<DownloadImageRequest>
    {
        /// <summary>
        /// Parser creates empty instances and fills them through MergeFrom(CodedInputStream).
        /// </summary>
        public static readonly MessageParser<DownloadImageRequest> Parser = new MessageParser<DownloadImageRequest>(() => new DownloadImageRequest());

        public string Room { get; set; } = "";
        public string Token { get; set; } = "";
        public int Idx { get; set; }

        public MessageDescriptor Descriptor => null;

        /// <summary>
        /// Proto3 merge rule: empty strings and a zero Idx in other count as unset and never
        /// overwrite a value already set here.
        /// </summary>
        public void MergeFrom(DownloadImageRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Room.Length != 0) Room = other.Room;
            if (other.Token.Length != 0) Token = other.Token;
            if (other.Idx != 0) Idx = other.Idx;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input. A tag is (field number << 3) | wire type:
            // 10 is field 1 and 18 is field 2, both length-delimited strings; 24 is field 3 as a
            // varint.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 10: Room = input.ReadString(); break;
                    case 18: Token = input.ReadString(); break;
                    case 24: Idx = input.ReadInt32(); break;
                    // Unknown fields are skipped, so a message with extra fields still reads.
                    default: input.SkipLastField(); break;
                }
            }
        }

        /// <summary>
        /// Default values are not written, so an all-default message serializes to zero bytes and
        /// reads back equal.
        /// </summary>
        public void WriteTo(CodedOutputStream output)
        {
            if (Room.Length != 0) { output.WriteRawTag(10); output.WriteString(Room); }
            if (Token.Length != 0) { output.WriteRawTag(18); output.WriteString(Token); }
            if (Idx != 0) { output.WriteRawTag(24); output.WriteInt32(Idx); }
        }

        public int CalculateSize()
        {
            int size = 0;
            // Every tag here is below 128 and so fits in one byte, hence the 1 +.
            if (Room.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Room);
            if (Token.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Token);
            if (Idx != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Idx);
            return size;
        }

        public DownloadImageRequest Clone()
        {
            return new DownloadImageRequest { Room = Room, Token = Token, Idx = Idx };
        }

        public bool Equals(DownloadImageRequest other)
        {
            return other != null && Room == other.Room && Token == other.Token && Idx == other.Idx;
        }
    }
}
