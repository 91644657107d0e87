/*
 * Placement modes and render targets for a common canvas camera.
 */
namespace VRMeeting.NoneVR
{
    public enum CommonCanvasCameraMode
    {
        WorldPos,
        Child,
    }
    public enum CommonCanvasCameraRenderType
    {
        Default,
        Texture,
    }
}
