// Stand-in for the 3D gizmo package's defines (Gizmo3DDefines): the code imports the namespace and uses none of its types.
namespace Gizmo3DDefines { internal static class Gizmo3DDefinesPlaceholder { } }
