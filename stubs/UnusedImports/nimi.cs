// Stand-in for the nimi package: the code imports the namespace and uses none of its types.
namespace nimi { internal static class nimiPlaceholder { } }
