/*
 * Drives a single item entry that shows an organization name and one button, whose interactable
 * state callers set and read back. Any widget reference may be null, in which case it is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    public class ViewerBusinessBuildingView : MenuView
    {
        [SerializeField] private TextMeshProUGUI orgNameText = null;
        [SerializeField] private TextMeshProUGUI itemButtonText = null;
        [SerializeField] private Button itemButton = null;

        /// <summary>
        /// Always writes the literal "Enter", so the button label does not follow the active
        /// language.
        /// </summary>
        public void OnLanguageChange()
        {
            SetText(itemButtonText, "Enter");
        }
        public void SetOrgName(string value)
        {
            SetText(orgNameText, value);
        }

        public void SetItemInteractable(bool value)
        {
            if (itemButton != null)
            {
                itemButton.interactable = value;
            }
        }
        /// <summary>
        /// Returns false when the button is unassigned, the same result as for a disabled button.
        /// </summary>
        public bool IsItemInteractable()
        {
            if (itemButton != null)
            {
                return itemButton.interactable;
            }
            return false;
        }

        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
