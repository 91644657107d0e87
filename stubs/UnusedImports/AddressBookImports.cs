// Stand-in for namespaces that the address book chat, dialog and group files import and use none of the types of
// (each gets one internal placeholder type so that the using directive resolves).
namespace Assets.Scripts.VRMeeting.Common { internal static class AssetsScriptsVRMeetingCommonPlaceholder { } }
namespace Assets.Scripts.LocalService.MongoService.API.Dtos { internal static class AssetsScriptsLocalServiceMongoServiceAPIDtosPlaceholder { } }
namespace VRMeeting.AddressBook.Model { internal static class VRMeetingAddressBookModelPlaceholder { } }
namespace VRMeeting.Localization { internal static class VRMeetingLocalizationPlaceholder { } }
