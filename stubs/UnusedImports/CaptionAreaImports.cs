// Stand-in for namespaces that the caption, sync menu tool, public space and bulletin files import and use none of the types of.
namespace Caress.Logging { internal static class CaressLoggingPlaceholder { } }
namespace RemoveObjectNamespace { internal static class RemoveObjectNamespacePlaceholder { } }
namespace ScriptLibraryObjectNamespace { internal static class ScriptLibraryObjectNamespacePlaceholder { } }
namespace VRMeeting.PersonalOffice { internal static class VRMeetingPersonalOfficePlaceholder { } }
namespace VRMeeting.PublicMeetingRoom { internal static class VRMeetingPublicMeetingRoomPlaceholder { } }
namespace CaretSyncExtensions { internal static class CaretSyncExtensionsPlaceholder { } }
namespace CommonComponent.WebRequest { internal static class CommonComponentWebRequestPlaceholder { } }
namespace VVH.Tutorial { internal static class VVHTutorialPlaceholder { } }
namespace VRMeeting.MeetingArea { internal static class VRMeetingMeetingAreaPlaceholder { } }
