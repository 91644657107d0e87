// Stand-in for the VRServerAndTool.CommonTool namespace, imported by a file that uses none of its types.
namespace VRServerAndTool.CommonTool { internal static class VRServerAndToolCommonToolPlaceholder { } }
