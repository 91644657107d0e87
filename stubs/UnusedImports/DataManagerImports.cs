// Stand-in for namespaces of the project's own code that the data manager, address book and web service
// files import and use none of the types of (each gets one internal placeholder type so that the using directive resolves).
namespace BuzzWords { internal static class BuzzWordsPlaceholder { } }
namespace VRMeeting.API { internal static class VRMeetingAPIPlaceholder { } }
namespace VRMeeting.Log { internal static class VRMeetingLogPlaceholder { } }
namespace VRMeeting.Login { internal static class VRMeetingLoginPlaceholder { } }
namespace VRMeeting.Member { internal static class VRMeetingMemberPlaceholder { } }
namespace VRMeeting.Network.ModelControl { internal static class VRMeetingNetworkModelControlPlaceholder { } }
namespace VRMeeting.Settings.Cache { internal static class VRMeetingSettingsCachePlaceholder { } }
namespace VRMeeting.VRPP.Utility { internal static class VRMeetingVRPPUtilityPlaceholder { } }
