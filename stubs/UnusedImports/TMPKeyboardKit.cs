// Stand-in for TMP Keyboard Kit: the code imports the namespace and uses none of its types.
namespace TMPKeyboardKit { internal static class TMPKeyboardKitPlaceholder { } }
