namespace VRMeeting.Altatro.VFB.OMC
{
    // Called when an OMC call failed.
    public delegate void VfbOmcFailedCallback(ErrorResponse inError);
}
