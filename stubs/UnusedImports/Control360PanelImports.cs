// Stand-in for a namespace that the 360 video control panel imports and uses none of the types of
// (one internal placeholder type so that the using directive resolves).
namespace PDS.UI.Helper { internal static class PDSUIHelperPlaceholder { } }
