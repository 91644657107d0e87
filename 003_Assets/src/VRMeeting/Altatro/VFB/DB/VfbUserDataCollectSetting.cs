using System;

namespace VRMeeting.Altatro.VFB.DB
{
    // One data collection setting of the user, e.g. type "application_usage_tracking", toggle 1 = agreed.
    [Serializable]
    public class VfbUserDataCollectSetting
    {
        /// <summary>
        /// Field names must match the json keys, since JsonUtility binds public fields by name.
        /// </summary>
        public string type;
        public int toggle;
    }
}
