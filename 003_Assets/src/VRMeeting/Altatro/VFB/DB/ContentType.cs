namespace VRMeeting.Altatro.VFB.DB
{
    // Content types as the OMC usage api counts them.
    public enum ContentType
    {
        /// <summary>
        /// Unknown is 0, the value of an unset field. Web is 1 onward.
        /// </summary>
        Unknown = 0,
        Web,
        Desktop,
        Video,
        PPT
    }
}
