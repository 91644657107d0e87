/*
 * Shows the whale and cloud objects only when a user is logged in and the visual quality setting
 * is not Low. The check runs on enable, when personal data finishes loading, and when the visual
 * quality setting changes; changes to other settings are ignored.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Events.PDS;

namespace VRMeeting
{
    public class WhaleCloudController : MonoBehaviour
    {
        [SerializeField] GameObject Whale;
        [SerializeField] GameObject Clouds;

        private void OnEnable()
        {
            UpdateWhaleCloudVisible();

            EventBus.StartListeningEvent<UserLoadPersonalDataCompleteEvent>(OnUserLoadPersonalDataCompleteEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<UserLoadPersonalDataCompleteEvent>(OnUserLoadPersonalDataCompleteEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnVisualQualityLevelSettingsChanged);
        }

        private void OnUserLoadPersonalDataCompleteEvent(UserLoadPersonalDataCompleteEvent theEvent)
        {
            Debug.Log("[WhaleCloudController::OnUserLoadPersonalDataCompleteEvent]");
            UpdateWhaleCloudVisible();
        }

        private void OnVisualQualityLevelSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // The event carries a setting id; only the visual quality item triggers a recheck.
            if (theEvent.settingItemId == SettingsItemId.VisualQuality)
            {
                Debug.Log("[WhaleCloudController::OnVisualQualityLevelSettingsChanged] Quality changed.");
                UpdateWhaleCloudVisible();
            }
        }

        private void UpdateWhaleCloudVisible()
        {
            // Without a logged-in user both objects are hidden whatever the quality setting.
            if (!SocialManager.instance.HasLoggedUser())
            {
                Debug.Log("[WhaleCloudController::UpdateWhaleCloudVisible] Haven't login account, force close whale & cloud.");
                SetGameObjectActive(Whale, false);
                SetGameObjectActive(Clouds, false);
                return;
            }
            // Low quality hides both objects; any other quality level shows them.
            bool isLowQuality = PDSSettingsUtils.GetVisualQuality() == VisualQuality.Low;
            Debug.Log($"[WhaleCloudController::UpdateWhaleCloudVisible] isLowQuality:{isLowQuality}");
            SetGameObjectActive(Whale, !isLowQuality);
            SetGameObjectActive(Clouds, !isLowQuality);
        }

        /// <summary>
        /// Skips unassigned objects and calls SetActive only when the active state actually
        /// changes.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
