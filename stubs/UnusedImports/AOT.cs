// Stand-in for Unity's AOT attributes namespace: the code imports the namespace and uses none of its types.
namespace AOT { internal static class AOTPlaceholder { } }
