namespace VRMeeting.SyncUiObj
{
    /// <summary>
    /// Keeps the colliders of the objects on a curved ui (CurvedUI) in step with the curve;
    /// the same helper as the NORVATEC panels use.
    /// </summary>
    public class PDSCurvedUiHelper : NORVATECCurvedUiHelper
    {
    }
}
