using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the battery status: the level in percent, the level bar and the charging icon.
    /// </summary>
    public class BatteryStatusMenuView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI batteryLevelText = null;
        [SerializeField] private Image batteryLevelImage = null;
        [SerializeField] private GameObject chargingIcon = null;

        public void SetBatteryStatus(float batteryLevel, bool isCharging)
        {
            // The level is expected in 0..1. The text shows "--" for a negative level, while the
            // bar shows it as empty.
            float level = Mathf.Clamp01(batteryLevel);
            if (batteryLevelText != null)
            {
                // 0.456 shows "46%"; values above 1 show "100%".
                batteryLevelText.text = batteryLevel < 0f ? "--" : Mathf.RoundToInt(level * 100f) + "%";
            }
            if (batteryLevelImage != null)
            {
                batteryLevelImage.fillAmount = level;
            }
            if (chargingIcon != null)
            {
                chargingIcon.SetActive(isCharging);
            }
        }
    }
}
