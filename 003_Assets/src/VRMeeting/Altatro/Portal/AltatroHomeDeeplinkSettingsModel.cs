using System;

namespace VRMeeting.Altatro.Portal
{
    // The deeplink poster settings of the home space, one per ui tag.
    [Serializable]
    public class AltatroHomeDeeplinkSettingsModel
    {
        /// <summary>
        /// Starts empty rather than null, so callers can loop over Settings directly.
        /// </summary>
        public AltatroHomeDeeplinkSettingModel[] Settings = new AltatroHomeDeeplinkSettingModel[0];

        /// <summary>
        /// Returns the first entry with exactly this tag. Returns null for an empty tag, a null
        /// array or no match.
        /// </summary>
        public AltatroHomeDeeplinkSettingModel FindByUiTag(string inUiTag)
        {
            if (null == Settings || string.IsNullOrEmpty(inUiTag))
            {
                return null;
            }
            for (int i = 0; i < Settings.Length; ++i)
            {
                if (null != Settings[i] && Settings[i].OpenByUiTag == inUiTag)
                {
                    return Settings[i];
                }
            }
            return null;
        }

        // Copies the target of the given setting (uri, password, app package) to the setting with the same ui tag.
        public void AssignDataByUiTag(AltatroHomeDeeplinkSettingModel inData)
        {
            if (null == inData)
            {
                return;
            }
            AltatroHomeDeeplinkSettingModel tempSetting = FindByUiTag(inData.OpenByUiTag);
            if (null == tempSetting)
            {
                return;
            }
            // An unknown tag is ignored. Title, texture and both flags of the stored setting stay
            // as they were.
            tempSetting.Uri = inData.Uri;
            tempSetting.Password = inData.Password;
            tempSetting.IntentPackage = inData.IntentPackage;
        }
    }
}
