using Google.Protobuf;
using Grpc.Core;

namespace Sync.BrowserImage
{
    /// <summary>
    /// Client of the sync.BrowserImage gRPC service: downloads the shared browser image of a room and reports the download speed.
    /// </summary>
    public class BrowserImageClient : ClientBase<BrowserImageClient>
    {
        private const string ServiceName = "sync.BrowserImage";

        /// <summary>
        /// The descriptors are static and shared by all clients. Their full name is
        /// "sync.BrowserImage/DownloadImage".
        /// </summary>
        private static readonly Method<DownloadImageRequest, DownloadImageReply> DownloadImageMethod =
            new Method<DownloadImageRequest, DownloadImageReply>(MethodType.Unary, ServiceName, "DownloadImage",
                CreateMarshaller(DownloadImageRequest.Parser), CreateMarshaller(DownloadImageReply.Parser));

        private static readonly Method<SendDownloadSpeedRequest, SendDownloadSpeedReply> SendDownloadSpeedMethod =
            new Method<SendDownloadSpeedRequest, SendDownloadSpeedReply>(MethodType.Unary, ServiceName, "SendDownloadSpeed",
                CreateMarshaller(SendDownloadSpeedRequest.Parser), CreateMarshaller(SendDownloadSpeedReply.Parser));

        public BrowserImageClient(ChannelBase channel) : base(channel)
        {
        }

        protected BrowserImageClient(ClientBaseConfiguration configuration) : base(configuration)
        {
        }

        public AsyncUnaryCall<DownloadImageReply> DownloadImageAsync(DownloadImageRequest request, CallOptions options = default(CallOptions))
        {
            // A null host means the channel's own host is used.
            return CallInvoker.AsyncUnaryCall(DownloadImageMethod, null, options, request);
        }

        public AsyncUnaryCall<SendDownloadSpeedReply> SendDownloadSpeedAsync(SendDownloadSpeedRequest request, CallOptions options = default(CallOptions))
        {
            return CallInvoker.AsyncUnaryCall(SendDownloadSpeedMethod, null, options, request);
        }

        /// <summary>
        /// ClientBase calls this to build configured copies (for example WithHost), so it must
        /// return this type.
        /// </summary>
        protected override BrowserImageClient NewInstance(ClientBaseConfiguration configuration)
        {
            return new BrowserImageClient(configuration);
        }

        private static Marshaller<T> CreateMarshaller<T>(MessageParser<T> parser) where T : IMessage<T>
        {
            // Messages travel as protobuf binary: ToByteArray on send, the message's Parser on
            // receive.
            return Marshallers.Create(message => message.ToByteArray(), parser.ParseFrom);
        }
    }
}
