// Stand-in for Penfitting's Emoji Toolkit: the code imports the namespace and uses none of its types.
namespace Com.Penfitting.EmojiToolkit { internal static class ComPenfittingEmojiToolkitPlaceholder { } }
