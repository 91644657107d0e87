/*
 * Supplies the About settings menu with fixed link strings read from UrlUtils: a third-party
 * license link and terms-of-use links in English, Traditional Chinese and Simplified Chinese. It
 * holds no state, so each call returns whatever UrlUtils currently holds.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using VRMeeting.Data;
using VRMeeting.Main;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
    public class PDSAboutSettingsMenuModel
    {
        public PDSAboutSettingsMenuModel()
        {
        }

        ~PDSAboutSettingsMenuModel()
        {
        }

        public string GetThirdPartyLicenseUrl()
        {
            return UrlUtils.ThirdPartyInfoUrl;
        }

        public string GetAltatroTermsOfUseUrl()
        {
            return UrlUtils.VRTermsOfUseEN;
        }

        public string GetAltatroTermsOfUseUrlZH()
        {
            return UrlUtils.VRTermsOfUseCHT;
        }

        public string GetAltatroTermsOfUseUrlZHCN()
        {
            return UrlUtils.VRTermsOfUseCHS;
        }
    }
}
