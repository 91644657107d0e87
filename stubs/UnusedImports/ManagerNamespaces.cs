// Stand-in for namespaces that the version check, telemetry, Viverse home and web view code import and use none of the types of;
// one internal type each, so that the using directives resolve.
namespace VRMeeting.Account { internal static class VRMeetingAccountUnusedImport { } }
namespace VRMeeting.DND { internal static class VRMeetingDNDUnusedImport { } }
namespace VRMeeting.NewLobby.Events.AssetBundle { internal static class VRMeetingNewLobbyEventsAssetBundleUnusedImport { } }
namespace VRMeeting.Profile { internal static class VRMeetingProfileUnusedImport { } }
namespace ViverseVR.Domain { internal static class ViverseVRDomainUnusedImport { } }
namespace CommonComponent.Util { internal static class CommonComponentUtilUnusedImport { } }
