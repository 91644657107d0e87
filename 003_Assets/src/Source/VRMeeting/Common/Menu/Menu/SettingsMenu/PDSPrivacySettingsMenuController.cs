using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby.SettingsMenu.Privacy
{
    /// <summary>
    /// The privacy page of the settings menu (safe zone and the other privacy options).
    /// </summary>
    public class PDSPrivacySettingsMenuController : MenuController
    {
        [SerializeField]
        private ScrollRect contentScrollRect = null;

        [SerializeField]
        private RectTransform safeZoneSection = null;

        private LaunchSettingsMenuMethod launchSettingsMenuMethod = LaunchSettingsMenuMethod.Manually;

        public LaunchSettingsMenuMethod LaunchMethod
        {
            get { return launchSettingsMenuMethod; }
        }

        public void SetLaunchSettingsMenuMethod(LaunchSettingsMenuMethod method)
        {
            launchSettingsMenuMethod = method;
        }

        // Scrolls the page so that the safe zone section is at the top.
        public void GoToSafeZoneSection()
        {
            if (null == contentScrollRect || null == contentScrollRect.content || null == contentScrollRect.viewport || null == safeZoneSection)
            {
                return;
            }

            RectTransform content = contentScrollRect.content;
            float scrollableHeight = content.rect.height - contentScrollRect.viewport.rect.height;
            if (scrollableHeight <= 0f)
            {
                return;
            }
            float sectionTop = -safeZoneSection.anchoredPosition.y;
            contentScrollRect.verticalNormalizedPosition = Mathf.Clamp01(1f - sectionTop / scrollableHeight);
        }
    }
}
