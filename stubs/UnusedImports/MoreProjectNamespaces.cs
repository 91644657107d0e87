// Stand-in for more namespaces that files import and use none of the types of
// (each gets one internal placeholder type so that the using directive resolves).
namespace CommonComponent.UI { internal static class CommonComponentUIPlaceholder { } }
namespace Menu { internal static class MenuPlaceholder { } }
namespace Networking { internal static class NetworkingPlaceholder { } }
namespace Utilities.Packages.Scripts.Utils { internal static class UtilitiesPackagesScriptsUtilsPlaceholder { } }
namespace VRServerAndTool.CommonTool { internal static class VRServerAndToolCommonToolPlaceholder { } }
namespace VRMeeting.Constants.Urls { internal static class VRMeetingConstantsUrlsPlaceholder { } }
namespace VRMeeting.NoneVR.UI { internal static class VRMeetingNoneVRUIPlaceholder { } }
namespace VRMeetingNoneVR.Utils { internal static class VRMeetingNoneVRUtilsPlaceholder { } }
namespace VRMeeting.Conference { internal static class VRMeetingConferencePlaceholder { } }
namespace eMeetingVR2022 { internal static class EMeetingVR2022Placeholder { } }
