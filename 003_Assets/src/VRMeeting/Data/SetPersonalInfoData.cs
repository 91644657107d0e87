using System;

namespace VRMeeting.Data
{
    // Body of personalinfoinviverse/setpersonaldata: the account's saved data as a json text.
    [Serializable]
    public class SetPersonalInfoData
    {
        /// <summary>
        /// The json is already serialized to text, so it travels nested as a single string.
        /// </summary>
        public string data;
    }
}
