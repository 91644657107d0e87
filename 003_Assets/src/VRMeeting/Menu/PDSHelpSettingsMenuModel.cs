/*
 * Gives the help settings menu its link strings and a set of tutorial, hint and server-selection
 * switches. Most links come straight from UrlUtils. The release-notes link is built from the
 * version control manager's release note version, and the Simplified Chinese contact link depends
 * on Version.IsChinaSku. The switches read and write PDSSettingsUtils, through Get/Save pairs or
 * its Force config properties. Questionnaire is the exception: it lives only in this instance.
 */
using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Data;
using VRMeeting.Global;
using VRMeeting.Main;
using VRMeeting.SavedData;

namespace VRMeeting.Menu
{
    public class PDSHelpSettingsMenuModel
    {
        private bool questionnaire;
        private bool useGlobalServer;

        /// <summary>
        /// Questionnaire is the only switch held in this object; it starts false and is not saved
        /// anywhere.
        /// </summary>
        public bool Questionnaire
        {
            get
            {
                return questionnaire;
            }
            set
            {
                questionnaire = value;
            }
        }

        public PDSHelpSettingsMenuModel()
        {
        }

        ~PDSHelpSettingsMenuModel()
        {
        }

        public string GetFaqUrl()
        {
            return UrlUtils.ViveSyncFAQUrl;
        }

        public string GetUserGuideUrl()
        {
            return UrlUtils.ViveSyncUserGuideUrl;
        }

        public string GetReleaseNoteUrl()
        {
            // The version string is inserted into the link path without validation or escaping, so
            // the link changes whenever ReleaseNoteVersion does.
            string version = VRMeetingVersionControlManager.instance.ReleaseNoteVersion;
            string url = $"https://business.example/release-notes/product/product-{version}/";
            return url;
        }

        public string GetServiceAgreementUrl()
        {
            return UrlUtils.VRTermsOfUseEN;
        }

        public string GetServiceAgreementUrlZH()
        {
            return UrlUtils.VRTermsOfUseCHT;
        }

        public string GetServiceAgreementUrlZHCN()
        {
            return UrlUtils.VRTermsOfUseCHS;
        }

        public string GetThirdPartyLicenseUrl()
        {
            return UrlUtils.ThirdPartyInfoUrl;
        }

        public string GetContactUsUrlEN()
        {
            return UrlUtils.AltatroContactUsUrlEN;
        }

        public string GetContactUsUrlCHT()
        {
            return UrlUtils.AltatroContactUsUrlCHT;
        }

        public string GetContactUsUrlCHS()
        {
            // China SKU builds get a different Simplified Chinese contact link; the English,
            // Traditional Chinese and Japanese contact links do not vary by SKU.
            if (Version.IsChinaSku)
            {
                return UrlUtils.AltatroContactUsUrlCHSVFB;
            }
            return UrlUtils.AltatroContactUsUrlCHS;
        }

        public string GetContactUsUrlJP()
        {
            return UrlUtils.AltatroContactUsUrlJP;
        }

        public bool ControllerHint
        {
            get
            {
                return PDSSettingsUtils.GetControllerHint();
            }
            set
            {
                // Saved immediately with the true flag, like the tutorial-passed switches below.
                PDSSettingsUtils.SaveControllerHint(value, true);
            }
        }

        public bool SurvivalGuideTutorialPassed
        {
            get
            {
                return PDSSettingsUtils.GetSurvivalGuideTutorialPassed();
            }
            set
            {
                PDSSettingsUtils.SaveSurvivalGuideTutorialPassed(value, true);
            }
        }

        public bool SurvivalGuideHandTrackingTutorialPassed
        {
            get
            {
                return PDSSettingsUtils.GetSurvivalGuideHandTrackingTutorialPassed();
            }
            set
            {
                PDSSettingsUtils.SaveSurvivalGuideHandTrackingTutorialPassed(value, true);
            }
        }

        public bool SurvivalGuideTutorialForPersonalSpacePassed
        {
            get
            {
                return PDSSettingsUtils.GetSurvivalGuideTutorialForPersonalSpacePassed();
            }
            set
            {
                PDSSettingsUtils.SaveSurvivalGuideTutorialForPersonalSpacePassed(value, true);
            }
        }

        /// <summary>
        /// UseGlobalServer is a direct alias of
        /// PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig; this class keeps no copy of the
        /// value.
        /// </summary>
        public bool UseGlobalServer
        {
            get
            {
                return PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig;
            }
            set
            {
                PDSSettingsUtils.ForceIgnoreChinaServerLocationConfig = value;
            }
        }

        public bool UseStageServer
        {
            get
            {
                return PDSSettingsUtils.ForceStageServerLocationConfig;
            }
            set
            {
                PDSSettingsUtils.ForceStageServerLocationConfig = value;
            }
        }

        public bool IsCNStageServer
        {
            get
            {
                return PDSSettingsUtils.ForceStageServerIsCNConfig;
            }
            set
            {
                PDSSettingsUtils.ForceStageServerIsCNConfig = value;
            }
        }

        /// <summary>
        /// Sets both stage-server values in one call to PDSSettingsUtils, instead of going through
        /// the UseStageServer and IsCNStageServer setters one at a time.
        /// </summary>
        public void SetForceStageServer(bool isForceStage, bool isCN)
        {
            PDSSettingsUtils.SetForceStageServerLocation(isForceStage, isCN);
        }

        public bool UseBETAFeature
        {
            get
            {
                return PDSSettingsUtils.ForceBETAFeatureConfig;
            }
            set
            {
                PDSSettingsUtils.ForceBETAFeatureConfig = value;
            }
        }

        /// <summary>
        /// Goes through PDSSettingsUtils.SetForceBETAFeature instead of assigning
        /// ForceBETAFeatureConfig as the UseBETAFeature setter does.
        /// </summary>
        public void SetForceBETAFeature(bool isForceBETAFeature)
        {
            PDSSettingsUtils.SetForceBETAFeature(isForceBETAFeature);
        }
    }
}
