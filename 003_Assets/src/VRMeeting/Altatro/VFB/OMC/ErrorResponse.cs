using System;
using UnityEngine.Networking;

namespace VRMeeting.Altatro.VFB.OMC
{
    // The error of an OMC server call: the server's message and the http code.
    [Serializable]
    public class ErrorResponse
    {
        public string Msg;
        public string Code;

        /// <summary>
        /// Excluded from serialization, so it never comes from the reply body.
        /// </summary>
        [NonSerialized]
        public UnityWebRequest.Result Result;

        /// <summary>
        /// Code "404" with Msg "Not found" gives "404: Not found".
        /// </summary>
        public override string ToString()
        {
            return Code + ": " + Msg;
        }
    }
}
