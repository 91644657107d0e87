using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Backend answer: the state of every big screen of the room (the answer array, wrapped as "screens").
    /// </summary>
    [Serializable]
    public class BigScreenDatas
    {
        /// <summary>
        /// The field name must stay screens, the key the wrapped array uses.
        /// </summary>
        public BigScreenData[] screens;
    }
}
