// Stand-in for namespaces that the user profile panel imports and uses none of the types of.
namespace VRMeeting.Events.Common { internal static class VRMeetingEventsCommonUserProfilePlaceholder { } }
namespace LoadingUI { internal static class LoadingUIUserProfilePlaceholder { } }
