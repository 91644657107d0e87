using System;

namespace VRMeeting.Altatro.Portal
{
    // How the poster of one ui tag looks and where its portal leads.
    [Serializable]
    public class AltatroHomeDeeplinkSettingModel
    {
        public string OpenByUiTag;
        /// <summary>
        /// Both default to true: a setting that never sets them shows and opens.
        /// </summary>
        public bool ShowObj = true;
        public bool CanOpenPortal = true;
        public string Title;
        public string TextureUrl;
        public string Uri;
        public string Password;
        public string IntentPackage;
    }
}
