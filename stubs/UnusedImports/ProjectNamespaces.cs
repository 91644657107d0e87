// Stand-in for namespaces of the project's shared code that some files import and use none of the types of
// (UIComponent, CommonComponent.FeatureTransaction, CommonComponent.Utilities, Utilities, Utilities.Tasks,
// VRMeeting.Meeting, VRMeeting.BroadcastingEvents, ViLib, Multiplayer).
namespace UIComponent { internal static class UIComponentPlaceholder { } }
namespace CommonComponent.FeatureTransaction { internal static class CommonComponentFeatureTransactionPlaceholder { } }
namespace CommonComponent.Utilities { internal static class CommonComponentUtilitiesPlaceholder { } }
namespace Utilities { internal static class UtilitiesPlaceholder { } }
namespace Utilities.Tasks { internal static class UtilitiesTasksPlaceholder { } }
namespace VRMeeting.Meeting { internal static class VRMeetingMeetingPlaceholder { } }
namespace VRMeeting.BroadcastingEvents { internal static class VRMeetingBroadcastingEventsPlaceholder { } }
namespace ViLib { internal static class ViLibPlaceholder { } }
namespace Multiplayer { internal static class MultiplayerPlaceholder { } }
