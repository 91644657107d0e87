// Stand-in for Michsky's Modern UI Pack (Michsky.MUIP): the code imports the namespace and uses none of its types.
namespace Michsky.MUIP { internal static class MichskyMUIPPlaceholder { } }
