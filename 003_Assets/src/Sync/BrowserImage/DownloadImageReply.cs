using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Sync.BrowserImage
{
    /// <summary>
    /// The room's current image (jpg data, its index and quality), or a Msg of "fail" / "sameIdx".
    /// </summary>
    public sealed class DownloadImageReply : IMessage<DownloadImageReply>
    {
        /// <summary>
        /// Each parse starts from an empty reply and merges the wire fields into it.
        /// </summary>
        public static readonly MessageParser<DownloadImageReply> Parser = new MessageParser<DownloadImageReply>(() => new DownloadImageReply());

        public string Msg { get; set; } = "";
        public int Idx { get; set; }
        public int Quality { get; set; }
        public ByteString Data { get; set; } = ByteString.Empty;

        /// <summary>
        /// No descriptor is provided, so code that reflects over the fields gets null.
        /// </summary>
        public MessageDescriptor Descriptor => null;

        public void MergeFrom(DownloadImageReply other)
        {
            if (other == null)
            {
                return;
            }
            // Proto3 merge: only non-default fields overwrite. A zero Idx or empty Msg in other
            // never clears a set value.
            if (other.Msg.Length != 0) Msg = other.Msg;
            if (other.Idx != 0) Idx = other.Idx;
            if (other.Quality != 0) Quality = other.Quality;
            if (other.Data.Length != 0) Data = other.Data;
        }

        public void MergeFrom(CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                // Tag = field number << 3 | wire type: 10 is field 1 string, 16 field 2 varint, 24
                // field 3 varint, 34 field 4 bytes. Unknown fields are skipped, not rejected.
                switch (tag)
                {
                    case 10: Msg = input.ReadString(); break;
                    case 16: Idx = input.ReadInt32(); break;
                    case 24: Quality = input.ReadInt32(); break;
                    case 34: Data = input.ReadBytes(); break;
                    default: input.SkipLastField(); break;
                }
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            // Default values are not written, and this must stay in step with CalculateSize.
            if (Msg.Length != 0) { output.WriteRawTag(10); output.WriteString(Msg); }
            if (Idx != 0) { output.WriteRawTag(16); output.WriteInt32(Idx); }
            if (Quality != 0) { output.WriteRawTag(24); output.WriteInt32(Quality); }
            if (Data.Length != 0) { output.WriteRawTag(34); output.WriteBytes(Data); }
        }

        public int CalculateSize()
        {
            int size = 0;
            // The 1 is the tag byte; field numbers below 16 fit in one byte.
            if (Msg.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Msg);
            if (Idx != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Idx);
            if (Quality != 0) size += 1 + CodedOutputStream.ComputeInt32Size(Quality);
            if (Data.Length != 0) size += 1 + CodedOutputStream.ComputeBytesSize(Data);
            return size;
        }

        public DownloadImageReply Clone()
        {
            // Data is shared rather than copied; ByteString is immutable.
            return new DownloadImageReply { Msg = Msg, Idx = Idx, Quality = Quality, Data = Data };
        }

        public bool Equals(DownloadImageReply other)
        {
            // Data is compared by content, not by reference.
            return other != null && Msg == other.Msg && Idx == other.Idx && Quality == other.Quality && Data.Equals(other.Data);
        }
    }
}
