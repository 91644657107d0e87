using System;

namespace VRMeeting.SavedData.Data
{
    /// <summary>
    /// Data.Reset never clears this, so a name and heights survive a reset.
    /// </summary>
    [Serializable]
    public class PersonalData
    {
        public string userName = string.Empty;
        public float standingHeight = 0.0f;
        public float sittingHeight = 0.0f;
    }
}
