// Stand-in for the SocketIO client package: the code imports the namespace and uses none of its types.
namespace SocketIO { internal static class SocketIOPlaceholder { } }
