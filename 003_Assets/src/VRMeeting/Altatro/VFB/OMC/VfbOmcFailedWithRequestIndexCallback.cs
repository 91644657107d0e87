namespace VRMeeting.Altatro.VFB.OMC
{
    // Called when an OMC call failed, with the index the caller gave it.
    public delegate void VfbOmcFailedWithRequestIndexCallback(ErrorResponse inError, long inRequestIndex);
}
