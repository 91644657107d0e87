// Stand-in for OneJS: the code imports the namespace and uses none of its types.
namespace OneJS { internal static class OneJSPlaceholder { } }
