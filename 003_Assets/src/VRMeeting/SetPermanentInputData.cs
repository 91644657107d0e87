using System;

namespace VRMeeting
{
    // Request body to turn the permanent state of a meeting room on or off.
    [Serializable]
    public class SetPermanentInputData
    {
        public string roomToken;
        /// <summary>
        /// True turns the permanent state on, false turns it off.
        /// </summary>
        public bool permanent;
    }
}
