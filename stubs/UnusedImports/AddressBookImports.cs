// Stand-in for namespaces that the address book code imports and uses none of the types of
// (each gets one internal placeholder type so that the using directive resolves).
namespace BuzzWords { internal static class BuzzWordsPlaceholder { } }
namespace VRMeeting.API { internal static class VRMeetingAPIPlaceholder { } }
namespace VRMeeting.Log { internal static class VRMeetingLogPlaceholder { } }
namespace VRMeeting.Settings.Cache { internal static class VRMeetingSettingsCachePlaceholder { } }
namespace VRMeeting.VRPP.Utility { internal static class VRMeetingVRPPUtilityPlaceholder { } }
