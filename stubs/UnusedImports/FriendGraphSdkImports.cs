// Stand-in for namespaces of the friend graph SDK that the code imports and uses none of the types of
// (FriendGraph.Util, .Config, .WebAPI, .ChatRequests, .GroupChatRequests, .Notification, .Status, .User, .Message,
// .Logger, .Infrastructure.RSRClient, .Externals.JSON.LitJson, .Model.RichNote and the FriendGraph.Model.Types alias).
namespace FriendGraph.Util { internal static class FriendGraphUtilPlaceholder { } }
namespace FriendGraph.Config { internal static class FriendGraphConfigPlaceholder { } }
namespace FriendGraph.WebAPI { internal static class FriendGraphWebAPIPlaceholder { } }
namespace FriendGraph.Model.Types { internal static class FriendGraphModelTypesPlaceholder { } }
namespace FriendGraph.ChatRequests { internal static class FriendGraphChatRequestsPlaceholder { } }
namespace FriendGraph.GroupChatRequests { internal static class FriendGraphGroupChatRequestsPlaceholder { } }
namespace FriendGraph.Notification { internal static class FriendGraphNotificationPlaceholder { } }
namespace FriendGraph.Status { internal static class FriendGraphStatusPlaceholder { } }
namespace FriendGraph.User { internal static class FriendGraphUserPlaceholder { } }
namespace FriendGraph.Message { internal static class FriendGraphMessagePlaceholder { } }
namespace FriendGraph.Logger { internal static class FriendGraphLoggerPlaceholder { } }
namespace FriendGraph.Infrastructure.RSRClient { internal static class FriendGraphRSRClientPlaceholder { } }
namespace FriendGraph.Externals.JSON.LitJson { internal static class FriendGraphLitJsonPlaceholder { } }
namespace FriendGraph.Model.RichNote { internal static class FriendGraphRichNotePlaceholder { } }
