/*
 * Represents one status entry in the drop-down. It reports its configured status when clicked,
 * shows the localized status name and can draw its text in a pressed or normal color.
 */
using TMPro;
using System;
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Users;
using SmartLocalization;
using UnityEngine;

namespace VRMeeting.UsersProfile
{
    public class UserStatusItemController : MonoBehaviour
    {
        /// <summary>
        /// Set per item in the Inspector; the drop-down compares this value to decide which item to
        /// highlight.
        /// </summary>
        [SerializeField] private UserStatus userStatus;
        public UserStatus UserStatus { get { return userStatus; } }

        [SerializeField] private TextMeshProUGUI statusText;
        [SerializeField] private InteractButton button;

        [SerializeField] private Color normalTextColor = Color.black;
        [SerializeField] private Color pressedTextColor = Color.gray;

        public Action<UserStatus> OnBtnClickAction;

        public void OnBtnClick()
        {
            OnBtnClickAction?.Invoke(userStatus);
        }

        public void UpdateText()
        {
            string stringKey = UserStatusLocalizationHelper.GetStatusString(userStatus);
            string strText = LanguageManager.Instance.GetTextValue(stringKey);
            if (strText == null)
            {
                Debug.LogError("SmartLocalization text not found! key:" + stringKey);
                return;
            }

            // Sub-mesh children, inactive ones included, are destroyed before the text changes so
            // that TextMeshPro rebuilds them for the new string. ForceMeshUpdate(true, false)
            // regenerates the mesh even if the object is inactive.
            var submeshComponents = statusText.GetComponentsInChildren<TMP_SubMeshUI>(true);
            foreach (var item in submeshComponents)
            {
                DestroyImmediate(item.gameObject);
            }

            statusText.text = strText;
            statusText.ForceMeshUpdate(true, false);
        }

        public void SetButtonPressed(bool isPressed)
        {
            // The same color is applied to the normal and hovered states, so hovering does not
            // change the color of either a highlighted or a plain item.
            Color color = isPressed ? pressedTextColor : normalTextColor;
            button.ChangeNormalTextColorAndSetColor(color);
            button.SetStateTextColor(IVRButton.ButtonState.Hovered, color);
        }
    }
}
