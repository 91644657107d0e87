using VRMeeting.NORVATEC.UI;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Detects the AR scene planes (walls, tables) that a window intersects, to dock the window to them;
    /// the same detector as the NORVATEC windows use.
    /// </summary>
    public class PDSArObjIntersectDetector : NORVATECArObjIntersectDetector
    {
    }
}
