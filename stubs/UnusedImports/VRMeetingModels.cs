// Stand-in for the VRMeeting.Models namespace: a file imports it and uses none of its types.
namespace VRMeeting.Models { internal static class VRMeetingModelsPlaceholder { } }
