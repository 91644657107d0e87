// Stand-in for the VIVE Wave XR plugin's render namespace (Wave.XR.Render): the code imports it and uses none of its types.
namespace Wave.XR.Render { internal static class WaveXRRenderPlaceholder { } }
