/*
 * Rotation axes with Max (3) after the three axes, and six move planes, two for each pair of axes.
 */
namespace VRMeeting.PDS.UI
{
    public enum RotateAxis
    {
        RotateX,
        RotateY,
        RotateZ,
        Max,
    }

    public enum MovePlane
    {
        FrontXY,
        BackXY,
        RightYZ,
        LeftYZ,
        UpperZX,
        BottomZX,
    }
}
