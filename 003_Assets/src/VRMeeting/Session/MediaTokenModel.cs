using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Answer of the get media token request: the token, or the server's message when there is none.
    /// </summary>
    [Serializable]
    public class MediaTokenModel
    {
        public string token;
        public string Message;
    }
}
