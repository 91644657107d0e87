/*
 * Contract reporting whether screen capture and camera permissions are granted.
 */
namespace VRMeeting
{
    public interface IPermissionInfoProcess
    {
        bool HasScreenCaptureGranted();

        bool HasCameraGranted();
    }
}
