// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions): the code imports the namespace and uses none of its types.
namespace UnityEngine.UI.Extensions { internal static class UIExtensionsImportPlaceholder { } }
