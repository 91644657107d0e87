// Stand-in for namespaces that the debug menu, the desktop viewer and the transform sync files import and use
// none of the types of (each gets one internal placeholder type so that the using directive resolves).
namespace CommonComponent.Network { internal static class CommonComponentNetworkPlaceholder { } }
namespace VRMeeting.Util { internal static class VRMeetingUtilPlaceholder { } }
namespace VRMeeting.RemoteDesktop { internal static class VRMeetingRemoteDesktopPlaceholder { } }
namespace PDS { internal static class PDSPlaceholder { } }
namespace Clinic.Events { internal static class ClinicEventsPlaceholder { } }
