/*
 * Hand tracking gestures that can drive teleport: point, fist, fist and sweep, and gun.
 */
namespace VRMeeting.Teleport
{
    public enum HandTrackingTeleportMode
    {
        PointMode,
        FistMode,
        FistAndSweepMode,
        Gun,
    }
}
