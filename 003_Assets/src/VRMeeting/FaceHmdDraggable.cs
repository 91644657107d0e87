namespace VRMeeting
{
    /// <summary>
    /// Drags a window on a sphere around the user, keeping it facing the hmd; the status bars of the windows
    /// use it. The same dragger as ObjUserSphereDragHelper.
    /// </summary>
    public class FaceHmdDraggable : ObjUserSphereDragHelper
    {
    }
}
