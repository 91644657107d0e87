namespace VRMeeting.Altatro.VFB.OMC
{
    // Called with the answer of an OMC call.
    public delegate void VfbOmcCompletedCallback<T>(T inData);
}
