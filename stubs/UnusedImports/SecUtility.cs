// Stand-in for the SEC.Utility namespace of an outside library: the code imports the namespace and uses none of its types.
namespace SEC.Utility { internal static class SecUtilityPlaceholder { } }
