using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Sync.BrowserImage
{
    /// <summary>
    /// Reports the average image download time (ms) so that the service can pick the image quality.
    /// </summary>
    public sealed class SendDownloadSpeedRequest : IMessage<SendDownloadSpeedRequest>
    {
        public static readonly MessageParser<SendDownloadSpeedRequest> Parser = new MessageParser<SendDownloadSpeedRequest>(() => new SendDownloadSpeedRequest());

        public string Room { get; set; } = "";
        public string Token { get; set; } = "";
        /// <summary>
        /// On the wire a value of 0 is not written, so it cannot be told apart from unset.
        /// </summary>
        public int Milisecond { get; set; }

        public MessageDescriptor Descriptor => null;

        /// <summary>
        /// Same rule as the other messages: empty strings and a zero Milisecond in other are
        /// ignored.
        /// </summary>
        public void MergeFrom(SendDownloadSpeedRequest other)
        {
            if (other == null)
            {
                return;
            }
            if (other.Room.Length != 0) Room = other.Room;
            if (other.Token.Length != 0) Token = other.Token;
            if (other.Milisecond != 0) Milisecond = other.Milisecond;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            // Same wire layout as DownloadImageRequest: tag 10 is Room, tag 18 is Token, tag 24 is
            // Milisecond as a varint.
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    case 10: Room = input.ReadString(); break;
                    case 18: Token = input.ReadString(); break;
                    case 24: Milisecond = input.ReadInt32(); break;
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            if (Room.Length != 0) { output.WriteRawTag(10); output.WriteString(Room); }
            if (Token.Length != 0) { output.WriteRawTag(18); output.WriteString(Token); }
            // A negative Milisecond is sign-extended and written as a 10-byte varint.
            if (Milisecond != 0) { output.WriteRawTag(24); output.WriteInt32(Milisecond); }
        }

        public int CalculateSize()
        {
            int size = 0;
            if (Room.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Room);
            if (Token.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Token);
            if (Milisecond != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Milisecond);
            return size;
        }

        public SendDownloadSpeedRequest Clone()
        {
            return new SendDownloadSpeedRequest { Room = Room, Token = Token, Milisecond = Milisecond };
        }

        public bool Equals(SendDownloadSpeedRequest other)
        {
            return other != null && Room == other.Room && Token == other.Token && Milisecond == other.Milisecond;
        }
    }
}
