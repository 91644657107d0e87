using System;

namespace VRMeeting.SavedData.Data
{
    // The saved data of one platform (see DataSavedPlatform).
    [Serializable]
    public class Data
    {
        public Setting setting = new Setting();
        public Progress progress = new Progress();
        public PersonalData personalData = new PersonalData();

        /// <summary>
        /// Null parts are recreated. Settings and progress go back to defaults, and existing
        /// personal data is kept as it is.
        /// </summary>
        public void Reset()
        {
            if (setting == null)
            {
                setting = new Setting();
            }
            setting.Reset();

            if (progress == null)
            {
                progress = new Progress();
            }
            progress.Reset();

            if (personalData == null)
            {
                personalData = new PersonalData();
            }
        }
    }
}
