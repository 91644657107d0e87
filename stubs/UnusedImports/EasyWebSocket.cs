// Stand-in for the EasyWebSocket package: the code imports the namespace and uses none of its types.
namespace EasyWebSocket { internal static class EasyWebSocketPlaceholder { } }
