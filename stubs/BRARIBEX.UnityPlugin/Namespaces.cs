// Stand-in for the remaining BRARIBEX.UnityPlugin SDK namespaces that the code imports.
namespace BRARIBEX.UnityPlugin.Vive { internal static class VivePlaceholder { } }
namespace BRARIBEX.UnityPlugin.PoseTracker { internal static class PoseTrackerPlaceholder { } }
namespace BRARIBEX.UnityPlugin.ColliderEvent { internal static class ColliderEventPlaceholder { } }
namespace BRARIBEX.UnityPlugin.VRModuleManagement { internal static class VRModuleManagementPlaceholder { } }
namespace BRARIBEX.UnityPlugin.Multimedia { internal static class MultimediaPlaceholder { } }
namespace BRARIBEX.UnityPlugin.StageManagerVRUI { internal static class StageManagerVRUIPlaceholder { } }
