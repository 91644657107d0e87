// Stand-in for the vIK package: the code imports the namespace and uses none of its types.
namespace vIK { internal static class vIKPlaceholder { } }
