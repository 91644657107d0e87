using System;
using System.Collections.Generic;

namespace VRMeeting
{
    // A server area with the countries it serves.
    [Serializable]
    public class ServerAreaDataEx
    {
        public string area;
        public string description;
        /// <summary>
        /// Initialized empty so a new instance never starts with a null list.
        /// </summary>
        public List<string> countryCode = new List<string>();
    }
}
