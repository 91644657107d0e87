// Stand-in for namespaces of the project's in-meeting features (group teleport, player events, model interaction,
// captions, notes) that some files import and use none of the types of; one internal type each.
namespace VRMeeting.Events.GroupTeleport { internal static class VRMeetingEventsGroupTeleportPlaceholder { } }
namespace VRMeeting.Events.Player { internal static class VRMeetingEventsPlayerPlaceholder { } }
namespace VRMeeting.Interaction { internal static class VRMeetingInteractionPlaceholder { } }
namespace VRMeeting.Caption { internal static class VRMeetingCaptionPlaceholder { } }
namespace VRMeeting.LiveCaption { internal static class VRMeetingLiveCaptionPlaceholder { } }
namespace VRMeeting.Notes { internal static class VRMeetingNotesPlaceholder { } }
