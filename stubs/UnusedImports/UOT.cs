// Stand-in for the UOT package: the code imports the namespace and uses none of its types.
namespace UOT { internal static class UOTPlaceholder { } }
