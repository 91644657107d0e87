// Stand-in for Valve's SteamVR plugin (Valve.VR): the code imports the namespace and uses none of its types.
namespace Valve.VR { internal static class ValveVRPlaceholder { } }
