namespace VRMeeting.Altatro.VFB.OMC
{
    // Called with the answer of an OMC call and the index the caller gave it.
    public delegate void VfbOmcCompletedWithRequestIndexCallback<T>(T inData, long inRequestIndex);
}
