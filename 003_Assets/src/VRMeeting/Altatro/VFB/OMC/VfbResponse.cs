using System;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A plain answer of the OMC server.
    [Serializable]
    public class VfbResponse
    {
        /// <summary>
        /// The server's message text. Only the message key is read.
        /// </summary>
        public string message;
    }
}
