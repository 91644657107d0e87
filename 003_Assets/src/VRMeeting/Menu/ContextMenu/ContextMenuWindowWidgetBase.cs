/*
 * Axes X, Y and Z numbered zero to two, and drag adjustment kinds.
 */
namespace VRMeeting.Menu.ContextMenu
{
    public enum AxisType
    {
        X = 0,
        Y = 1,
        Z = 2
    }

    public enum DraggingAdjType
    {
        Position,
        Rotation,
        Scale
    }
}
