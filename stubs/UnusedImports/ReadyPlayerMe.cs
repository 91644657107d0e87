// Stand-in for Ready Player Me's SDK (ReadyPlayerMe.Core): the code imports the namespace and uses none of its types.
namespace ReadyPlayerMe.Core { internal static class ReadyPlayerMeCorePlaceholder { } }
