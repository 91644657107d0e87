using System;

namespace VRMeeting.Session
{
    /// <summary>
    /// Backend answer: the presenter data of every big screen of the room (the answer array, wrapped as "screens").
    /// </summary>
    [Serializable]
    public class PresenterAndWebViewOwnerDatas
    {
        /// <summary>
        /// Keep the name screens, since it is the wrapper key of the array.
        /// </summary>
        public PresenterAndWebViewOwnerData[] screens;
    }
}
