using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Opens and closes the one settings menu of the app, on the asked page or section.
    /// </summary>
    public static class PDSSettingsMenuHelper
    {
        /// <summary>
        /// Several values open the same page (see OpenPage). PreviousOpened leaves the menu on
        /// whatever page it last showed.
        /// </summary>
        public enum SettingsPage
        {
            PreviousOpened,
            Home,
            Settings,
            General,
            GeneralSettings,
            Privacy,
            Input,
            Language,
            Audio,
            Help,
            About,
            PlaySpaceSetting,
            SignIn,
            CreateUserAccount,
            Guest,
        }

        public enum SettingsSection
        {
            SafeZone,
            ScreenshotResolution,
            LiveCaption,
        }

        private const float MenuDistance = 1.0f;

        /// <summary>
        /// The single shared menu. It is made on the first open and reused after that. A destroyed
        /// menu compares equal to null under Unity's check, so it is made again.
        /// </summary>
        private static PDSGlobalSettingsMenuController settingsMenu = null;

        /// <summary>
        /// A menu that was made but is now inactive gives false.
        /// </summary>
        public static bool IsSettingsMenuExist()
        {
            return null != settingsMenu && settingsMenu.gameObject.activeInHierarchy;
        }

        public static PDSGlobalSettingsMenuController OpenSettingsMenu(SettingsPage activePage, LaunchSettingsMenuMethod method,
            PDSGlobalSettingsMenuController.SpawnPosType posType, Transform spawnTrans = null, bool isGuest = false)
        {
            // The menu is built only on first use or after the previous one was destroyed.
            if (null == settingsMenu)
            {
                GameObject template = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsStackUiPanelSettingsTemplate;
                if (null == template)
                {
                    Debug.LogError("[PDSSettingsMenuHelper][OpenSettingsMenu] no settings menu template");
                    return null;
                }
                GameObject menuObj = Object.Instantiate(template);
                // Passing true also searches inactive children, so the controller is found even if
                // the template is saved inactive.
                settingsMenu = menuObj.GetComponentInChildren<PDSGlobalSettingsMenuController>(true);
                if (null == settingsMenu)
                {
                    Debug.LogError("[PDSSettingsMenuHelper][OpenSettingsMenu] the template has no settings menu controller");
                    // The fresh instance is removed so no menu object without a controller is left
                    // in the scene.
                    Object.Destroy(menuObj);
                    return null;
                }
            }

            // These are set on every call, also for a reused menu, so the previous opening's
            // method and spawn type do not carry over.
            settingsMenu.SetLaunchSettingsMenuMethod(method);
            settingsMenu.SetSpawnPosType(posType, spawnTrans);
            // With FollowUser, or with no transform to spawn at, the menu is placed MenuDistance
            // (1 m) in front of the player. Otherwise its position is not changed here.
            if (posType == PDSGlobalSettingsMenuController.SpawnPosType.FollowUser || null == spawnTrans)
            {
                MenuUtil.MoveInFrontOfPlayer(settingsMenu.transform, MenuDistance);
                settingsMenu.AlwaysFollowUser(posType == PDSGlobalSettingsMenuController.SpawnPosType.FollowUser, settingsMenu.transform.position);
            }

            settingsMenu.Open();
            // For a guest the asked page is ignored and only the help and about buttons stay
            // usable.
            if (isGuest)
            {
                settingsMenu.SetOnlyEnableHelpAndAboutButtonsAndDisableNotWorkBtnsBeforeSignIn();
            }
            else
            {
                OpenPage(activePage);
            }
            return settingsMenu;
        }

        public static PDSGlobalSettingsMenuController OpenSettingsMenuSection(SettingsSection section, LaunchSettingsMenuMethod method)
        {
            // A section always opens following the user, on the last page shown, and then jumps to
            // the section.
            PDSGlobalSettingsMenuController menu = OpenSettingsMenu(SettingsPage.PreviousOpened, method, PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
            if (null == menu)
            {
                return null;
            }

            switch (section)
            {
                case SettingsSection.SafeZone:
                    menu.GoToSafeZoneSection();
                    break;
                case SettingsSection.ScreenshotResolution:
                    menu.GoToScreenshotResolutionSection();
                    break;
                case SettingsSection.LiveCaption:
                    menu.GoToLiveCaptionSection();
                    break;
            }
            return menu;
        }

        public static void CloseSettingsMenu(bool restartAppIfNeed = true)
        {
            // Nothing is done if the menu was never opened.
            if (null == settingsMenu)
            {
                return;
            }
            settingsMenu.ForceCloseSettingsMenu(restartAppIfNeed);
        }

        /// <summary>
        /// Privacy and PlaySpaceSetting share one page, as do Home, Settings and both General
        /// values. About, SignIn, CreateUserAccount and Guest all open About.
        /// </summary>
        private static void OpenPage(SettingsPage page)
        {
            switch (page)
            {
                case SettingsPage.Privacy:
                case SettingsPage.PlaySpaceSetting:
                    settingsMenu.OnPrivacySettingPressed();
                    break;
                case SettingsPage.General:
                case SettingsPage.GeneralSettings:
                case SettingsPage.Settings:
                case SettingsPage.Home:
                    settingsMenu.OnGeneralSettingPressed();
                    break;
                case SettingsPage.Input:
                    settingsMenu.OnInputSettingPressed();
                    break;
                case SettingsPage.Language:
                    settingsMenu.OnLanguageSettingPressed();
                    break;
                case SettingsPage.Audio:
                    settingsMenu.OnAudioSettingPressed();
                    break;
                case SettingsPage.Help:
                    settingsMenu.OnHelpSettingPressed();
                    break;
                case SettingsPage.About:
                case SettingsPage.SignIn:
                case SettingsPage.CreateUserAccount:
                case SettingsPage.Guest:
                    settingsMenu.OnAboutSettingPressed();
                    break;
                default:
                    // PreviousOpened: keep the page that was open last time
                    break;
            }
        }
    }
}
