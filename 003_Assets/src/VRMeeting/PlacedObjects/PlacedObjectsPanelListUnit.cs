using System;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PlacedObjects
{
    // One row of the placed objects list: icon, name and owner of a placed object; toggled on when focused.
    public class PlacedObjectsPanelListUnit : MonoBehaviour
    {
        [SerializeField] private Toggle toggle;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI objectNameText;
        [SerializeField] private TextMeshProUGUI ownerNameText;

        /// <summary>
        /// Invoked only when the toggle turns on, never when it turns off.
        /// </summary>
        public Action onFocused;

        private PlacedObjectInfo info;

        private void Awake()
        {
            // The toggle is optional. Without it the unit can never raise onFocused.
            if (null != toggle)
            {
                toggle.onValueChanged.AddListener(OnToggleValueChanged);
            }
        }

        private void OnDestroy()
        {
            if (null != toggle)
            {
                toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            }
        }

        public PlacedObjectInfo GetInfo()
        {
            return info;
        }

        /// <summary>
        /// inInfo may be null: the name then shows empty and the owner shows "-".
        /// </summary>
        public void PopulateInfo(PlacedObjectInfo inInfo, Sprite inIcon)
        {
            info = inInfo;
            if (null != iconImage)
            {
                iconImage.sprite = inIcon;
            }
            if (null != objectNameText)
            {
                objectNameText.text = (null != inInfo) ? inInfo.objectName : string.Empty;
            }
            UpdateLocalizeOwnerNameText();
        }

        /// <summary>
        /// A Unity Toggle raises onValueChanged only on a real change, so this focuses the unit
        /// only if it was off.
        /// </summary>
        public void SetToggleOn()
        {
            if (null != toggle)
            {
                toggle.isOn = true;
            }
        }

        /// <summary>
        /// Public so the panel can rebuild the owner line when the language changes.
        /// </summary>
        public void UpdateLocalizeOwnerNameText()
        {
            if (null == ownerNameText)
            {
                return;
            }
            // An empty or missing owner name shows as "-".
            string tempOwnerName = (null != info && !string.IsNullOrEmpty(info.ownerName)) ? info.ownerName : "-";
            ownerNameText.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_Owner") + " " + tempOwnerName;
        }

        private void OnToggleValueChanged(bool inIsOn)
        {
            if (inIsOn && null != onFocused)
            {
                onFocused();
            }
        }
    }
}
